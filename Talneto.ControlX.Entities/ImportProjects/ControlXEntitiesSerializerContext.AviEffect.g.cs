using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using Talneto.ControlX.Entities.Base;
using Talneto.ControlX.Entities.Devices;
using Talneto.ControlX.Entities.Rasters;
using Talneto.ControlX.Entities.Scenarios;
using Talneto.ControlX.Entities.Scenarios.Effects;

namespace Talneto.ControlX.Entities.ImportProjects;

public partial class ControlXEntitiesSerializerContext : JsonSerializerContext, IJsonTypeInfoResolver
{
	/// <summary>
	/// Builds the JSON property table for AviEffect, covering its own members and those it inherits
	/// from Effect, ScenarioItem and BaseObject. Entries are written in array order, so a saved
	/// AviEffect lists its clip fields first and Id and Name last. Reordering the entries changes
	/// the key order in saved files but not how they are read back, because reading matches
	/// properties by name.
	/// </summary>
	private static JsonPropertyInfo[] AviEffectPropInit(JsonSerializerOptions options)
	{
		// The size must equal the number of entries filled below, currently 23. Any slot left
		// unset stays null and breaks metadata creation for the type, so adding or removing a
		// property means changing this count and every later index.
		JsonPropertyInfo[] array = new JsonPropertyInfo[23];
		// Each getter and setter casts the incoming object to its declaring type. They only work
		// on AviEffect instances or subclasses; any other object throws InvalidCastException.
		JsonPropertyInfoValues<BufferAviEffect> jsonPropertyInfoValues = new JsonPropertyInfoValues<BufferAviEffect>
		{
			IsProperty = true,
			IsPublic = true,
			IsVirtual = false,
			DeclaringType = typeof(AviEffect),
			Getter = (object obj) => ((AviEffect)obj).Buffer,
			Setter = delegate (object obj, BufferAviEffect value)
			{
				((AviEffect)obj).Buffer = value;
			},
			PropertyName = "Buffer",
			AttributeProviderFactory = () => typeof(AviEffect).GetProperty("Buffer", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, typeof(BufferAviEffect), Array.Empty<Type>(), null)
		};
		array[0] = JsonMetadataServices.CreatePropertyInfo(options, jsonPropertyInfoValues);
		// FromFrame and ToFrame are plain ints with no range check here. Negative values or a
		// FromFrame greater than ToFrame are read back unchanged.
		JsonPropertyInfoValues<int> jsonPropertyInfoValues2 = new JsonPropertyInfoValues<int>
		{
			IsProperty = true,
			IsPublic = true,
			IsVirtual = false,
			DeclaringType = typeof(AviEffect),
			Getter = (object obj) => ((AviEffect)obj).FromFrame,
			Setter = delegate (object obj, int value)
			{
				((AviEffect)obj).FromFrame = value;
			},
			PropertyName = "FromFrame",
			AttributeProviderFactory = () => typeof(AviEffect).GetProperty("FromFrame", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, typeof(int), Array.Empty<Type>(), null)
		};
		array[1] = JsonMetadataServices.CreatePropertyInfo(options, jsonPropertyInfoValues2);
		JsonPropertyInfoValues<int> jsonPropertyInfoValues3 = new JsonPropertyInfoValues<int>
		{
			IsProperty = true,
			IsPublic = true,
			IsVirtual = false,
			DeclaringType = typeof(AviEffect),
			Getter = (object obj) => ((AviEffect)obj).ToFrame,
			Setter = delegate (object obj, int value)
			{
				((AviEffect)obj).ToFrame = value;
			},
			PropertyName = "ToFrame",
			AttributeProviderFactory = () => typeof(AviEffect).GetProperty("ToFrame", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, typeof(int), Array.Empty<Type>(), null)
		};
		array[2] = JsonMetadataServices.CreatePropertyInfo(options, jsonPropertyInfoValues3);
		JsonPropertyInfoValues<bool> jsonPropertyInfoValues4 = new JsonPropertyInfoValues<bool>
		{
			IsProperty = true,
			IsPublic = true,
			IsVirtual = false,
			DeclaringType = typeof(AviEffect),
			Getter = (object obj) => ((AviEffect)obj).FitToRaster,
			Setter = delegate (object obj, bool value)
			{
				((AviEffect)obj).FitToRaster = value;
			},
			PropertyName = "FitToRaster",
			AttributeProviderFactory = () => typeof(AviEffect).GetProperty("FitToRaster", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, typeof(bool), Array.Empty<Type>(), null)
		};
		array[3] = JsonMetadataServices.CreatePropertyInfo(options, jsonPropertyInfoValues4);
		// VideoRate and VideoDuration are floats. Reading a JSON number that is too large for a
		// float fails unless the options allow named floating-point literals, and NaN or Infinity
		// cannot be written without that option either.
		JsonPropertyInfoValues<float> jsonPropertyInfoValues5 = new JsonPropertyInfoValues<float>
		{
			IsProperty = true,
			IsPublic = true,
			IsVirtual = false,
			DeclaringType = typeof(AviEffect),
			Getter = (object obj) => ((AviEffect)obj).VideoRate,
			Setter = delegate (object obj, float value)
			{
				((AviEffect)obj).VideoRate = value;
			},
			PropertyName = "VideoRate",
			AttributeProviderFactory = () => typeof(AviEffect).GetProperty("VideoRate", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, typeof(float), Array.Empty<Type>(), null)
		};
		array[4] = JsonMetadataServices.CreatePropertyInfo(options, jsonPropertyInfoValues5);
		// VideoMaxFrame, VideoWidth and VideoHeight are stored exactly as held. If a key is
		// missing from the JSON, the property keeps whatever value the constructor set.
		JsonPropertyInfoValues<int> jsonPropertyInfoValues6 = new JsonPropertyInfoValues<int>
		{
			IsProperty = true,
			IsPublic = true,
			IsVirtual = false,
			DeclaringType = typeof(AviEffect),
			Getter = (object obj) => ((AviEffect)obj).VideoMaxFrame,
			Setter = delegate (object obj, int value)
			{
				((AviEffect)obj).VideoMaxFrame = value;
			},
			PropertyName = "VideoMaxFrame",
			AttributeProviderFactory = () => typeof(AviEffect).GetProperty("VideoMaxFrame", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, typeof(int), Array.Empty<Type>(), null)
		};
		array[5] = JsonMetadataServices.CreatePropertyInfo(options, jsonPropertyInfoValues6);
		JsonPropertyInfoValues<float> jsonPropertyInfoValues7 = new JsonPropertyInfoValues<float>
		{
			IsProperty = true,
			IsPublic = true,
			IsVirtual = false,
			DeclaringType = typeof(AviEffect),
			Getter = (object obj) => ((AviEffect)obj).VideoDuration,
			Setter = delegate (object obj, float value)
			{
				((AviEffect)obj).VideoDuration = value;
			},
			PropertyName = "VideoDuration",
			AttributeProviderFactory = () => typeof(AviEffect).GetProperty("VideoDuration", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, typeof(float), Array.Empty<Type>(), null)
		};
		array[6] = JsonMetadataServices.CreatePropertyInfo(options, jsonPropertyInfoValues7);
		JsonPropertyInfoValues<int> jsonPropertyInfoValues8 = new JsonPropertyInfoValues<int>
		{
			IsProperty = true,
			IsPublic = true,
			IsVirtual = false,
			DeclaringType = typeof(AviEffect),
			Getter = (object obj) => ((AviEffect)obj).VideoWidth,
			Setter = delegate (object obj, int value)
			{
				((AviEffect)obj).VideoWidth = value;
			},
			PropertyName = "VideoWidth",
			AttributeProviderFactory = () => typeof(AviEffect).GetProperty("VideoWidth", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, typeof(int), Array.Empty<Type>(), null)
		};
		array[7] = JsonMetadataServices.CreatePropertyInfo(options, jsonPropertyInfoValues8);
		JsonPropertyInfoValues<int> jsonPropertyInfoValues9 = new JsonPropertyInfoValues<int>
		{
			IsProperty = true,
			IsPublic = true,
			IsVirtual = false,
			DeclaringType = typeof(AviEffect),
			Getter = (object obj) => ((AviEffect)obj).VideoHeight,
			Setter = delegate (object obj, int value)
			{
				((AviEffect)obj).VideoHeight = value;
			},
			PropertyName = "VideoHeight",
			AttributeProviderFactory = () => typeof(AviEffect).GetProperty("VideoHeight", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, typeof(int), Array.Empty<Type>(), null)
		};
		array[8] = JsonMetadataServices.CreatePropertyInfo(options, jsonPropertyInfoValues9);
		// This entry is declared on Effect and marked virtual, so the delegates call the
		// most-derived override of UseParentRaster. The ScenarioItem entry below reads the same
		// member through the base type, again dispatching virtually.
		JsonPropertyInfoValues<bool> jsonPropertyInfoValues10 = new JsonPropertyInfoValues<bool>
		{
			IsProperty = true,
			IsPublic = true,
			IsVirtual = true,
			DeclaringType = typeof(Effect),
			Getter = (object obj) => ((Effect)obj).UseParentRaster,
			Setter = delegate (object obj, bool value)
			{
				((Effect)obj).UseParentRaster = value;
			},
			PropertyName = "UseParentRaster",
			AttributeProviderFactory = () => typeof(Effect).GetProperty("UseParentRaster", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, typeof(bool), Array.Empty<Type>(), null)
		};
		array[9] = JsonMetadataServices.CreatePropertyInfo(options, jsonPropertyInfoValues10);
		// Duration is a long here and on ScenarioItem. Values are copied as-is, so a JSON number
		// outside the long range fails to read instead of being clamped.
		JsonPropertyInfoValues<long> jsonPropertyInfoValues11 = new JsonPropertyInfoValues<long>
		{
			IsProperty = true,
			IsPublic = true,
			IsVirtual = true,
			DeclaringType = typeof(Effect),
			Getter = (object obj) => ((Effect)obj).Duration,
			Setter = delegate (object obj, long value)
			{
				((Effect)obj).Duration = value;
			},
			PropertyName = "Duration",
			AttributeProviderFactory = () => typeof(Effect).GetProperty("Duration", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, typeof(long), Array.Empty<Type>(), null)
		};
		array[10] = JsonMetadataServices.CreatePropertyInfo(options, jsonPropertyInfoValues11);
		// Items is a List of the base ScenarioItem type, so each element is read back as a
		// ScenarioItem. Any derived-type data in those elements is kept only if polymorphism is
		// configured for ScenarioItem.
		JsonPropertyInfoValues<List<ScenarioItem>> jsonPropertyInfoValues12 = new JsonPropertyInfoValues<List<ScenarioItem>>
		{
			IsProperty = true,
			IsPublic = true,
			IsVirtual = true,
			DeclaringType = typeof(ScenarioItem),
			Getter = (object obj) => ((ScenarioItem)obj).Items,
			Setter = delegate (object obj, List<ScenarioItem> value)
			{
				((ScenarioItem)obj).Items = value;
			},
			PropertyName = "Items",
			AttributeProviderFactory = () => typeof(ScenarioItem).GetProperty("Items", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, typeof(List<ScenarioItem>), Array.Empty<Type>(), null)
		};
		array[11] = JsonMetadataServices.CreatePropertyInfo(options, jsonPropertyInfoValues12);
		// With these two flags set to false, Items is treated as non-nullable. When the options
		// enable nullable-annotation checking, writing a null list or reading a JSON null into it
		// throws. Without that option the flags change nothing.
		array[11].IsGetNullable = false;
		array[11].IsSetNullable = false;
		JsonPropertyInfoValues<long> jsonPropertyInfoValues13 = new JsonPropertyInfoValues<long>
		{
			IsProperty = true,
			IsPublic = true,
			IsVirtual = true,
			DeclaringType = typeof(ScenarioItem),
			Getter = (object obj) => ((ScenarioItem)obj).StartAt,
			Setter = delegate (object obj, long value)
			{
				((ScenarioItem)obj).StartAt = value;
			},
			PropertyName = "StartAt",
			AttributeProviderFactory = () => typeof(ScenarioItem).GetProperty("StartAt", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, typeof(long), Array.Empty<Type>(), null)
		};
		array[12] = JsonMetadataServices.CreatePropertyInfo(options, jsonPropertyInfoValues13);
		// Parent is typed as ScenarioItem, so it is written as a nested object using
		// ScenarioItem's own metadata, not as an id reference.
		JsonPropertyInfoValues<ScenarioItem> jsonPropertyInfoValues14 = new JsonPropertyInfoValues<ScenarioItem>
		{
			IsProperty = true,
			IsPublic = true,
			IsVirtual = false,
			DeclaringType = typeof(ScenarioItem),
			Getter = (object obj) => ((ScenarioItem)obj).Parent,
			Setter = delegate (object obj, ScenarioItem value)
			{
				((ScenarioItem)obj).Parent = value;
			},
			PropertyName = "Parent",
			AttributeProviderFactory = () => typeof(ScenarioItem).GetProperty("Parent", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, typeof(ScenarioItem), Array.Empty<Type>(), null)
		};
		array[13] = JsonMetadataServices.CreatePropertyInfo(options, jsonPropertyInfoValues14);
		JsonPropertyInfoValues<long> jsonPropertyInfoValues15 = new JsonPropertyInfoValues<long>
		{
			IsProperty = true,
			IsPublic = true,
			IsVirtual = true,
			DeclaringType = typeof(ScenarioItem),
			Getter = (object obj) => ((ScenarioItem)obj).Duration,
			Setter = delegate (object obj, long value)
			{
				((ScenarioItem)obj).Duration = value;
			},
			PropertyName = "Duration",
			AttributeProviderFactory = () => typeof(ScenarioItem).GetProperty("Duration", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, typeof(long), Array.Empty<Type>(), null)
		};
		array[14] = JsonMetadataServices.CreatePropertyInfo(options, jsonPropertyInfoValues15);
		// Dimming is a float with no clamping in this table, so any finite value in a file,
		// including values outside a 0 to 1 range, is assigned directly.
		JsonPropertyInfoValues<float> jsonPropertyInfoValues16 = new JsonPropertyInfoValues<float>
		{
			IsProperty = true,
			IsPublic = true,
			IsVirtual = false,
			DeclaringType = typeof(ScenarioItem),
			Getter = (object obj) => ((ScenarioItem)obj).Dimming,
			Setter = delegate (object obj, float value)
			{
				((ScenarioItem)obj).Dimming = value;
			},
			PropertyName = "Dimming",
			AttributeProviderFactory = () => typeof(ScenarioItem).GetProperty("Dimming", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, typeof(float), Array.Empty<Type>(), null)
		};
		array[15] = JsonMetadataServices.CreatePropertyInfo(options, jsonPropertyInfoValues16);
		// Fade and Rise are longs and are copied without any conversion. Their unit is whatever
		// ScenarioItem uses for StartAt and Duration, since nothing here rescales them.
		JsonPropertyInfoValues<long> jsonPropertyInfoValues17 = new JsonPropertyInfoValues<long>
		{
			IsProperty = true,
			IsPublic = true,
			IsVirtual = false,
			DeclaringType = typeof(ScenarioItem),
			Getter = (object obj) => ((ScenarioItem)obj).Fade,
			Setter = delegate (object obj, long value)
			{
				((ScenarioItem)obj).Fade = value;
			},
			PropertyName = "Fade",
			AttributeProviderFactory = () => typeof(ScenarioItem).GetProperty("Fade", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, typeof(long), Array.Empty<Type>(), null)
		};
		array[16] = JsonMetadataServices.CreatePropertyInfo(options, jsonPropertyInfoValues17);
		JsonPropertyInfoValues<long> jsonPropertyInfoValues18 = new JsonPropertyInfoValues<long>
		{
			IsProperty = true,
			IsPublic = true,
			IsVirtual = false,
			DeclaringType = typeof(ScenarioItem),
			Getter = (object obj) => ((ScenarioItem)obj).Rise,
			Setter = delegate (object obj, long value)
			{
				((ScenarioItem)obj).Rise = value;
			},
			PropertyName = "Rise",
			AttributeProviderFactory = () => typeof(ScenarioItem).GetProperty("Rise", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, typeof(long), Array.Empty<Type>(), null)
		};
		array[17] = JsonMetadataServices.CreatePropertyInfo(options, jsonPropertyInfoValues18);
		// Raster has no getter or setter and is always ignored, so a raster object is never
		// written out or read back. In JSON the raster link travels only through RasterId in the
		// next entry, so removing RasterId would drop the link from saved projects.
		JsonPropertyInfoValues<Raster> jsonPropertyInfoValues19 = new JsonPropertyInfoValues<Raster>
		{
			IsProperty = true,
			IsPublic = true,
			IsVirtual = true,
			DeclaringType = typeof(ScenarioItem),
			Getter = null,
			Setter = null,
			IgnoreCondition = JsonIgnoreCondition.Always,
			PropertyName = "Raster",
			AttributeProviderFactory = () => typeof(ScenarioItem).GetProperty("Raster", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, typeof(Raster), Array.Empty<Type>(), null)
		};
		array[18] = JsonMetadataServices.CreatePropertyInfo(options, jsonPropertyInfoValues19);
		// RasterId is the only place the raster link is persisted. A missing key leaves the int at
		// its constructed value.
		JsonPropertyInfoValues<int> jsonPropertyInfoValues20 = new JsonPropertyInfoValues<int>
		{
			IsProperty = true,
			IsPublic = true,
			IsVirtual = false,
			DeclaringType = typeof(ScenarioItem),
			Getter = (object obj) => ((ScenarioItem)obj).RasterId,
			Setter = delegate (object obj, int value)
			{
				((ScenarioItem)obj).RasterId = value;
			},
			PropertyName = "RasterId",
			AttributeProviderFactory = () => typeof(ScenarioItem).GetProperty("RasterId", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, typeof(int), Array.Empty<Type>(), null)
		};
		array[19] = JsonMetadataServices.CreatePropertyInfo(options, jsonPropertyInfoValues20);
		JsonPropertyInfoValues<bool> jsonPropertyInfoValues21 = new JsonPropertyInfoValues<bool>
		{
			IsProperty = true,
			IsPublic = true,
			IsVirtual = true,
			DeclaringType = typeof(ScenarioItem),
			Getter = (object obj) => ((ScenarioItem)obj).UseParentRaster,
			Setter = delegate (object obj, bool value)
			{
				((ScenarioItem)obj).UseParentRaster = value;
			},
			PropertyName = "UseParentRaster",
			AttributeProviderFactory = () => typeof(ScenarioItem).GetProperty("UseParentRaster", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, typeof(bool), Array.Empty<Type>(), null)
		};
		array[20] = JsonMetadataServices.CreatePropertyInfo(options, jsonPropertyInfoValues21);
		// Id comes from BaseObject and is not virtual, so the delegates bind directly to the base
		// member.
		JsonPropertyInfoValues<int> jsonPropertyInfoValues22 = new JsonPropertyInfoValues<int>
		{
			IsProperty = true,
			IsPublic = true,
			IsVirtual = false,
			DeclaringType = typeof(BaseObject),
			Getter = (object obj) => ((BaseObject)obj).Id,
			Setter = delegate (object obj, int value)
			{
				((BaseObject)obj).Id = value;
			},
			PropertyName = "Id",
			AttributeProviderFactory = () => typeof(BaseObject).GetProperty("Id", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, typeof(int), Array.Empty<Type>(), null)
		};
		array[21] = JsonMetadataServices.CreatePropertyInfo(options, jsonPropertyInfoValues22);
		JsonPropertyInfoValues<string> jsonPropertyInfoValues23 = new JsonPropertyInfoValues<string>
		{
			IsProperty = true,
			IsPublic = true,
			IsVirtual = false,
			DeclaringType = typeof(BaseObject),
			Getter = (object obj) => ((BaseObject)obj).Name,
			Setter = delegate (object obj, string value)
			{
				((BaseObject)obj).Name = value;
			},
			PropertyName = "Name",
			AttributeProviderFactory = () => typeof(BaseObject).GetProperty("Name", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, typeof(string), Array.Empty<Type>(), null)
		};
		array[22] = JsonMetadataServices.CreatePropertyInfo(options, jsonPropertyInfoValues23);
		// This makes Name non-nullable in the same way as Items: when annotation checking is on, a
		// null Name fails both serialization and deserialization instead of being written as null.
		array[22].IsGetNullable = false;
		array[22].IsSetNullable = false;
		// The returned array is taken as the complete property set for AviEffect. Members not
		// listed here are neither written nor read.
		return array;
	}
}
