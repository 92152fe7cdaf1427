namespace Talneto.ControlX.Entities.ImportProjects;

using Talneto.ControlX.Entities.Devices;
using Talneto.ControlX.Entities.Lamps;
using Talneto.ControlX.Entities.Rasters;
using Talneto.ControlX.Entities.Universes;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

public partial class ControlXEntitiesSerializerContext : JsonSerializerContext, IJsonTypeInfoResolver
{
	private JsonTypeInfo<AlbeDorCompanyInfo> Create_AlbeDorCompanyInfo(JsonSerializerOptions options)
	{
		// If the options carry a converter for AlbeDorCompanyInfo, that converter's metadata is
		// used and none of the generated metadata below is built.
		if (!TryGetTypeInfoForRuntimeCustomConverter<AlbeDorCompanyInfo>(options, out var jsonTypeInfo))
		{
			JsonObjectInfoValues<AlbeDorCompanyInfo> objectInfo = new JsonObjectInfoValues<AlbeDorCompanyInfo>
			{
				ObjectCreator = () => new AlbeDorCompanyInfo(),
				ObjectWithParameterizedConstructorCreator = null,
				PropertyMetadataInitializer = (JsonSerializerContext _) => AlbeDorCompanyInfoPropInit(options),
				ConstructorParameterMetadataInitializer = null,
				ConstructorAttributeProviderFactory = () => typeof(AlbeDorCompanyInfo).GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null),
				SerializeHandler = AlbeDorCompanyInfoSerializeHandler
			};
			// The object is created through the public parameterless constructor given in
			// ObjectCreator. The properties are then set one by one through the setters declared
			// in AlbeDorCompanyInfoPropInit.
			jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<AlbeDorCompanyInfo>(options, objectInfo);
			// A null NumberHandling leaves number handling to the options-level setting. No
			// quoted-number rule is fixed for this type.
			jsonTypeInfo.NumberHandling = null;
		}
		// This is set on both paths, including the runtime-converter one, so every type info
		// returned is tied to this context.
		jsonTypeInfo.OriginatingResolver = this;
		return jsonTypeInfo;
	}

	private static JsonPropertyInfo[] AlbeDorCompanyInfoPropInit(JsonSerializerOptions options)
	{
		// The array length must equal the number of properties filled in below. A slot left
		// unfilled stays null and the metadata would be invalid.
		JsonPropertyInfo[] properties = new JsonPropertyInfo[5];
		// Setting Converter to null lets the options supply the string converter. JsonPropertyName
		// is null, so the key is the CLR name "Name" unless a naming policy renames it.
		properties[0] = JsonMetadataServices.CreatePropertyInfo(options, new JsonPropertyInfoValues<string>
		{
			IsProperty = true,
			IsPublic = true,
			IsVirtual = false,
			DeclaringType = typeof(AlbeDorCompanyInfo),
			Converter = null,
			Getter = (object obj) => ((AlbeDorCompanyInfo)obj).Name,
			Setter = delegate(object obj, string value)
			{
				((AlbeDorCompanyInfo)obj).Name = value;
			},
			IgnoreCondition = null,
			HasJsonInclude = false,
			IsExtensionData = false,
			NumberHandling = null,
			PropertyName = "Name",
			JsonPropertyName = null,
			AttributeProviderFactory = () => typeof(AlbeDorCompanyInfo).GetProperty("Name", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, typeof(string), Type.EmptyTypes, null)
		});
		// These properties are marked non-nullable for get and set. When the options respect
		// nullable annotations, a null value is rejected instead of being written or assigned.
		properties[0].IsGetNullable = false;
		properties[0].IsSetNullable = false;
		properties[1] = JsonMetadataServices.CreatePropertyInfo(options, new JsonPropertyInfoValues<string>
		{
			IsProperty = true,
			IsPublic = true,
			IsVirtual = false,
			DeclaringType = typeof(AlbeDorCompanyInfo),
			Converter = null,
			Getter = (object obj) => ((AlbeDorCompanyInfo)obj).Company,
			Setter = delegate(object obj, string value)
			{
				((AlbeDorCompanyInfo)obj).Company = value;
			},
			IgnoreCondition = null,
			HasJsonInclude = false,
			IsExtensionData = false,
			NumberHandling = null,
			PropertyName = "Company",
			JsonPropertyName = null,
			AttributeProviderFactory = () => typeof(AlbeDorCompanyInfo).GetProperty("Company", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, typeof(string), Type.EmptyTypes, null)
		});
		properties[1].IsGetNullable = false;
		properties[1].IsSetNullable = false;
		properties[2] = JsonMetadataServices.CreatePropertyInfo(options, new JsonPropertyInfoValues<string>
		{
			IsProperty = true,
			IsPublic = true,
			IsVirtual = false,
			DeclaringType = typeof(AlbeDorCompanyInfo),
			Converter = null,
			Getter = (object obj) => ((AlbeDorCompanyInfo)obj).Address,
			Setter = delegate(object obj, string value)
			{
				((AlbeDorCompanyInfo)obj).Address = value;
			},
			IgnoreCondition = null,
			HasJsonInclude = false,
			IsExtensionData = false,
			NumberHandling = null,
			PropertyName = "Address",
			JsonPropertyName = null,
			AttributeProviderFactory = () => typeof(AlbeDorCompanyInfo).GetProperty("Address", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, typeof(string), Type.EmptyTypes, null)
		});
		properties[2].IsGetNullable = false;
		properties[2].IsSetNullable = false;
		properties[3] = JsonMetadataServices.CreatePropertyInfo(options, new JsonPropertyInfoValues<string>
		{
			IsProperty = true,
			IsPublic = true,
			IsVirtual = false,
			DeclaringType = typeof(AlbeDorCompanyInfo),
			Converter = null,
			Getter = (object obj) => ((AlbeDorCompanyInfo)obj).Phone,
			Setter = delegate(object obj, string value)
			{
				((AlbeDorCompanyInfo)obj).Phone = value;
			},
			IgnoreCondition = null,
			HasJsonInclude = false,
			IsExtensionData = false,
			NumberHandling = null,
			PropertyName = "Phone",
			JsonPropertyName = null,
			AttributeProviderFactory = () => typeof(AlbeDorCompanyInfo).GetProperty("Phone", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, typeof(string), Type.EmptyTypes, null)
		});
		properties[3].IsGetNullable = false;
		properties[3].IsSetNullable = false;
		properties[4] = JsonMetadataServices.CreatePropertyInfo(options, new JsonPropertyInfoValues<string>
		{
			IsProperty = true,
			IsPublic = true,
			IsVirtual = false,
			DeclaringType = typeof(AlbeDorCompanyInfo),
			Converter = null,
			Getter = (object obj) => ((AlbeDorCompanyInfo)obj).Email,
			Setter = delegate(object obj, string value)
			{
				((AlbeDorCompanyInfo)obj).Email = value;
			},
			IgnoreCondition = null,
			HasJsonInclude = false,
			IsExtensionData = false,
			NumberHandling = null,
			PropertyName = "Email",
			JsonPropertyName = null,
			AttributeProviderFactory = () => typeof(AlbeDorCompanyInfo).GetProperty("Email", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, typeof(string), Type.EmptyTypes, null)
		});
		properties[4].IsGetNullable = false;
		properties[4].IsSetNullable = false;
		return properties;
	}

	/// <summary>
	/// This fast-path writer emits all five string properties in declaration order. A null string
	/// is written as a JSON null, not skipped, so every key is always present.
	/// </summary>
	private void AlbeDorCompanyInfoSerializeHandler(Utf8JsonWriter writer, AlbeDorCompanyInfo? value)
	{
		// A null object serializes as the JSON literal null rather than as an empty object.
		if (value == null)
		{
			writer.WriteNullValue();
			return;
		}
		writer.WriteStartObject();
		writer.WriteString(PropName_Name, value.Name);
		writer.WriteString(PropName_Company, value.Company);
		writer.WriteString(PropName_Address, value.Address);
		writer.WriteString(PropName_Phone, value.Phone);
		writer.WriteString(PropName_Email, value.Email);
		writer.WriteEndObject();
	}

	/// <summary>
	/// This is built lazily through Options.GetTypeInfo rather than by calling
	/// Create_AlbeDorProject directly, so the lookup goes through the options' resolver chain and
	/// any runtime converter. The cast through object is needed because GetTypeInfo returns the
	/// non-generic JsonTypeInfo.
	/// </summary>
	public JsonTypeInfo<AlbeDorProject> AlbeDorProject => _AlbeDorProject ?? (_AlbeDorProject = (JsonTypeInfo<AlbeDorProject>)(object)base.Options.GetTypeInfo(typeof(AlbeDorProject)));

	private JsonTypeInfo<AlbeDorProject> Create_AlbeDorProject(JsonSerializerOptions options)
	{
		if (!TryGetTypeInfoForRuntimeCustomConverter<AlbeDorProject>(options, out var jsonTypeInfo))
		{
			JsonObjectInfoValues<AlbeDorProject> objectInfo = new JsonObjectInfoValues<AlbeDorProject>
			{
				ObjectCreator = () => new AlbeDorProject(),
				ObjectWithParameterizedConstructorCreator = null,
				PropertyMetadataInitializer = (JsonSerializerContext _) => AlbeDorProjectPropInit(options),
				ConstructorParameterMetadataInitializer = null,
				ConstructorAttributeProviderFactory = () => typeof(AlbeDorProject).GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null),
				SerializeHandler = AlbeDorProjectSerializeHandler
			};
			// A AlbeDorProject is built with its parameterless constructor, and only the three
			// non-ignored lists are assigned from the JSON afterwards.
			jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<AlbeDorProject>(options, objectInfo);
			// Number handling is left to the options, as for the company info.
			jsonTypeInfo.NumberHandling = null;
		}
		jsonTypeInfo.OriginatingResolver = this;
		return jsonTypeInfo;
	}

	private static JsonPropertyInfo[] AlbeDorProjectPropInit(JsonSerializerOptions options)
	{
		// There are six entries, but only Rasters, Lamps and Universes (indexes 1, 2 and 4) take
		// part in serialization. The other three still need entries so that ignoring them is
		// recorded.
		JsonPropertyInfo[] properties = new JsonPropertyInfo[6];
		// ProjectInfo is declared with no getter or setter and is always ignored. It is never
		// written, and a "ProjectInfo" key in the input is skipped rather than bound.
		properties[0] = JsonMetadataServices.CreatePropertyInfo(options, new JsonPropertyInfoValues<AlbeDorProjectInfo>
		{
			IsProperty = true,
			IsPublic = true,
			IsVirtual = false,
			DeclaringType = typeof(AlbeDorProject),
			Converter = null,
			Getter = null,
			Setter = null,
			IgnoreCondition = JsonIgnoreCondition.Always,
			HasJsonInclude = false,
			IsExtensionData = false,
			NumberHandling = null,
			PropertyName = "ProjectInfo",
			JsonPropertyName = null,
			AttributeProviderFactory = () => typeof(AlbeDorProject).GetProperty("ProjectInfo", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, typeof(AlbeDorProjectInfo), Type.EmptyTypes, null)
		});
		// The nullability flags are set even on ignored properties. They have no effect while
		// IgnoreCondition is Always.
		properties[0].IsGetNullable = false;
		properties[0].IsSetNullable = false;
		properties[1] = JsonMetadataServices.CreatePropertyInfo(options, new JsonPropertyInfoValues<List<Raster>>
		{
			IsProperty = true,
			IsPublic = true,
			IsVirtual = false,
			DeclaringType = typeof(AlbeDorProject),
			Converter = null,
			Getter = (object obj) => ((AlbeDorProject)obj).Rasters,
			Setter = delegate(object obj, List<Raster> value)
			{
				((AlbeDorProject)obj).Rasters = value;
			},
			IgnoreCondition = null,
			HasJsonInclude = false,
			IsExtensionData = false,
			NumberHandling = null,
			PropertyName = "Rasters",
			JsonPropertyName = null,
			AttributeProviderFactory = () => typeof(AlbeDorProject).GetProperty("Rasters", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, typeof(List<Raster>), Type.EmptyTypes, null)
		});
		// When the options respect nullable annotations, a JSON null for Rasters is rejected
		// instead of leaving the list null. The same holds for Lamps and Universes.
		properties[1].IsGetNullable = false;
		properties[1].IsSetNullable = false;
		properties[2] = JsonMetadataServices.CreatePropertyInfo(options, new JsonPropertyInfoValues<List<Lamp>>
		{
			IsProperty = true,
			IsPublic = true,
			IsVirtual = false,
			DeclaringType = typeof(AlbeDorProject),
			Converter = null,
			Getter = (object obj) => ((AlbeDorProject)obj).Lamps,
			Setter = delegate(object obj, List<Lamp> value)
			{
				((AlbeDorProject)obj).Lamps = value;
			},
			IgnoreCondition = null,
			HasJsonInclude = false,
			IsExtensionData = false,
			NumberHandling = null,
			PropertyName = "Lamps",
			JsonPropertyName = null,
			AttributeProviderFactory = () => typeof(AlbeDorProject).GetProperty("Lamps", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, typeof(List<Lamp>), Type.EmptyTypes, null)
		});
		properties[2].IsGetNullable = false;
		properties[2].IsSetNullable = false;
		// Scenarios is typed as object and its attribute provider returns null, so no reflection
		// lookup happens for it. It is always ignored, which keeps scenarios out of the JSON in
		// both directions.
		properties[3] = JsonMetadataServices.CreatePropertyInfo(options, new JsonPropertyInfoValues<object>
		{
			IsProperty = true,
			IsPublic = true,
			IsVirtual = false,
			DeclaringType = typeof(AlbeDorProject),
			Converter = null,
			Getter = null,
			Setter = null,
			IgnoreCondition = JsonIgnoreCondition.Always,
			HasJsonInclude = false,
			IsExtensionData = false,
			NumberHandling = null,
			PropertyName = "Scenarios",
			JsonPropertyName = null,
			AttributeProviderFactory = () => null
		});
		properties[3].IsGetNullable = false;
		properties[3].IsSetNullable = false;
		properties[4] = JsonMetadataServices.CreatePropertyInfo(options, new JsonPropertyInfoValues<List<Universe>>
		{
			IsProperty = true,
			IsPublic = true,
			IsVirtual = false,
			DeclaringType = typeof(AlbeDorProject),
			Converter = null,
			Getter = (object obj) => ((AlbeDorProject)obj).Universes,
			Setter = delegate(object obj, List<Universe> value)
			{
				((AlbeDorProject)obj).Universes = value;
			},
			IgnoreCondition = null,
			HasJsonInclude = false,
			IsExtensionData = false,
			NumberHandling = null,
			PropertyName = "Universes",
			JsonPropertyName = null,
			AttributeProviderFactory = () => typeof(AlbeDorProject).GetProperty("Universes", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, typeof(List<Universe>), Type.EmptyTypes, null)
		});
		properties[4].IsGetNullable = false;
		properties[4].IsSetNullable = false;
		// Devices is always ignored, so ArtNet devices are neither written nor read. After
		// deserialization they keep whatever the AlbeDorProject constructor gives them.
		properties[5] = JsonMetadataServices.CreatePropertyInfo(options, new JsonPropertyInfoValues<List<ArtNetDevice>>
		{
			IsProperty = true,
			IsPublic = true,
			IsVirtual = false,
			DeclaringType = typeof(AlbeDorProject),
			Converter = null,
			Getter = null,
			Setter = null,
			IgnoreCondition = JsonIgnoreCondition.Always,
			HasJsonInclude = false,
			IsExtensionData = false,
			NumberHandling = null,
			PropertyName = "Devices",
			JsonPropertyName = null,
			AttributeProviderFactory = () => typeof(AlbeDorProject).GetProperty("Devices", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, typeof(List<ArtNetDevice>), Type.EmptyTypes, null)
		});
		properties[5].IsGetNullable = false;
		properties[5].IsSetNullable = false;
		return properties;
	}

	/// <summary>
	/// This fast-path writer must mirror the property metadata. It writes only Rasters, Lamps and
	/// Universes, in that order, and leaves out the three ignored properties. If a property is
	/// added or un-ignored, both places have to change together.
	/// </summary>
	private void AlbeDorProjectSerializeHandler(Utf8JsonWriter writer, AlbeDorProject? value)
	{
		// A null project becomes the JSON literal null, with no Rasters, Lamps or Universes keys.
		if (value == null)
		{
			writer.WriteNullValue();
			return;
		}
		writer.WriteStartObject();
		// The PropName_ fields supply the JSON names. They must match the PropertyName values
		// above, or the fast path and the metadata path will produce different keys.
		writer.WritePropertyName(PropName_Rasters);
		ListRasterSerializeHandler(writer, value.Rasters);
		writer.WritePropertyName(PropName_Lamps);
		ListLampSerializeHandler(writer, value.Lamps);
		writer.WritePropertyName(PropName_Universes);
		ListUniverseSerializeHandler(writer, value.Universes);
		writer.WriteEndObject();
	}

	/// <summary>
	/// This is resolved lazily through the options, as for AlbeDorProject. The JSON never holds
	/// project info, because the ProjectInfo property on AlbeDorProject is always ignored.
	/// </summary>
	public JsonTypeInfo<AlbeDorProjectInfo> AlbeDorProjectInfo => _AlbeDorProjectInfo ?? (_AlbeDorProjectInfo = (JsonTypeInfo<AlbeDorProjectInfo>)(object)base.Options.GetTypeInfo(typeof(AlbeDorProjectInfo)));

	private JsonTypeInfo<AlbeDorProjectInfo> Create_AlbeDorProjectInfo(JsonSerializerOptions options)
	{
		if (!TryGetTypeInfoForRuntimeCustomConverter<AlbeDorProjectInfo>(options, out var jsonTypeInfo))
		{
			JsonObjectInfoValues<AlbeDorProjectInfo> objectInfo = new JsonObjectInfoValues<AlbeDorProjectInfo>
			{
				ObjectCreator = () => new AlbeDorProjectInfo(),
				ObjectWithParameterizedConstructorCreator = null,
				PropertyMetadataInitializer = (JsonSerializerContext _) => AlbeDorProjectInfoPropInit(options),
				ConstructorParameterMetadataInitializer = null,
				ConstructorAttributeProviderFactory = () => typeof(AlbeDorProjectInfo).GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null),
				SerializeHandler = AlbeDorProjectInfoSerializeHandler
			};
			// Project info gets its own object metadata, so it can still be serialized when it is
			// passed directly, even though it is never part of a AlbeDorProject document.
			jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<AlbeDorProjectInfo>(options, objectInfo);
			jsonTypeInfo.NumberHandling = null;
		}
		jsonTypeInfo.OriginatingResolver = this;
		return jsonTypeInfo;
	}
}
