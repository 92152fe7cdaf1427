#pragma warning disable CS0162 // Unreachable code
#pragma warning disable CS0219 // Variable assigned but never used
#pragma warning disable CS8601 // Possible null reference assignment
#pragma warning disable CS8602 // Possible dereference of a null reference
#pragma warning disable CS8604 // Possible null reference argument
#pragma warning disable CS8631 // The type cannot be used as type parameter in the generic type or method
#pragma warning disable CA1507 // Use nameof to express symbol names
#pragma warning disable IDE0059 // Unnecessary assignment of a value

#nullable enable annotations

namespace Talneto.ControlX.Entities.ImportProjects
{
    public partial class ControlXEntitiesSerializerContext : global::System.Text.Json.Serialization.JsonSerializerContext, global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
    {
        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] RasterPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[6];

            var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<int>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Rasters.Raster),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.Rasters.Raster)obj).Height,
                Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Rasters.Raster)obj).Height = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Height",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Rasters.Raster).GetProperty("Height", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, binder: null, returnType: typeof(int), types: global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };
            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<int>(options, info0);

            var info1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<int>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Rasters.Raster),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.Rasters.Raster)obj).Width,
                Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Rasters.Raster)obj).Width = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Width",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Rasters.Raster).GetProperty("Width", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, binder: null, returnType: typeof(int), types: global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };
            properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<int>(options, info1);

            var info2 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Collections.Generic.Dictionary<int, global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.Rasters.CxPoint>>>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Rasters.Raster),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.Rasters.Raster)obj).Projection,
                Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Rasters.Raster)obj).Projection = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Projection",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Rasters.Raster).GetProperty("Projection", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, binder: null, returnType: typeof(global::System.Collections.Generic.Dictionary<int, global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.Rasters.CxPoint>>), types: global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };
            properties[2] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.Collections.Generic.Dictionary<int, global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.Rasters.CxPoint>>>(options, info2);
            properties[2].IsGetNullable = false;
            properties[2].IsSetNullable = false;

            var info3 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.Lamps.Lamp>>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Rasters.Raster),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.Rasters.Raster)obj).Lamps,
                Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Rasters.Raster)obj).Lamps = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Lamps",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Rasters.Raster).GetProperty("Lamps", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, binder: null, returnType: typeof(global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.Lamps.Lamp>), types: global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };
            properties[3] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.Lamps.Lamp>>(options, info3);
            properties[3].IsGetNullable = false;
            properties[3].IsSetNullable = false;

            var info4 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<int>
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
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Base.BaseObject).GetProperty("Id", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, binder: null, returnType: typeof(int), types: global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };
            properties[4] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<int>(options, info4);

            var info5 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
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
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Base.BaseObject).GetProperty("Name", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, binder: null, returnType: typeof(string), types: global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };
            properties[5] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info5);
            properties[5].IsGetNullable = false;
            properties[5].IsSetNullable = false;
            return properties;
        }

        private void RasterSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Talneto.ControlX.Entities.Rasters.Raster? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            writer.WriteNumber(PropName_Height, value.Height);
            writer.WriteNumber(PropName_Width, value.Width);
            writer.WritePropertyName(PropName_Projection);
            global::System.Text.Json.JsonSerializer.Serialize(writer, value.Projection, DictionaryInt32ListCxPoint);
            writer.WritePropertyName(PropName_Lamps);
            ListLampSerializeHandler(writer, value.Lamps);
            writer.WriteNumber(PropName_Id, value.Id);
            writer.WriteString(PropName_Name, value.Name);
            writer.WriteEndObject();
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.Scenarios.Effects.AviEffect> AviEffect
        {
            get => _AviEffect ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.Scenarios.Effects.AviEffect>)Options.GetTypeInfo(typeof(global::Talneto.ControlX.Entities.Scenarios.Effects.AviEffect));
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.Scenarios.Effects.AviEffect> Create_AviEffect(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Talneto.ControlX.Entities.Scenarios.Effects.AviEffect>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.Scenarios.Effects.AviEffect> jsonTypeInfo))
            {
                var objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Talneto.ControlX.Entities.Scenarios.Effects.AviEffect>
                {
                    ObjectCreator = static () => new global::Talneto.ControlX.Entities.Scenarios.Effects.AviEffect(),
                    ObjectWithParameterizedConstructorCreator = null,
                    PropertyMetadataInitializer = _ => AviEffectPropInit(options),
                    ConstructorParameterMetadataInitializer = null,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.Effects.AviEffect).GetConstructor(global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, binder: null, types: global::System.Array.Empty<global::System.Type>(), modifiers: null),
                    SerializeHandler = AviEffectSerializeHandler
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::Talneto.ControlX.Entities.Scenarios.Effects.AviEffect>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
    }
}
#pragma warning restore CS0162 // Unreachable code
#pragma warning restore CS0219 // Variable assigned but never used
#pragma warning restore CS8601 // Possible null reference assignment
#pragma warning restore CS8602 // Possible dereference of a null reference
#pragma warning restore CS8604 // Possible null reference argument
#pragma warning restore CS8631 // The type cannot be used as type parameter in the generic type or method
#pragma warning restore CA1507 // Use nameof to express symbol names
#pragma warning restore IDE0059 // Unnecessary assignment of a value
