namespace Talneto.ControlX.Entities.ImportProjects
{
    using global::Talneto.ControlX.Entities.Devices;
    using global::Talneto.ControlX.Entities.Universes;
    using global::Talneto.ControlX.Entities.Scenarios;
    using global::Talneto.ControlX.Entities.Rasters;
    using global::Talneto.ControlX.Entities.CompositeColors;
    using global::Talneto.ControlX.Entities.Lamps;
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Diagnostics.CodeAnalysis;
    using global::System.Reflection;
    using global::System.Text.Json;
    using global::System.Text.Json.Serialization;
    using global::System.Text.Json.Serialization.Metadata;

    public partial class ControlXEntitiesSerializerContext : JsonSerializerContext, IJsonTypeInfoResolver
    {
        private static JsonPropertyInfo[] UniversePropInit(JsonSerializerOptions options)
        {
            JsonPropertyInfo[] properties = new JsonPropertyInfo[4];

            var info0 = new JsonPropertyInfoValues<int>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Universes.Universe),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.Universes.Universe)obj).DmxSize,
                Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Universes.Universe)obj).DmxSize = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "DmxSize",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Universes.Universe).GetProperty("DmxSize", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, typeof(int), global::System.Array.Empty<Type>(), null),
            };
            properties[0] = JsonMetadataServices.CreatePropertyInfo(options, info0);

            var info1 = new JsonPropertyInfoValues<short>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Universes.Universe),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.Universes.Universe)obj).UId,
                Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Universes.Universe)obj).UId = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "UId",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Universes.Universe).GetProperty("UId", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, typeof(short), global::System.Array.Empty<Type>(), null),
            };
            properties[1] = JsonMetadataServices.CreatePropertyInfo(options, info1);

            var info2 = new JsonPropertyInfoValues<List<global::Talneto.ControlX.Entities.Lamps.Lamp>>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Universes.Universe),
                Converter = null,
                Getter = null,
                Setter = null,
                IgnoreCondition = global::System.Text.Json.Serialization.JsonIgnoreCondition.Always,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Footprint",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Universes.Universe).GetProperty("Footprint", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, typeof(global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.Lamps.Lamp>), global::System.Array.Empty<Type>(), null),
            };
            properties[2] = JsonMetadataServices.CreatePropertyInfo(options, info2);

            var info3 = new JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Universes.Universe),
                Converter = null,
                Getter = null,
                Setter = null,
                IgnoreCondition = global::System.Text.Json.Serialization.JsonIgnoreCondition.Always,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "IsLicensed",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Universes.Universe).GetProperty("IsLicensed", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, typeof(bool), global::System.Array.Empty<Type>(), null),
            };
            properties[3] = JsonMetadataServices.CreatePropertyInfo(options, info3);

            return properties;
        }

        private void UniverseSerializeHandler(Utf8JsonWriter writer, global::Talneto.ControlX.Entities.Universes.Universe value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            writer.WriteNumber(PropName_DmxSize, value.DmxSize);
            writer.WriteNumber(PropName_UId, value.UId);
            writer.WriteEndObject();
        }

        public JsonTypeInfo<global::Talneto.ControlX.Entities.Universes.Universe[]> UniverseArray
        {
            get => _UniverseArray ??= (JsonTypeInfo<global::Talneto.ControlX.Entities.Universes.Universe[]>)Options.GetTypeInfo(typeof(global::Talneto.ControlX.Entities.Universes.Universe[]));
        }

        private JsonTypeInfo<global::Talneto.ControlX.Entities.Universes.Universe[]> Create_UniverseArray(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Talneto.ControlX.Entities.Universes.Universe[]>(options, out JsonTypeInfo<global::Talneto.ControlX.Entities.Universes.Universe[]> jsonTypeInfo))
            {
                var info = new JsonCollectionInfoValues<global::Talneto.ControlX.Entities.Universes.Universe[]>
                {
                    ObjectCreator = null,
                    SerializeHandler = UniverseArraySerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateArrayInfo<global::Talneto.ControlX.Entities.Universes.Universe>(options, info);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private void UniverseArraySerializeHandler(Utf8JsonWriter writer, global::Talneto.ControlX.Entities.Universes.Universe[] value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartArray();
            for (int i = 0; i < value.Length; i++)
            {
                UniverseSerializeHandler(writer, value[i]);
            }
            writer.WriteEndArray();
        }

        public JsonTypeInfo<global::System.Collections.Generic.Dictionary<int, global::Talneto.ControlX.Entities.Scenarios.MixingType>> DictionaryInt32MixingType
        {
            get => _DictionaryInt32MixingType ??= (JsonTypeInfo<global::System.Collections.Generic.Dictionary<int, global::Talneto.ControlX.Entities.Scenarios.MixingType>>)Options.GetTypeInfo(typeof(global::System.Collections.Generic.Dictionary<int, global::Talneto.ControlX.Entities.Scenarios.MixingType>));
        }

        private JsonTypeInfo<global::System.Collections.Generic.Dictionary<int, global::Talneto.ControlX.Entities.Scenarios.MixingType>> Create_DictionaryInt32MixingType(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.Collections.Generic.Dictionary<int, global::Talneto.ControlX.Entities.Scenarios.MixingType>>(options, out JsonTypeInfo<global::System.Collections.Generic.Dictionary<int, global::Talneto.ControlX.Entities.Scenarios.MixingType>> jsonTypeInfo))
            {
                var info = new JsonCollectionInfoValues<global::System.Collections.Generic.Dictionary<int, global::Talneto.ControlX.Entities.Scenarios.MixingType>>
                {
                    ObjectCreator = static () => new global::System.Collections.Generic.Dictionary<int, global::Talneto.ControlX.Entities.Scenarios.MixingType>(),
                    SerializeHandler = null
                };

                jsonTypeInfo = JsonMetadataServices.CreateDictionaryInfo<global::System.Collections.Generic.Dictionary<int, global::Talneto.ControlX.Entities.Scenarios.MixingType>, int, global::Talneto.ControlX.Entities.Scenarios.MixingType>(options, info);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        public JsonTypeInfo<global::System.Collections.Generic.Dictionary<int, global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.Rasters.CxPoint>>> DictionaryInt32ListCxPoint
        {
            get => _DictionaryInt32ListCxPoint ??= (JsonTypeInfo<global::System.Collections.Generic.Dictionary<int, global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.Rasters.CxPoint>>>)Options.GetTypeInfo(typeof(global::System.Collections.Generic.Dictionary<int, global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.Rasters.CxPoint>>));
        }

        private JsonTypeInfo<global::System.Collections.Generic.Dictionary<int, global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.Rasters.CxPoint>>> Create_DictionaryInt32ListCxPoint(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.Collections.Generic.Dictionary<int, global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.Rasters.CxPoint>>>(options, out JsonTypeInfo<global::System.Collections.Generic.Dictionary<int, global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.Rasters.CxPoint>>> jsonTypeInfo))
            {
                var info = new JsonCollectionInfoValues<global::System.Collections.Generic.Dictionary<int, global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.Rasters.CxPoint>>>
                {
                    ObjectCreator = static () => new global::System.Collections.Generic.Dictionary<int, global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.Rasters.CxPoint>>(),
                    SerializeHandler = null
                };

                jsonTypeInfo = JsonMetadataServices.CreateDictionaryInfo<global::System.Collections.Generic.Dictionary<int, global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.Rasters.CxPoint>>, int, global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.Rasters.CxPoint>>(options, info);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        public JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<global::Talneto.ControlX.Entities.CompositeColors.CompositeColor>> IReadOnlyListCompositeColor
        {
            get => _IReadOnlyListCompositeColor ??= (JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<global::Talneto.ControlX.Entities.CompositeColors.CompositeColor>>)Options.GetTypeInfo(typeof(global::System.Collections.Generic.IReadOnlyList<global::Talneto.ControlX.Entities.CompositeColors.CompositeColor>));
        }

        private JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<global::Talneto.ControlX.Entities.CompositeColors.CompositeColor>> Create_IReadOnlyListCompositeColor(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.Collections.Generic.IReadOnlyList<global::Talneto.ControlX.Entities.CompositeColors.CompositeColor>>(options, out JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<global::Talneto.ControlX.Entities.CompositeColors.CompositeColor>> jsonTypeInfo))
            {
                var info = new JsonCollectionInfoValues<global::System.Collections.Generic.IReadOnlyList<global::Talneto.ControlX.Entities.CompositeColors.CompositeColor>>
                {
                    ObjectCreator = null,
                    SerializeHandler = IReadOnlyListCompositeColorSerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateIEnumerableInfo<global::System.Collections.Generic.IReadOnlyList<global::Talneto.ControlX.Entities.CompositeColors.CompositeColor>, global::Talneto.ControlX.Entities.CompositeColors.CompositeColor>(options, info);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private void IReadOnlyListCompositeColorSerializeHandler(Utf8JsonWriter writer, global::System.Collections.Generic.IReadOnlyList<global::Talneto.ControlX.Entities.CompositeColors.CompositeColor> value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartArray();
            foreach (global::Talneto.ControlX.Entities.CompositeColors.CompositeColor element in value)
            {
                CompositeColorSerializeHandler(writer, element);
            }

            writer.WriteEndArray();
        }

        public JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<global::Talneto.ControlX.Entities.Devices.ArtNetDevice>> IReadOnlyListArtNetDevice
        {
            get => _IReadOnlyListArtNetDevice ??= (JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<global::Talneto.ControlX.Entities.Devices.ArtNetDevice>>)Options.GetTypeInfo(typeof(global::System.Collections.Generic.IReadOnlyList<global::Talneto.ControlX.Entities.Devices.ArtNetDevice>));
        }

        private JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<global::Talneto.ControlX.Entities.Devices.ArtNetDevice>> Create_IReadOnlyListArtNetDevice(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.Collections.Generic.IReadOnlyList<global::Talneto.ControlX.Entities.Devices.ArtNetDevice>>(options, out JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<global::Talneto.ControlX.Entities.Devices.ArtNetDevice>> jsonTypeInfo))
            {
                var info = new JsonCollectionInfoValues<global::System.Collections.Generic.IReadOnlyList<global::Talneto.ControlX.Entities.Devices.ArtNetDevice>>
                {
                    ObjectCreator = null,
                    SerializeHandler = IReadOnlyListArtNetDeviceSerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateIEnumerableInfo<global::System.Collections.Generic.IReadOnlyList<global::Talneto.ControlX.Entities.Devices.ArtNetDevice>, global::Talneto.ControlX.Entities.Devices.ArtNetDevice>(options, info);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private void IReadOnlyListArtNetDeviceSerializeHandler(Utf8JsonWriter writer, global::System.Collections.Generic.IReadOnlyList<global::Talneto.ControlX.Entities.Devices.ArtNetDevice> value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartArray();
            foreach (global::Talneto.ControlX.Entities.Devices.ArtNetDevice element in value)
            {
                ArtNetDeviceSerializeHandler(writer, element);
            }

            writer.WriteEndArray();
        }

        public JsonTypeInfo<global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.CompositeColors.CompositeColor>> ListCompositeColor
        {
            get => _ListCompositeColor ??= (JsonTypeInfo<global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.CompositeColors.CompositeColor>>)Options.GetTypeInfo(typeof(global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.CompositeColors.CompositeColor>));
        }

        private JsonTypeInfo<global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.CompositeColors.CompositeColor>> Create_ListCompositeColor(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.CompositeColors.CompositeColor>>(options, out JsonTypeInfo<global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.CompositeColors.CompositeColor>> jsonTypeInfo))
            {
                var info = new JsonCollectionInfoValues<global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.CompositeColors.CompositeColor>>
                {
                    ObjectCreator = static () => new global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.CompositeColors.CompositeColor>(),
                    SerializeHandler = ListCompositeColorSerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateListInfo<global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.CompositeColors.CompositeColor>, global::Talneto.ControlX.Entities.CompositeColors.CompositeColor>(options, info);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private void ListCompositeColorSerializeHandler(Utf8JsonWriter writer, global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.CompositeColors.CompositeColor> value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartArray();
            for (int i = 0; i < value.Count; i++)
            {
                CompositeColorSerializeHandler(writer, value[i]);
            }

            writer.WriteEndArray();
        }

        public JsonTypeInfo<global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.Devices.ArtNetDevice>> ListArtNetDevice
        {
            get => _ListArtNetDevice ??= (JsonTypeInfo<global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.Devices.ArtNetDevice>>)Options.GetTypeInfo(typeof(global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.Devices.ArtNetDevice>));
        }

        private JsonTypeInfo<global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.Devices.ArtNetDevice>> Create_ListArtNetDevice(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.Devices.ArtNetDevice>>(options, out JsonTypeInfo<global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.Devices.ArtNetDevice>> jsonTypeInfo))
            {
                var info = new JsonCollectionInfoValues<global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.Devices.ArtNetDevice>>
                {
                    ObjectCreator = static () => new global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.Devices.ArtNetDevice>(),
                    SerializeHandler = ListArtNetDeviceSerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateListInfo<global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.Devices.ArtNetDevice>, global::Talneto.ControlX.Entities.Devices.ArtNetDevice>(options, info);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private void ListArtNetDeviceSerializeHandler(Utf8JsonWriter writer, global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.Devices.ArtNetDevice> value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartArray();
            for (int i = 0; i < value.Count; i++)
            {
                ArtNetDeviceSerializeHandler(writer, value[i]);
            }

            writer.WriteEndArray();
        }

        public JsonTypeInfo<global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.Lamps.Lamp>> ListLamp
        {
            get => _ListLamp ??= (JsonTypeInfo<global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.Lamps.Lamp>>)Options.GetTypeInfo(typeof(global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.Lamps.Lamp>));
        }

        private JsonTypeInfo<global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.Lamps.Lamp>> Create_ListLamp(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.Lamps.Lamp>>(options, out JsonTypeInfo<global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.Lamps.Lamp>> jsonTypeInfo))
            {
                var info = new JsonCollectionInfoValues<global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.Lamps.Lamp>>
                {
                    ObjectCreator = static () => new global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.Lamps.Lamp>(),
                    SerializeHandler = ListLampSerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateListInfo<global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.Lamps.Lamp>, global::Talneto.ControlX.Entities.Lamps.Lamp>(options, info);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
    }
}
