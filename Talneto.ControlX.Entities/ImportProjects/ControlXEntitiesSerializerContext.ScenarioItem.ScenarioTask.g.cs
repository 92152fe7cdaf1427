using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using Talneto.ControlX.Entities.Scenarios;

using Talneto.ControlX.Entities.Devices;

namespace Talneto.ControlX.Entities.ImportProjects
{
    /// <summary>Source generation context used to avoid runtime reflection and trimming-related failures.</summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Text.Json.SourceGeneration", "10.0.13.2411")]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Talneto.ControlX.Entities.ImportProjects.AlbeDorProject))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Talneto.ControlX.Entities.ImportProjects.AlbeDorProjectInfo))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Talneto.ControlX.Entities.Scenarios.Scenario))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Talneto.ControlX.Entities.Devices.ArtNetDevice))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(List<global::Talneto.ControlX.Entities.Devices.ArtNetDevice>))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(IReadOnlyList<global::Talneto.ControlX.Entities.Devices.ArtNetDevice>))]
    public partial class ControlXEntitiesSerializerContext : JsonSerializerContext, global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
    {
        private JsonTypeInfo<global::Talneto.ControlX.Entities.Scenarios.ScenarioTask>? _ScenarioTask;
        public JsonTypeInfo<global::Talneto.ControlX.Entities.Rasters.Raster> Raster { get; }
        public JsonTypeInfo<global::Talneto.ControlX.Entities.Scenarios.ScenarioItem> ScenarioItem { get; }
        /// <summary>
        /// The ScenarioTask metadata is resolved once through Options and cached in the field, so
        /// every later read returns the same instance; concurrent first reads may each resolve it,
        /// and whichever assignment lands last is kept.
        /// </summary>
        public JsonTypeInfo<global::Talneto.ControlX.Entities.Scenarios.ScenarioTask> ScenarioTask => _ScenarioTask ?? (_ScenarioTask = (JsonTypeInfo<global::Talneto.ControlX.Entities.Scenarios.ScenarioTask>)Options.GetTypeInfo(typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioTask)));
        private JsonTypeInfo<global::Talneto.ControlX.Entities.Scenarios.ScenarioItem> Create_ScenarioItem(JsonSerializerOptions options)
        {
            // A converter registered at runtime in the options for ScenarioItem takes precedence;
            // in that case the generated property metadata below is skipped and only the
            // originating resolver is set.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Talneto.ControlX.Entities.Scenarios.ScenarioItem>(options, out JsonTypeInfo<global::Talneto.ControlX.Entities.Scenarios.ScenarioItem> jsonTypeInfo))
            {
                JsonObjectInfoValues<global::Talneto.ControlX.Entities.Scenarios.ScenarioItem> objectInfo = new JsonObjectInfoValues<global::Talneto.ControlX.Entities.Scenarios.ScenarioItem>
                {
                    // ObjectCreator is null, so these metadata can write a ScenarioItem but give
                    // the serializer no way to construct one while reading; deserializing
                    // ScenarioItem directly, or as the Parent or Items of another item, needs an
                    // instance supplied some other way.
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = null,
                    PropertyMetadataInitializer = (JsonSerializerContext _) => ScenarioItemPropInit(options),
                    ConstructorParameterMetadataInitializer = null,
                    ConstructorAttributeProviderFactory = null,
                    SerializeHandler = null
                };
                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::Talneto.ControlX.Entities.Scenarios.ScenarioItem>(options, objectInfo);
                // Clearing NumberHandling leaves number handling to the options, so no per-type
                // override applies to the long, float and int members.
                jsonTypeInfo.NumberHandling = null;
            }
            // Setting OriginatingResolver in both branches marks the type info as produced by this
            // context, including the one coming from a runtime converter.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
        /// <summary>
        /// Builds the twelve property descriptors of ScenarioItem in a fixed order: the item's own
        /// members first at slots 0 to 9, then Id and Name declared on BaseObject at slots 10 and
        /// 11. The array size must match the number of slots filled, or a slot stays null.
        /// </summary>
        private static JsonPropertyInfo[] ScenarioItemPropInit(JsonSerializerOptions options)
        {
            JsonPropertyInfo[] properties = new JsonPropertyInfo[12];
            // Items is a list of ScenarioItem, so items nest recursively; serialization follows
            // the graph as far as the options allow, and the options' maximum depth bounds how
            // deep nesting can go.
            JsonPropertyInfoValues<List<global::Talneto.ControlX.Entities.Scenarios.ScenarioItem>> info0 = new JsonPropertyInfoValues<List<global::Talneto.ControlX.Entities.Scenarios.ScenarioItem>>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = true,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem),
                Converter = null,
                Getter = static (object obj) => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).Items,
                Setter = static (object obj, List<global::Talneto.ControlX.Entities.Scenarios.ScenarioItem> value) => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).Items = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Items",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem).GetProperty("Items", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, typeof(List<global::Talneto.ControlX.Entities.Scenarios.ScenarioItem>), global::System.Array.Empty<global::System.Type>(), modifiers: null)
            };
            properties[0] = JsonMetadataServices.CreatePropertyInfo<List<global::Talneto.ControlX.Entities.Scenarios.ScenarioItem>>(options, info0);
            // Items is marked non-nullable for both reading and writing, so with nullable
            // annotations respected in the options a JSON null for Items is rejected rather than
            // stored.
            properties[0].IsGetNullable = false;
            properties[0].IsSetNullable = false;
            // StartAt, Duration, Fade and Rise are longs and Dimming is a float, all written as
            // raw JSON numbers with no unit conversion in this layer; whatever unit the model uses
            // is kept exactly as stored.
            JsonPropertyInfoValues<long> info1 = new JsonPropertyInfoValues<long>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = true,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem),
                Converter = null,
                Getter = static (object obj) => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).StartAt,
                Setter = static (object obj, long value) => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).StartAt = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "StartAt",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem).GetProperty("StartAt", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, typeof(long), global::System.Array.Empty<global::System.Type>(), modifiers: null)
            };
            properties[1] = JsonMetadataServices.CreatePropertyInfo<long>(options, info1);
            // Parent points back to a ScenarioItem and has no ignore condition, so a child whose
            // Parent holds the item that lists it in Items forms a cycle; without reference
            // handling in the options, writing such a graph fails once the depth limit is reached.
            JsonPropertyInfoValues<global::Talneto.ControlX.Entities.Scenarios.ScenarioItem> info2 = new JsonPropertyInfoValues<global::Talneto.ControlX.Entities.Scenarios.ScenarioItem>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem),
                Converter = null,
                Getter = static (object obj) => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).Parent,
                Setter = static (object obj, global::Talneto.ControlX.Entities.Scenarios.ScenarioItem value) => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).Parent = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Parent",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem).GetProperty("Parent", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem), global::System.Array.Empty<global::System.Type>(), modifiers: null)
            };
            properties[2] = JsonMetadataServices.CreatePropertyInfo<global::Talneto.ControlX.Entities.Scenarios.ScenarioItem>(options, info2);
            JsonPropertyInfoValues<long> info3 = new JsonPropertyInfoValues<long>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = true,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem),
                Converter = null,
                Getter = static (object obj) => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).Duration,
                Setter = static (object obj, long value) => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).Duration = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Duration",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem).GetProperty("Duration", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, typeof(long), global::System.Array.Empty<global::System.Type>(), modifiers: null)
            };
            properties[3] = JsonMetadataServices.CreatePropertyInfo<long>(options, info3);
            JsonPropertyInfoValues<float> info4 = new JsonPropertyInfoValues<float>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem),
                Converter = null,
                Getter = static (object obj) => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).Dimming,
                Setter = static (object obj, float value) => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).Dimming = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Dimming",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem).GetProperty("Dimming", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, typeof(float), global::System.Array.Empty<global::System.Type>(), modifiers: null)
            };
            properties[4] = JsonMetadataServices.CreatePropertyInfo<float>(options, info4);
            JsonPropertyInfoValues<long> info5 = new JsonPropertyInfoValues<long>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem),
                Converter = null,
                Getter = static (object obj) => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).Fade,
                Setter = static (object obj, long value) => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).Fade = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Fade",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem).GetProperty("Fade", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, typeof(long), global::System.Array.Empty<global::System.Type>(), modifiers: null)
            };
            properties[5] = JsonMetadataServices.CreatePropertyInfo<long>(options, info5);
            JsonPropertyInfoValues<long> info6 = new JsonPropertyInfoValues<long>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem),
                Converter = null,
                Getter = static (object obj) => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).Rise,
                Setter = static (object obj, long value) => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).Rise = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Rise",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem).GetProperty("Rise", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, typeof(long), global::System.Array.Empty<global::System.Type>(), modifiers: null)
            };
            properties[6] = JsonMetadataServices.CreatePropertyInfo<long>(options, info6);
            // Raster is always ignored and has no getter or setter, so the object itself is never
            // written or read; only RasterId at the next slot carries the link, and anything that
            // needs the Raster object must restore it from that id after reading.
            JsonPropertyInfoValues<global::Talneto.ControlX.Entities.Rasters.Raster> info7 = new JsonPropertyInfoValues<global::Talneto.ControlX.Entities.Rasters.Raster>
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
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem).GetProperty("Raster", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, typeof(global::Talneto.ControlX.Entities.Rasters.Raster), global::System.Array.Empty<global::System.Type>(), modifiers: null)
            };
            properties[7] = JsonMetadataServices.CreatePropertyInfo<global::Talneto.ControlX.Entities.Rasters.Raster>(options, info7);
            // RasterId is an int with no converter, so it is written as a plain JSON number; the
            // link to a raster survives a round trip only through this value.
            JsonPropertyInfoValues<int> info8 = new JsonPropertyInfoValues<int>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem),
                Converter = null,
                Getter = static (object obj) => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).RasterId,
                Setter = static (object obj, int value) => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).RasterId = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "RasterId",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem).GetProperty("RasterId", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, typeof(int), global::System.Array.Empty<global::System.Type>(), modifiers: null)
            };
            properties[8] = JsonMetadataServices.CreatePropertyInfo<int>(options, info8);
            // UseParentRaster is stored as an ordinary bool next to RasterId; these metadata add
            // no rule linking it to Parent, so both values are written and read as they are.
            JsonPropertyInfoValues<bool> info9 = new JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = true,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem),
                Converter = null,
                Getter = static (object obj) => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).UseParentRaster,
                Setter = static (object obj, bool value) => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).UseParentRaster = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "UseParentRaster",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem).GetProperty("UseParentRaster", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, typeof(bool), global::System.Array.Empty<global::System.Type>(), modifiers: null)
            };
            properties[9] = JsonMetadataServices.CreatePropertyInfo<bool>(options, info9);
            // Id and Name come from BaseObject, so their getters and setters cast to the base
            // type; this works for ScenarioItem because it derives from BaseObject.
            JsonPropertyInfoValues<int> info10 = new JsonPropertyInfoValues<int>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Base.BaseObject),
                Converter = null,
                Getter = static (object obj) => ((global::Talneto.ControlX.Entities.Base.BaseObject)obj).Id,
                Setter = static (object obj, int value) => ((global::Talneto.ControlX.Entities.Base.BaseObject)obj).Id = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Id",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Base.BaseObject).GetProperty("Id", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, typeof(int), global::System.Array.Empty<global::System.Type>(), modifiers: null)
            };
            properties[10] = JsonMetadataServices.CreatePropertyInfo<int>(options, info10);
            // Name is a string whose getter and setter are both marked non-nullable, so null
            // handling follows the same rule as Items.
            JsonPropertyInfoValues<string> info11 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Base.BaseObject),
                Converter = null,
                Getter = static (object obj) => ((global::Talneto.ControlX.Entities.Base.BaseObject)obj).Name,
                Setter = static (object obj, string value) => ((global::Talneto.ControlX.Entities.Base.BaseObject)obj).Name = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Name",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Base.BaseObject).GetProperty("Name", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, typeof(string), global::System.Array.Empty<global::System.Type>(), modifiers: null)
            };
            properties[11] = JsonMetadataServices.CreatePropertyInfo<string>(options, info11);
            // With nullable annotations respected in the options, a null Name is rejected on write
            // and on read.
            properties[11].IsGetNullable = false;
            properties[11].IsSetNullable = false;
            return properties;
        }
        /// <summary>
        /// Unlike ScenarioItem, ScenarioTask has a parameterless constructor creator and a
        /// fast-path serialize handler, so it can be both read and written through these metadata.
        /// </summary>
        private JsonTypeInfo<global::Talneto.ControlX.Entities.Scenarios.ScenarioTask> Create_ScenarioTask(JsonSerializerOptions options)
        {
            // A runtime converter registered for ScenarioTask again takes precedence over the
            // generated object metadata.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Talneto.ControlX.Entities.Scenarios.ScenarioTask>(options, out JsonTypeInfo<global::Talneto.ControlX.Entities.Scenarios.ScenarioTask> jsonTypeInfo))
            {
                JsonObjectInfoValues<global::Talneto.ControlX.Entities.Scenarios.ScenarioTask> objectInfo = new JsonObjectInfoValues<global::Talneto.ControlX.Entities.Scenarios.ScenarioTask>
                {
                    // The reader creates an instance with the public parameterless constructor and
                    // then fills in properties one at a time, so any invariant set up only by
                    // other constructors does not hold for a deserialized task.
                    ObjectCreator = () => new global::Talneto.ControlX.Entities.Scenarios.ScenarioTask(),
                    ObjectWithParameterizedConstructorCreator = null,
                    PropertyMetadataInitializer = (JsonSerializerContext _) => ScenarioTaskPropInit(options),
                    ConstructorParameterMetadataInitializer = null,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioTask).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, global::System.Array.Empty<global::System.Type>(), modifiers: null),
                    SerializeHandler = ScenarioTaskSerializeHandler
                };
                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::Talneto.ControlX.Entities.Scenarios.ScenarioTask>(options, objectInfo);
                // As for ScenarioItem, number handling is left to the options.
                jsonTypeInfo.NumberHandling = null;
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
    }
}
