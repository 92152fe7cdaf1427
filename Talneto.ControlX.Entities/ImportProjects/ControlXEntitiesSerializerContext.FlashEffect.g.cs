using Talneto.ControlX.Entities.Devices;
using Talneto.ControlX.Entities.Scenarios;
using System.Text.Json.Serialization;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using Talneto.ControlX.Entities.Base;
using Talneto.ControlX.Entities.CompositeColors;
using Talneto.ControlX.Entities.Rasters;
using Talneto.ControlX.Entities.Scenarios.Effects;
namespace Talneto.ControlX.Entities.ImportProjects
{
    public partial class ControlXEntitiesSerializerContext : JsonSerializerContext, IJsonTypeInfoResolver
    {
        /// <summary>
        /// Builds the JSON property metadata for FlashEffect so it can be serialized without
        /// reflection. The array holds FlashEffect's own members first, then BaseCyclicEffect,
        /// Effect, ScenarioItem and BaseObject. Array order is the order properties are written, so
        /// moving an entry changes the JSON layout but not what can be read.
        /// </summary>
        private static JsonPropertyInfo[] FlashEffectPropInit(JsonSerializerOptions options)
        {
            // The size must equal the number of entries filled below. A larger array leaves null
            // slots, and a smaller one throws IndexOutOfRangeException when the last entries are
            // stored. Adding or removing a member means changing this count and the indexes
            // together.
            JsonPropertyInfo[] properties = new JsonPropertyInfo[20];

            // Every entry leaves Converter null, so the converter for the property type is taken
            // from options. JsonPropertyName is also null, so the C# property name is used unless
            // the options apply a naming policy.
            var info0 = new JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Scenarios.Effects.FlashEffect),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.Scenarios.Effects.FlashEffect)obj).IsRandomColor,
                Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Scenarios.Effects.FlashEffect)obj).IsRandomColor = value,
                IgnoreCondition = default(JsonIgnoreCondition?),
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default(JsonNumberHandling?),
                PropertyName = "IsRandomColor",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.Effects.FlashEffect).GetProperty("IsRandomColor", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(bool), global::System.Array.Empty<global::System.Type>(), null),
            };

            // CreatePropertyInfo binds the values to these options. The array therefore belongs to
            // one options instance and cannot be shared with options that have different
            // converters or naming.
            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<bool>(options, info0);
            var info1 = new JsonPropertyInfoValues<global::Talneto.ControlX.Entities.CompositeColors.CompositeColor>
            {
                // CompColor and BackgroundColor use the same CompositeColor metadata. Each is a
                // separate property, so a null one is written as null while the other is still
                // written in full.
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Scenarios.Effects.FlashEffect),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.Scenarios.Effects.FlashEffect)obj).CompColor,
                Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Scenarios.Effects.FlashEffect)obj).CompColor = value,
                IgnoreCondition = default(JsonIgnoreCondition?),
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default(JsonNumberHandling?),
                PropertyName = "CompColor",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.Effects.FlashEffect).GetProperty("CompColor", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::Talneto.ControlX.Entities.CompositeColors.CompositeColor), global::System.Array.Empty<global::System.Type>(), null),
            };

            properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::Talneto.ControlX.Entities.CompositeColors.CompositeColor>(options, info1);
            var info2 = new JsonPropertyInfoValues<global::Talneto.ControlX.Entities.CompositeColors.CompositeColor>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Scenarios.Effects.FlashEffect),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.Scenarios.Effects.FlashEffect)obj).BackgroundColor,
                Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Scenarios.Effects.FlashEffect)obj).BackgroundColor = value,
                IgnoreCondition = default(JsonIgnoreCondition?),
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default(JsonNumberHandling?),
                PropertyName = "BackgroundColor",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.Effects.FlashEffect).GetProperty("BackgroundColor", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::Talneto.ControlX.Entities.CompositeColors.CompositeColor), global::System.Array.Empty<global::System.Type>(), null),
            };

            properties[2] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::Talneto.ControlX.Entities.CompositeColors.CompositeColor>(options, info2);
            // Repeat is an int. A JSON number outside the int range fails when read rather than
            // wrapping round.
            var info3 = new JsonPropertyInfoValues<int>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Scenarios.Effects.BaseCyclicEffect),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.Scenarios.Effects.BaseCyclicEffect)obj).Repeat,
                Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Scenarios.Effects.BaseCyclicEffect)obj).Repeat = value,
                IgnoreCondition = default(JsonIgnoreCondition?),
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default(JsonNumberHandling?),
                PropertyName = "Repeat",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.Effects.BaseCyclicEffect).GetProperty("Repeat", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(int), global::System.Array.Empty<global::System.Type>(), null),
            };

            properties[3] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<int>(options, info3);
            // CyclicRiseTime and CyclicFadeTime are long values. With NumberHandling left at
            // default, they must be JSON numbers and not quoted strings, unless the options set
            // otherwise.
            var info4 = new JsonPropertyInfoValues<long>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Scenarios.Effects.BaseCyclicEffect),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.Scenarios.Effects.BaseCyclicEffect)obj).CyclicRiseTime,
                Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Scenarios.Effects.BaseCyclicEffect)obj).CyclicRiseTime = value,
                IgnoreCondition = default(JsonIgnoreCondition?),
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default(JsonNumberHandling?),
                PropertyName = "CyclicRiseTime",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.Effects.BaseCyclicEffect).GetProperty("CyclicRiseTime", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(long), global::System.Array.Empty<global::System.Type>(), null),
            };

            properties[4] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<long>(options, info4);
            var info5 = new JsonPropertyInfoValues<long>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Scenarios.Effects.BaseCyclicEffect),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.Scenarios.Effects.BaseCyclicEffect)obj).CyclicFadeTime,
                Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Scenarios.Effects.BaseCyclicEffect)obj).CyclicFadeTime = value,
                IgnoreCondition = default(JsonIgnoreCondition?),
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default(JsonNumberHandling?),
                PropertyName = "CyclicFadeTime",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.Effects.BaseCyclicEffect).GetProperty("CyclicFadeTime", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(long), global::System.Array.Empty<global::System.Type>(), null),
            };

            properties[5] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<long>(options, info5);
            // UseParentRaster and Duration are declared virtual on Effect. ScenarioItem also
            // declares both, at indexes 11 and 17. Each entry reads through its own declaring
            // type's cast, so both map to the JSON names "UseParentRaster" and "Duration".
            var info6 = new JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = true,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Scenarios.Effects.Effect),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.Scenarios.Effects.Effect)obj).UseParentRaster,
                Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Scenarios.Effects.Effect)obj).UseParentRaster = value,
                IgnoreCondition = default(JsonIgnoreCondition?),
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default(JsonNumberHandling?),
                PropertyName = "UseParentRaster",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.Effects.Effect).GetProperty("UseParentRaster", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(bool), global::System.Array.Empty<global::System.Type>(), null),
            };

            properties[6] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<bool>(options, info6);
            var info7 = new JsonPropertyInfoValues<long>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = true,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Scenarios.Effects.Effect),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.Scenarios.Effects.Effect)obj).Duration,
                Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Scenarios.Effects.Effect)obj).Duration = value,
                IgnoreCondition = default(JsonIgnoreCondition?),
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default(JsonNumberHandling?),
                PropertyName = "Duration",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.Effects.Effect).GetProperty("Duration", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(long), global::System.Array.Empty<global::System.Type>(), null),
            };

            properties[7] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<long>(options, info7);
            var info8 = new JsonPropertyInfoValues<global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.Scenarios.ScenarioItem>>
            {
                // Items is a list of ScenarioItem, so scenario items nest recursively. Each child
                // uses this same metadata, and the depth is limited only by the serializer's
                // MaxDepth in the options.
                IsProperty = true,
                IsPublic = true,
                IsVirtual = true,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).Items,
                Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).Items = value,
                IgnoreCondition = default(JsonIgnoreCondition?),
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default(JsonNumberHandling?),
                PropertyName = "Items",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem).GetProperty("Items", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.Scenarios.ScenarioItem>), global::System.Array.Empty<global::System.Type>(), null),
            };

            properties[8] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.Scenarios.ScenarioItem>>(options, info8);
            // With this flag false, Items is treated as non-nullable. When the options respect
            // nullable annotations, writing a null list or reading "Items": null fails instead of
            // passing silently. An absent property still leaves whatever value the constructor
            // set.
            properties[8].IsGetNullable = false;
            properties[8].IsSetNullable = false;
            // StartAt, Fade and Rise are longs on ScenarioItem. Missing values read as 0 only if
            // the constructor leaves them at their defaults.
            var info9 = new JsonPropertyInfoValues<long>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = true,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).StartAt,
                Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).StartAt = value,
                IgnoreCondition = default(JsonIgnoreCondition?),
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default(JsonNumberHandling?),
                PropertyName = "StartAt",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem).GetProperty("StartAt", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(long), global::System.Array.Empty<global::System.Type>(), null),
            };

            properties[9] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<long>(options, info9);
            var info10 = new JsonPropertyInfoValues<global::Talneto.ControlX.Entities.Scenarios.ScenarioItem>
            {
                // Parent has ScenarioItem type, the same as the elements of Items. Whether a
                // child-to-parent link is written or causes a cycle depends on the
                // ReferenceHandler in the options passed in here.
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).Parent,
                Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).Parent = value,
                IgnoreCondition = default(JsonIgnoreCondition?),
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default(JsonNumberHandling?),
                PropertyName = "Parent",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem).GetProperty("Parent", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem), global::System.Array.Empty<global::System.Type>(), null),
            };

            properties[10] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::Talneto.ControlX.Entities.Scenarios.ScenarioItem>(options, info10);
            var info11 = new JsonPropertyInfoValues<long>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = true,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).Duration,
                Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).Duration = value,
                IgnoreCondition = default(JsonIgnoreCondition?),
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default(JsonNumberHandling?),
                PropertyName = "Duration",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem).GetProperty("Duration", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(long), global::System.Array.Empty<global::System.Type>(), null),
            };

            properties[11] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<long>(options, info11);
            // Dimming is a float. With default number handling, NaN and infinity cannot be written
            // and throw, unless the options allow named floating-point literals.
            var info12 = new JsonPropertyInfoValues<float>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).Dimming,
                Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).Dimming = value,
                IgnoreCondition = default(JsonIgnoreCondition?),
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default(JsonNumberHandling?),
                PropertyName = "Dimming",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem).GetProperty("Dimming", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(float), global::System.Array.Empty<global::System.Type>(), null),
            };

            properties[12] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<float>(options, info12);
            var info13 = new JsonPropertyInfoValues<long>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).Fade,
                Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).Fade = value,
                IgnoreCondition = default(JsonIgnoreCondition?),
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default(JsonNumberHandling?),
                PropertyName = "Fade",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem).GetProperty("Fade", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(long), global::System.Array.Empty<global::System.Type>(), null),
            };

            properties[13] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<long>(options, info13);
            var info14 = new JsonPropertyInfoValues<long>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).Rise,
                Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).Rise = value,
                IgnoreCondition = default(JsonIgnoreCondition?),
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default(JsonNumberHandling?),
                PropertyName = "Rise",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem).GetProperty("Rise", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(long), global::System.Array.Empty<global::System.Type>(), null),
            };

            properties[14] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<long>(options, info14);
            var info15 = new JsonPropertyInfoValues<global::Talneto.ControlX.Entities.Rasters.Raster>
            {
                // Raster has no getter or setter and is ignored always, so it is never written or
                // read. RasterId at index 16 is the only raster data that goes into the JSON. Any
                // raster object has to be looked up again from that id after reading, since
                // deserialization leaves it unset.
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
                NumberHandling = default(JsonNumberHandling?),
                PropertyName = "Raster",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem).GetProperty("Raster", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::Talneto.ControlX.Entities.Rasters.Raster), global::System.Array.Empty<global::System.Type>(), null),
            };

            properties[15] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::Talneto.ControlX.Entities.Rasters.Raster>(options, info15);
            // RasterId is an int. It is written even when Raster is unset, so a value of 0 is
            // stored as it stands.
            var info16 = new JsonPropertyInfoValues<int>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).RasterId,
                Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).RasterId = value,
                IgnoreCondition = default(JsonIgnoreCondition?),
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default(JsonNumberHandling?),
                PropertyName = "RasterId",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem).GetProperty("RasterId", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(int), global::System.Array.Empty<global::System.Type>(), null),
            };

            properties[16] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<int>(options, info16);
            var info17 = new JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = true,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).UseParentRaster,
                Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).UseParentRaster = value,
                IgnoreCondition = default(JsonIgnoreCondition?),
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default(JsonNumberHandling?),
                PropertyName = "UseParentRaster",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem).GetProperty("UseParentRaster", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(bool), global::System.Array.Empty<global::System.Type>(), null),
            };

            properties[17] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<bool>(options, info17);
            // Id and Name come from BaseObject and are placed last, after the scenario members.
            // This keeps identity at the end of each serialized effect object.
            var info18 = new JsonPropertyInfoValues<int>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Base.BaseObject),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.Base.BaseObject)obj).Id,
                Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Base.BaseObject)obj).Id = value,
                IgnoreCondition = default(JsonIgnoreCondition?),
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default(JsonNumberHandling?),
                PropertyName = "Id",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Base.BaseObject).GetProperty("Id", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(int), global::System.Array.Empty<global::System.Type>(), null),
            };

            properties[18] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<int>(options, info18);
            var info19 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Base.BaseObject),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.Base.BaseObject)obj).Name,
                Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Base.BaseObject)obj).Name = value,
                IgnoreCondition = default(JsonIgnoreCondition?),
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default(JsonNumberHandling?),
                PropertyName = "Name",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Base.BaseObject).GetProperty("Name", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
            };

            properties[19] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info19);
            // Name is marked non-nullable in both directions, like Items. When nullable
            // annotations are respected, a null Name fails on both write and read. An empty string
            // is still accepted.
            properties[19].IsGetNullable = false;
            properties[19].IsSetNullable = false;
            // The caller receives the filled array. Every slot from 0 to 19 is set above, so no
            // null entry reaches the serializer.
            return properties;
        }
    }
}
