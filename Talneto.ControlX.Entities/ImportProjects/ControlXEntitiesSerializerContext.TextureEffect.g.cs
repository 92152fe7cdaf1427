using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
namespace Talneto.ControlX.Entities.ImportProjects
{
    using Effect = Talneto.ControlX.Entities.Scenarios.Effects.Effect;
    using global::System;
    using global::System.Collections;
    using global::System.Collections.Generic;
    using global::System.Text.Json;
    using global::System.Text.Json.Serialization;
    using global::System.Text.Json.Serialization.Metadata;
    using TextureEffect = Talneto.ControlX.Entities.Scenarios.Effects.TextureEffect;
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Text.Json.SourceGeneration", "10.0.13.2411")]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Talneto.ControlX.Entities.ImportProjects.AlbeDorProject))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Talneto.ControlX.Entities.ImportProjects.AlbeDorProjectInfo))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Talneto.ControlX.Entities.Scenarios.Scenario))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Talneto.ControlX.Entities.Devices.ArtNetDevice))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.Devices.ArtNetDevice>))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::System.Collections.Generic.IReadOnlyList<global::Talneto.ControlX.Entities.Devices.ArtNetDevice>))]
    public partial class ControlXEntitiesSerializerContext : global::System.Text.Json.Serialization.JsonSerializerContext, global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
    {
        /// <summary>
        /// Builds the JSON property list for TextureEffect. It covers its own members, the
        /// inherited Effect members, the ScenarioItem members and the BaseObject members. The array
        /// index fixes the order the properties are registered in, which sets the order they are
        /// written in: the texture settings first, then the effect, the timing and raster fields,
        /// and Id and Name last.
        /// </summary>
        private static JsonPropertyInfo[] TextureEffectPropInit(JsonSerializerOptions options)
        {
            // The size must match the number of entries filled below. Adding a property without
            // raising this throws an IndexOutOfRangeException, and raising it without filling the
            // new slot leaves a null entry in the returned array.
            JsonPropertyInfo[] properties = new JsonPropertyInfo[22];

            // Speed and Angle are plain ints with no number handling. The JSON must carry them as
            // numbers, because a quoted value such as "5" fails to read unless the options allow
            // it.
            JsonPropertyInfoValues<int> info0 = new JsonPropertyInfoValues<int>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(TextureEffect),
                Converter = null,
                Getter = static obj => ((TextureEffect)obj).Speed,
                Setter = static (obj, value) => ((TextureEffect)obj).Speed = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Speed",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(TextureEffect).GetProperty("Speed", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(int), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[0] = JsonMetadataServices.CreatePropertyInfo(options, info0);

            JsonPropertyInfoValues<int> info1 = new JsonPropertyInfoValues<int>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(TextureEffect),
                Converter = null,
                Getter = static obj => ((TextureEffect)obj).Angle,
                Setter = static (obj, value) => ((TextureEffect)obj).Angle = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Angle",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(TextureEffect).GetProperty("Angle", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(int), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[1] = JsonMetadataServices.CreatePropertyInfo(options, info1);

            JsonPropertyInfoValues<bool> info2 = new JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(TextureEffect),
                Converter = null,
                Getter = static obj => ((TextureEffect)obj).IsStretched,
                Setter = static (obj, value) => ((TextureEffect)obj).IsStretched = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "IsStretched",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(TextureEffect).GetProperty("IsStretched", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(bool), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[2] = JsonMetadataServices.CreatePropertyInfo(options, info2);

            JsonPropertyInfoValues<bool> info3 = new JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(TextureEffect),
                Converter = null,
                Getter = static obj => ((TextureEffect)obj).IsFloatingAngle,
                Setter = static (obj, value) => ((TextureEffect)obj).IsFloatingAngle = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "IsFloatingAngle",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(TextureEffect).GetProperty("IsFloatingAngle", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(bool), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[3] = JsonMetadataServices.CreatePropertyInfo(options, info3);

            JsonPropertyInfoValues<string> info4 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(TextureEffect),
                Converter = null,
                Getter = static obj => ((TextureEffect)obj).FullFilePath,
                Setter = static (obj, value) => ((TextureEffect)obj).FullFilePath = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "FullFilePath",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(TextureEffect).GetProperty("FullFilePath", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[4] = JsonMetadataServices.CreatePropertyInfo(options, info4);
            // FullFilePath is treated as non-nullable in both directions. When the serializer
            // options respect nullable annotations, writing a null path or reading a JSON null
            // into it throws a JsonException instead of passing null through.
            properties[4].IsGetNullable = false;
            properties[4].IsSetNullable = false;

            // TextureBuffer is written as a JSON array of unsigned numbers. A null buffer is
            // written as null, because no nullability restriction is set here. Nothing in this
            // file checks that its length matches TextureWidth times TextureHeight. For example, a
            // 4 by 3 texture would expect 12 entries.
            JsonPropertyInfoValues<uint[]> info5 = new JsonPropertyInfoValues<uint[]>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(TextureEffect),
                Converter = null,
                Getter = static obj => ((TextureEffect)obj).TextureBuffer,
                Setter = static (obj, value) => ((TextureEffect)obj).TextureBuffer = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "TextureBuffer",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(TextureEffect).GetProperty("TextureBuffer", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(uint[]), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[5] = JsonMetadataServices.CreatePropertyInfo(options, info5);

            // TextureWidth and TextureHeight are stored separately from the buffer, and on read
            // they are set independently of it.
            JsonPropertyInfoValues<int> info6 = new JsonPropertyInfoValues<int>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(TextureEffect),
                Converter = null,
                Getter = static obj => ((TextureEffect)obj).TextureWidth,
                Setter = static (obj, value) => ((TextureEffect)obj).TextureWidth = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "TextureWidth",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(TextureEffect).GetProperty("TextureWidth", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(int), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[6] = JsonMetadataServices.CreatePropertyInfo(options, info6);

            JsonPropertyInfoValues<int> info7 = new JsonPropertyInfoValues<int>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(TextureEffect),
                Converter = null,
                Getter = static obj => ((TextureEffect)obj).TextureHeight,
                Setter = static (obj, value) => ((TextureEffect)obj).TextureHeight = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "TextureHeight",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(TextureEffect).GetProperty("TextureHeight", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(int), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[7] = JsonMetadataServices.CreatePropertyInfo(options, info7);

            // UseParentRaster is declared on Effect and again on ScenarioItem in slot 19, both
            // under the same JSON name. The serializer resolves this by declaring type, so only
            // one of them ends up bound to the name. Renaming either one changes which member is
            // read and written.
            JsonPropertyInfoValues<bool> info8 = new JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = true,
                DeclaringType = typeof(Effect),
                Converter = null,
                Getter = static obj => ((Effect)obj).UseParentRaster,
                Setter = static (obj, value) => ((Effect)obj).UseParentRaster = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "UseParentRaster",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(Effect).GetProperty("UseParentRaster", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(bool), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[8] = JsonMetadataServices.CreatePropertyInfo(options, info8);

            // Duration is declared on Effect and on ScenarioItem in slot 13, both as virtual long
            // properties with the same JSON name. As with UseParentRaster, one JSON "Duration"
            // value maps to a single member.
            JsonPropertyInfoValues<long> info9 = new JsonPropertyInfoValues<long>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = true,
                DeclaringType = typeof(Effect),
                Converter = null,
                Getter = static obj => ((Effect)obj).Duration,
                Setter = static (obj, value) => ((Effect)obj).Duration = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Duration",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(Effect).GetProperty("Duration", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(long), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[9] = JsonMetadataServices.CreatePropertyInfo(options, info9);

            JsonPropertyInfoValues<global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.Scenarios.ScenarioItem>> info10 = new JsonPropertyInfoValues<global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.Scenarios.ScenarioItem>>
            {
                // Items holds nested ScenarioItem entries, so a scenario tree is read and written
                // recursively through this list.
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
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem).GetProperty("Items", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.Scenarios.ScenarioItem>), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[10] = JsonMetadataServices.CreatePropertyInfo(options, info10);
            // Items is marked non-nullable the same way. A JSON null for the child list fails
            // under nullable-annotation checks instead of leaving the list null.
            properties[10].IsGetNullable = false;
            properties[10].IsSetNullable = false;

            JsonPropertyInfoValues<long> info11 = new JsonPropertyInfoValues<long>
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
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem).GetProperty("StartAt", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(long), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[11] = JsonMetadataServices.CreatePropertyInfo(options, info11);

            JsonPropertyInfoValues<global::Talneto.ControlX.Entities.Scenarios.ScenarioItem> info12 = new JsonPropertyInfoValues<global::Talneto.ControlX.Entities.Scenarios.ScenarioItem>
            {
                // Parent is a ScenarioItem with no ignore condition, so it is written as a nested
                // object. Because children sit in Items and also point back through Parent,
                // writing a linked tree depends on how the options handle reference cycles.
                // Without reference handling, the serializer stops on its maximum depth.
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
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem).GetProperty("Parent", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[12] = JsonMetadataServices.CreatePropertyInfo(options, info12);

            JsonPropertyInfoValues<long> info13 = new JsonPropertyInfoValues<long>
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
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem).GetProperty("Duration", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(long), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[13] = JsonMetadataServices.CreatePropertyInfo(options, info13);

            // Dimming is a float. JSON cannot represent NaN or infinity as numbers, so writing
            // those values throws unless the options set named floating-point literal handling.
            JsonPropertyInfoValues<float> info14 = new JsonPropertyInfoValues<float>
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
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem).GetProperty("Dimming", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(float), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[14] = JsonMetadataServices.CreatePropertyInfo(options, info14);

            // Fade and Rise are longs like StartAt and Duration.
            JsonPropertyInfoValues<long> info15 = new JsonPropertyInfoValues<long>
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
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem).GetProperty("Fade", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(long), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[15] = JsonMetadataServices.CreatePropertyInfo(options, info15);

            JsonPropertyInfoValues<long> info16 = new JsonPropertyInfoValues<long>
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
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem).GetProperty("Rise", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(long), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[16] = JsonMetadataServices.CreatePropertyInfo(options, info16);

            JsonPropertyInfoValues<global::Talneto.ControlX.Entities.Rasters.Raster> info17 = new JsonPropertyInfoValues<global::Talneto.ControlX.Entities.Rasters.Raster>
            {
                // Raster is ignored always. It has no getter or setter, so the raster object is
                // never written and never read back. Only RasterId in slot 18 carries the raster
                // link through JSON. After reading, Raster keeps whatever value the object has
                // once it is constructed.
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
            };
            properties[17] = JsonMetadataServices.CreatePropertyInfo(options, info17);

            // RasterId is the only raster reference that persists. Resolving it back to a Raster
            // object has to happen outside this serializer.
            JsonPropertyInfoValues<int> info18 = new JsonPropertyInfoValues<int>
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
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem).GetProperty("RasterId", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(int), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[18] = JsonMetadataServices.CreatePropertyInfo(options, info18);

            JsonPropertyInfoValues<bool> info19 = new JsonPropertyInfoValues<bool>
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
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.ScenarioItem).GetProperty("UseParentRaster", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(bool), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[19] = JsonMetadataServices.CreatePropertyInfo(options, info19);

            // Id and Name come from BaseObject and are shared by every entity derived from it.
            JsonPropertyInfoValues<int> info20 = new JsonPropertyInfoValues<int>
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
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Base.BaseObject).GetProperty("Id", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(int), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[20] = JsonMetadataServices.CreatePropertyInfo(options, info20);

            JsonPropertyInfoValues<string> info21 = new JsonPropertyInfoValues<string>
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
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Base.BaseObject).GetProperty("Name", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[21] = JsonMetadataServices.CreatePropertyInfo(options, info21);
            // Name follows the same non-nullable rule as FullFilePath and Items, so a null name is
            // rejected under nullable-annotation checks.
            properties[21].IsGetNullable = false;
            properties[21].IsSetNullable = false;

            return properties;
        }
    }
}
