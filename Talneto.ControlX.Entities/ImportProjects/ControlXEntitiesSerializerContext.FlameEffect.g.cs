using System.Buffers;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Talneto.ControlX.Entities.ImportProjects;
using Talneto.ControlX.Entities.Scenarios;
using Talneto.ControlX.Entities.Scenarios.Effects;
using System.Numerics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Schema;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace Talneto.ControlX.Entities.ImportProjects
{
    [JsonSerializable(typeof(AlbeDorProject))]
    [JsonSerializable(typeof(AlbeDorProjectInfo))]
    [JsonSerializable(typeof(global::Talneto.ControlX.Entities.Scenarios.Scenario))]
    [JsonSerializable(typeof(global::Talneto.ControlX.Entities.Devices.ArtNetDevice))]
    [JsonSerializable(typeof(global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.Devices.ArtNetDevice>))]
    [JsonSerializable(typeof(global::System.Collections.Generic.IReadOnlyList<global::Talneto.ControlX.Entities.Devices.ArtNetDevice>))]
    [global::System.CodeDom.Compiler.GeneratedCode("System.Text.Json.SourceGeneration", "10.0.13.2411")]
    public partial class ControlXEntitiesSerializerContext : global::System.Text.Json.Serialization.JsonSerializerContext, global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
    {
        /// <summary>
        /// Builds the property list for FlameEffect, covering its own members and those it inherits
        /// from Effect, ScenarioItem and BaseObject. The list is static and built ahead of time, so
        /// adding, renaming or retyping a property on any of these four types means regenerating
        /// this method. Runtime reflection will not fill in the gap.
        /// </summary>
        private static JsonPropertyInfo[] FlameEffectPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            // The size must match the number of slots filled below, 20 (indices 0 to 19). A larger
            // array leaves null entries. A smaller one throws IndexOutOfRangeException at the last
            // assignments.
            var properties = new JsonPropertyInfo[20];

            // The entries run from the most derived type outward: FlameEffect (0 to 5), then
            // Effect (6 and 7), then ScenarioItem (8 to 17), then BaseObject (18 and 19). Keeping
            // this grouping makes it easy to check each entry's DeclaringType against the cast
            // inside its getter and setter.
            var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<int>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Scenarios.Effects.FlameEffect),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.Scenarios.Effects.FlameEffect)obj).Height,
                Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Scenarios.Effects.FlameEffect)obj).Height = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Height",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.Effects.FlameEffect).GetProperty("Height", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(int), global::System.Array.Empty<global::System.Type>(), null)
            };
            // CreatePropertyInfo binds the values above to these options. The same options
            // instance must be used for every entry in the array.
            properties[0] =
                global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<int>(options, info0);

            var info1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<int>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Scenarios.Effects.FlameEffect),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.Scenarios.Effects.FlameEffect)obj).Speed,
                Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Scenarios.Effects.FlameEffect)obj).Speed = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Speed",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.Effects.FlameEffect).GetProperty("Speed", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(int), global::System.Array.Empty<global::System.Type>(), null)
            };
            properties[1] =
                global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<int>(options, info1);

            var info2 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<int>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Scenarios.Effects.FlameEffect),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.Scenarios.Effects.FlameEffect)obj).Stability,
                Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Scenarios.Effects.FlameEffect)obj).Stability = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Stability",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.Effects.FlameEffect).GetProperty("Stability", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(int), global::System.Array.Empty<global::System.Type>(), null)
            };
            properties[2] =
                global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<int>(options, info2);

            var info3 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Scenarios.Effects.FlameEffect),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.Scenarios.Effects.FlameEffect)obj).Floating,
                Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Scenarios.Effects.FlameEffect)obj).Floating = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Floating",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.Effects.FlameEffect).GetProperty("Floating", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(bool), global::System.Array.Empty<global::System.Type>(), null)
            };
            properties[3] =
                global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<bool>(options, info3);

            // ColorStack is a reference type without a converter of its own. It is read and
            // written through whatever metadata the options resolve for CompositeColorList.
            var info4 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::Talneto.ControlX.Entities.CompositeColors.CompositeColorList>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Scenarios.Effects.FlameEffect),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.Scenarios.Effects.FlameEffect)obj).ColorStack,
                Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Scenarios.Effects.FlameEffect)obj).ColorStack = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "ColorStack",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.Effects.FlameEffect).GetProperty("ColorStack", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::Talneto.ControlX.Entities.CompositeColors.CompositeColorList), global::System.Array.Empty<global::System.Type>(), null)
            };
            properties[4] =
                global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::Talneto.ControlX.Entities.CompositeColors.CompositeColorList>(options, info4);
            // Marking both directions non-nullable only matters when the options enable
            // RespectNullableAnnotations. In that case, writing a null ColorStack or reading a
            // JSON null into it throws JsonException. Without that option, null passes through
            // unchanged.
            properties[4].IsGetNullable = false;
            properties[4].IsSetNullable = false;

            // ColorList is serialized as a JSON array of CompositeColor. An empty list writes []
            // and reads back as an empty list.
            var info5 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.CompositeColors.CompositeColor>>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Scenarios.Effects.FlameEffect),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.Scenarios.Effects.FlameEffect)obj).ColorList,
                Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Scenarios.Effects.FlameEffect)obj).ColorList = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "ColorList",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.Effects.FlameEffect).GetProperty("ColorList", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.CompositeColors.CompositeColor>), global::System.Array.Empty<global::System.Type>(), null)
            };
            properties[5] =
                global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.CompositeColors.CompositeColor>>(options, info5);
            // This follows the same nullability rule as ColorStack: null is rejected only when the
            // options respect nullable annotations.
            properties[5].IsGetNullable = false;
            properties[5].IsSetNullable = false;

            // From here the declaring type changes to Effect, so the getter and setter cast to
            // Effect. The member is virtual, so calls dispatch to any override on the runtime
            // type.
            var info6 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = true,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Scenarios.Effects.Effect),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.Scenarios.Effects.Effect)obj).UseParentRaster,
                Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Scenarios.Effects.Effect)obj).UseParentRaster = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "UseParentRaster",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.Effects.Effect).GetProperty("UseParentRaster", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(bool), global::System.Array.Empty<global::System.Type>(), null)
            };
            properties[6] =
                global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<bool>(options, info6);

            // Effect's Duration is virtual and typed long. ScenarioItem also describes a virtual
            // Duration at index 11 under the same JSON name. Any change to one of these entries
            // should be checked against the other.
            var info7 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<long>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = true,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Scenarios.Effects.Effect),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.Scenarios.Effects.Effect)obj).Duration,
                Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Scenarios.Effects.Effect)obj).Duration = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Duration",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.Effects.Effect).GetProperty("Duration", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(long), global::System.Array.Empty<global::System.Type>(), null)
            };
            properties[7] =
                global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<long>(options, info7);

            // Items holds child ScenarioItem objects, so a FlameEffect can carry a nested tree of
            // items. Each child is written through the metadata resolved for its declared type,
            // ScenarioItem.
            var info8 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.Scenarios.ScenarioItem>>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = true,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).Items,
                Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).Items = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Items",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem).GetProperty("Items", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.Scenarios.ScenarioItem>), global::System.Array.Empty<global::System.Type>(), null)
            };
            properties[8] =
                global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.Scenarios.ScenarioItem>>(options, info8);
            // Items is marked non-nullable in both directions. With RespectNullableAnnotations on,
            // a null list throws instead of being written as null.
            properties[8].IsGetNullable = false;
            properties[8].IsSetNullable = false;

            // StartAt is a long stored as a plain JSON number. NumberHandling is null, so the
            // default applies and a quoted number in the input is rejected.
            var info9 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<long>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = true,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).StartAt,
                Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).StartAt = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "StartAt",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem).GetProperty("StartAt", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(long), global::System.Array.Empty<global::System.Type>(), null)
            };
            properties[9] =
                global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<long>(options, info9);

            // Parent is a ScenarioItem reference and is not ignored, so it is written like any
            // other object property. Whether a child pointing back at its parent is handled
            // depends on the ReferenceHandler set in the options, not on this entry.
            var info10 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::Talneto.ControlX.Entities.Scenarios.ScenarioItem>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).Parent,
                Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).Parent = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Parent",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem).GetProperty("Parent", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem), global::System.Array.Empty<global::System.Type>(), null)
            };
            properties[10] =
                global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::Talneto.ControlX.Entities.Scenarios.ScenarioItem>(options, info10);

            // This is ScenarioItem's own Duration, declared virtual. It shares the name "Duration"
            // with index 7 on Effect.
            var info11 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<long>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = true,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).Duration,
                Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).Duration = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Duration",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem).GetProperty("Duration", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(long), global::System.Array.Empty<global::System.Type>(), null)
            };
            properties[11] =
                global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<long>(options, info11);

            // Dimming is a float. The default number handling rejects NaN and infinity on both
            // read and write, unless the options allow named floating-point literals.
            var info12 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<float>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).Dimming,
                Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).Dimming = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Dimming",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem).GetProperty("Dimming", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(float), global::System.Array.Empty<global::System.Type>(), null)
            };
            properties[12] =
                global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<float>(options, info12);

            // Fade and Rise (next entry) are longs on ScenarioItem. They are written as JSON
            // integers, so a fractional value in the input fails to read.
            var info13 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<long>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).Fade,
                Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).Fade = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Fade",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem).GetProperty("Fade", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(long), global::System.Array.Empty<global::System.Type>(), null)
            };
            properties[13] =
                global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<long>(options, info13);

            var info14 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<long>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).Rise,
                Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).Rise = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Rise",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem).GetProperty("Rise", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(long), global::System.Array.Empty<global::System.Type>(), null)
            };
            properties[14] =
                global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<long>(options, info14);

            // Raster has IgnoreCondition Always and no getter or setter. It is never written and
            // never read, and any "Raster" value in the JSON is skipped. Giving it a getter or
            // setter here without also changing the ignore condition would have no effect.
            var info15 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::Talneto.ControlX.Entities.Rasters.Raster>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = true,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem),
                Converter = null,
                Getter = null,
                Setter = null,
                IgnoreCondition = global::System.Text.Json.Serialization.JsonIgnoreCondition.Always,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Raster",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem).GetProperty("Raster", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::Talneto.ControlX.Entities.Rasters.Raster), global::System.Array.Empty<global::System.Type>(), null)
            };
            properties[15] =
                global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::Talneto.ControlX.Entities.Rasters.Raster>(options, info15);

            // RasterId is an int. It is the only raster-related value this entry list puts into
            // the JSON.
            var info16 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<int>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).RasterId,
                Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).RasterId = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "RasterId",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem).GetProperty("RasterId", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(int), global::System.Array.Empty<global::System.Type>(), null)
            };
            properties[16] =
                global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<int>(options, info16);

            // UseParentRaster is described again on ScenarioItem, as well as on Effect at index 6.
            // Both are virtual bools under the same JSON name.
            var info17 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = true,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).UseParentRaster,
                Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Scenarios.ScenarioItem)obj).UseParentRaster = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "UseParentRaster",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem).GetProperty("UseParentRaster", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(bool), global::System.Array.Empty<global::System.Type>(), null)
            };
            properties[17] =
                global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<bool>(options, info17);

            // The last two entries come from BaseObject, the root of this hierarchy. Their casts
            // target BaseObject, so they work for any derived type.
            var info18 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<int>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Base.BaseObject),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.Base.BaseObject)obj).Id,
                Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Base.BaseObject)obj).Id = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Id",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Base.BaseObject).GetProperty("Id", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(int), global::System.Array.Empty<global::System.Type>(), null)
            };
            properties[18] =
                global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<int>(options, info18);

            // Name is a string. With the default options it is written exactly as held, apart from
            // JSON escaping done by the encoder in the options.
            var info19 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Base.BaseObject),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.Base.BaseObject)obj).Name,
                Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Base.BaseObject)obj).Name = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Name",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Base.BaseObject).GetProperty("Name", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null)
            };
            properties[19] =
                global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info19);
            // Name is declared non-nullable. When the options respect nullable annotations, a null
            // Name fails on write and a JSON null fails on read. Otherwise null round-trips as
            // null.
            properties[19].IsGetNullable = false;
            properties[19].IsSetNullable = false;

            // The array is returned as is. The serializer takes the order of this array as the
            // default property order in the written JSON, unless individual properties set their
            // own order.
            return properties;
        }
    }
}
