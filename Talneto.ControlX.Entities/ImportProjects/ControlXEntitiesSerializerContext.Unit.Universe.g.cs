namespace Talneto.ControlX.Entities.ImportProjects;

using Talneto.ControlX.Entities.Base;
using Talneto.ControlX.Entities.Devices;
using Talneto.ControlX.Entities.Rasters;
using Talneto.ControlX.Entities.Scenarios;
using Talneto.ControlX.Entities.Settings;
using Talneto.ControlX.Entities.Universes;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

public partial class ControlXEntitiesSerializerContext: JsonSerializerContext {

    /// <summary>
    /// Builds the 14 property descriptors for Unit: one property declared on Unit, the inherited
    /// ScenarioItem properties, and the BaseObject Id and Name. The array length must match the
    /// number of slots filled below, or an unfilled null slot reaches the resolver.
    /// </summary>
    private static JsonPropertyInfo[] UnitPropInit(JsonSerializerOptions options)
    {
        // Slots 1 to 11 cover Duration from Unit, then StartAt, Duration, Dimming, Fade, Rise,
        // Raster, RasterId and UseParentRaster from ScenarioItem. Duration appears twice, once
        // declared by Unit and once by ScenarioItem, and both keep the JSON name "Duration".
        var properties = new JsonPropertyInfo[14];
        properties[0] = JsonMetadataServices.CreatePropertyInfo(options, new JsonPropertyInfoValues<Dictionary<int, MixingType>>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Talneto.ControlX.Entities.Scenarios.Unit),
            Converter = null,
            Getter = static obj => ((global::Talneto.ControlX.Entities.Scenarios.Unit)obj).TrackMixings,
            Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Scenarios.Unit)obj).TrackMixings = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "TrackMixings",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.Unit).GetProperty("TrackMixings", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(Dictionary<int, global::Talneto.ControlX.Entities.Scenarios.MixingType>), global::System.Array.Empty<global::System.Type>(), null),
        });
        // TrackMixings is treated as non-nullable. When nullable annotations are respected by the
        // options, a JSON null for it fails on read, and a null value fails on write, instead of
        // being passed through.
        properties[0].IsGetNullable = false;
        properties[0].IsSetNullable = false;
        // Unit declares its own Duration, so the descriptor built for Unit binds to Unit.Duration.
        // This takes the place of the ScenarioItem version.
        properties[1] = JsonMetadataServices.CreatePropertyInfo(options, new JsonPropertyInfoValues<long>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = true,
            DeclaringType = typeof(global::Talneto.ControlX.Entities.Scenarios.Unit),
            Converter = null,
            Getter = static obj => ((global::Talneto.ControlX.Entities.Scenarios.Unit)obj).Duration,
            Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Scenarios.Unit)obj).Duration = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Duration",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.Unit).GetProperty("Duration", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(long), global::System.Array.Empty<global::System.Type>(), null),
        });
        properties[2] = JsonMetadataServices.CreatePropertyInfo(options, new JsonPropertyInfoValues<List<ScenarioItem>>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = true,
            DeclaringType = typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem),
            Converter = null,
            Getter = static obj => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).Items,
            Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).Items = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Items",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem).GetProperty("Items", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(List<global::Talneto.ControlX.Entities.Scenarios.ScenarioItem>), global::System.Array.Empty<global::System.Type>(), null),
        });
        // Items carries the same non-null rule as TrackMixings. Under that setting, an empty list
        // must be written as [] and not as null.
        properties[2].IsGetNullable = false;
        properties[2].IsSetNullable = false;
        properties[3] = JsonMetadataServices.CreatePropertyInfo(options, new JsonPropertyInfoValues<long>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = true,
            DeclaringType = typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem),
            Converter = null,
            Getter = static obj => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).StartAt,
            Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).StartAt = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "StartAt",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem).GetProperty("StartAt", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(long), global::System.Array.Empty<global::System.Type>(), null),
        });
        // Parent is a whole ScenarioItem, not an id, so a parent chain is written as nested
        // objects. If a parent refers back to a child, the walk can reach the serializer's depth
        // limit or need reference handling in the options.
        properties[4] = JsonMetadataServices.CreatePropertyInfo(options, new JsonPropertyInfoValues<global::Talneto.ControlX.Entities.Scenarios.ScenarioItem>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem),
            Converter = null,
            Getter = static obj => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).Parent,
            Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).Parent = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Parent",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem).GetProperty("Parent", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem), global::System.Array.Empty<global::System.Type>(), null),
        });
        properties[5] = JsonMetadataServices.CreatePropertyInfo(options, new JsonPropertyInfoValues<long>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = true,
            DeclaringType = typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem),
            Converter = null,
            Getter = static obj => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).Duration,
            Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).Duration = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Duration",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem).GetProperty("Duration", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(long), global::System.Array.Empty<global::System.Type>(), null),
        });
        // Dimming is a float, so a fraction such as 0.5 survives a write and read. Integer fields
        // such as Fade and Rise reject fractional JSON numbers.
        properties[6] = JsonMetadataServices.CreatePropertyInfo(options, new JsonPropertyInfoValues<float>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem),
            Converter = null,
            Getter = static obj => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).Dimming,
            Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).Dimming = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Dimming",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem).GetProperty("Dimming", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(float), global::System.Array.Empty<global::System.Type>(), null),
        });
        properties[7] = JsonMetadataServices.CreatePropertyInfo(options, new JsonPropertyInfoValues<long>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem),
            Converter = null,
            Getter = static obj => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).Fade,
            Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).Fade = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Fade",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem).GetProperty("Fade", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(long), global::System.Array.Empty<global::System.Type>(), null),
        });
        // Fade and Rise are long values with no unit given in the code. They are copied as plain
        // numbers with no range check, so negative values are read as they are.
        properties[8] = JsonMetadataServices.CreatePropertyInfo(options, new JsonPropertyInfoValues<long>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem),
            Converter = null,
            Getter = static obj => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).Rise,
            Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).Rise = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Rise",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem).GetProperty("Rise", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(long), global::System.Array.Empty<global::System.Type>(), null),
        });
        // Raster is skipped both ways, so it has no getter or setter, and the item keeps only
        // RasterId in JSON. After reading, the Raster object has to be resolved from RasterId by
        // other code.
        properties[9] = JsonMetadataServices.CreatePropertyInfo(options, new JsonPropertyInfoValues<global::Talneto.ControlX.Entities.Rasters.Raster>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = true,
            DeclaringType = typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem),
            Converter = null,
            Getter = null,
            Setter = null,
            IgnoreCondition = JsonIgnoreCondition.Always,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Raster",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem).GetProperty("Raster", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::Talneto.ControlX.Entities.Rasters.Raster), global::System.Array.Empty<global::System.Type>(), null),
        });
        // RasterId is a plain int with no null state. Any meaning of zero as "no raster" is left
        // to the code that reads it.
        properties[10] = JsonMetadataServices.CreatePropertyInfo(options, new JsonPropertyInfoValues<int>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem),
            Converter = null,
            Getter = static obj => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).RasterId,
            Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).RasterId = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "RasterId",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem).GetProperty("RasterId", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(int), global::System.Array.Empty<global::System.Type>(), null),
        });
        // UseParentRaster is stored as a flag next to RasterId; both are written whatever their
        // values, and this metadata does not make one override the other.
        properties[11] = JsonMetadataServices.CreatePropertyInfo(options, new JsonPropertyInfoValues<bool>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = true,
            DeclaringType = typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem),
            Converter = null,
            Getter = static obj => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).UseParentRaster,
            Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).UseParentRaster = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "UseParentRaster",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem).GetProperty("UseParentRaster", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(bool), global::System.Array.Empty<global::System.Type>(), null),
        });
        properties[12] = JsonMetadataServices.CreatePropertyInfo(options, new JsonPropertyInfoValues<int>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Talneto.ControlX.Entities.Base.BaseObject),
            Converter = null,
            Getter = static obj => ((global::Talneto.ControlX.Entities.Base.BaseObject)obj).Id,
            Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Base.BaseObject)obj).Id = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Id",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Base.BaseObject).GetProperty("Id", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(int), global::System.Array.Empty<global::System.Type>(), null),
        });
        properties[13] = JsonMetadataServices.CreatePropertyInfo(options, new JsonPropertyInfoValues<string>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Talneto.ControlX.Entities.Base.BaseObject),
            Converter = null,
            Getter = static obj => ((global::Talneto.ControlX.Entities.Base.BaseObject)obj).Name,
            Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Base.BaseObject)obj).Name = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Name",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Base.BaseObject).GetProperty("Name", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
        });
        // Name is a non-nullable string under the same rule. Under that setting, a missing name
        // should be an empty string rather than null.
        properties[13].IsGetNullable = false;
        properties[13].IsSetNullable = false;
        return properties;
    }

    /// <summary>
    /// Fast-path writer used when the options allow it; the read side uses the property metadata
    /// above instead. Properties are written in the same order as the metadata array, so any
    /// property added there must be added here too, or the two paths will produce different JSON.
    /// </summary>
    private void UnitSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Talneto.ControlX.Entities.Scenarios.Unit value)
    {
        if (value is null)
        {
            writer.WriteNullValue();
            return;
        }

        writer.WriteStartObject();
        writer.WritePropertyName(PropName_TrackMixings);
        // Keys of Dictionary<int, MixingType> are written as JSON property-name strings, for
        // example track 3 becomes "3", and they are parsed back to int when read.
        System.Text.Json.JsonSerializer.Serialize(writer, value.TrackMixings, DictionaryInt32MixingType);
        writer.WriteNumber(PropName_Duration, value.Duration);
        writer.WritePropertyName(PropName_Items);
        ListScenarioItemSerializeHandler(writer, value.Items);
        writer.WriteNumber(PropName_StartAt, value.StartAt);
        writer.WritePropertyName(PropName_Parent);
        // Parent goes through the ScenarioItem type info rather than a direct handler, so a null
        // parent comes out as JSON null and a set parent is written with the full ScenarioItem
        // contract.
        System.Text.Json.JsonSerializer.Serialize(writer, value.Parent, ScenarioItem);
        writer.WriteNumber(PropName_Dimming, value.Dimming);
        writer.WriteNumber(PropName_Fade, value.Fade);
        writer.WriteNumber(PropName_Rise, value.Rise);
        writer.WriteNumber(PropName_RasterId, value.RasterId);
        writer.WriteBoolean(PropName_UseParentRaster, value.UseParentRaster);
        writer.WriteNumber(PropName_Id, value.Id);
        writer.WriteString(PropName_Name, value.Name);
        writer.WriteEndObject();
    }
    /// <summary>
    /// Gets the <see cref="JsonTypeInfo"/> for <see cref="Talneto.ControlX.Entities.Universes.Universe"/>.
    /// </summary>
    public JsonTypeInfo<global::Talneto.ControlX.Entities.Universes.Universe> Universe
    {
        // Resolved lazily through Options, so runtime converters and modifiers in the options take
        // part. The result is cached in _Universe on first use; this is not locked, so concurrent
        // first calls may resolve it twice, and either result is kept.
        get => _Universe ?? (_Universe = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.Universes.Universe>)Options.GetTypeInfo(typeof(global::Talneto.ControlX.Entities.Universes.Universe)));
    }

    private JsonTypeInfo<global::Talneto.ControlX.Entities.Universes.Universe> Create_Universe(global::System.Text.Json.JsonSerializerOptions options)
    {
        // A converter registered in the options at runtime takes precedence; in that case the
        // generated object metadata below is never built.
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::Talneto.ControlX.Entities.Universes.Universe>(options, out JsonTypeInfo<global::Talneto.ControlX.Entities.Universes.Universe> jsonTypeInfo))
        {
            // Used when no runtime converter applies. Universe must have a public parameterless
            // constructor, because instances are created empty and then filled property by
            // property.
            jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::Talneto.ControlX.Entities.Universes.Universe>(options, new JsonObjectInfoValues<global::Talneto.ControlX.Entities.Universes.Universe>
            {
                ObjectCreator = static () => new global::Talneto.ControlX.Entities.Universes.Universe(),
                ObjectWithParameterizedConstructorCreator = null,
                PropertyMetadataInitializer = _ => UniversePropInit(options),
                ConstructorParameterMetadataInitializer = null,
                ConstructorAttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Universes.Universe).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, global::System.Array.Empty<global::System.Type>(), null),
                SerializeHandler = UniverseSerializeHandler
            });
            // Default handling here means numbers inside Universe are read and written strictly as
            // JSON numbers, unless a property sets its own handling.
            jsonTypeInfo.NumberHandling = default;
        }

        // Marks this context as the owner of the metadata, so the options can tell that the type
        // info came from this resolver.
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }
}
