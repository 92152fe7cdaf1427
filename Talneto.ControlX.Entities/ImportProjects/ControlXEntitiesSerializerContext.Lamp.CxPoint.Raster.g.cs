namespace Talneto.ControlX.Entities.ImportProjects
{
    public partial class ControlXEntitiesSerializerContext : global::System.Text.Json.Serialization.JsonSerializerContext, global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
    {
        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] LampPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[8];
            var info0Values = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<int>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Lamps.Lamp),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.Lamps.Lamp)obj).Id,
                Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Lamps.Lamp)obj).Id = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Id",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Lamps.Lamp).GetProperty("Id", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic, null, typeof(int), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<int>(options, info0Values);
            var info1Values = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::Talneto.ControlX.Entities.CompositeColors.ColorCodes[]>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Lamps.Lamp),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.Lamps.Lamp)obj).ColorCodes,
                Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Lamps.Lamp)obj).ColorCodes = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "ColorCodes",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Lamps.Lamp).GetProperty("ColorCodes", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic, null, typeof(global::Talneto.ControlX.Entities.CompositeColors.ColorCodes[]), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::Talneto.ControlX.Entities.CompositeColors.ColorCodes[]>(options, info1Values);
            properties[1].IsGetNullable = false;
            properties[1].IsSetNullable = false;
            var info2Values = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<int>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Lamps.Lamp),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.Lamps.Lamp)obj).Address,
                Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Lamps.Lamp)obj).Address = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Address",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Lamps.Lamp).GetProperty("Address", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic, null, typeof(int), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[2] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<int>(options, info2Values);
            var info3Values = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<int>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Lamps.Lamp),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.Lamps.Lamp)obj).UId,
                Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Lamps.Lamp)obj).UId = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "UId",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Lamps.Lamp).GetProperty("UId", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic, null, typeof(int), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[3] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<int>(options, info3Values);
            var info4Values = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Lamps.Lamp),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.Lamps.Lamp)obj).IsReverse,
                Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Lamps.Lamp)obj).IsReverse = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "IsReverse",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Lamps.Lamp).GetProperty("IsReverse", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic, null, typeof(bool), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[4] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<bool>(options, info4Values);
            var info5Values = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<int>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Lamps.Lamp),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.Lamps.Lamp)obj).PixelsCount,
                Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Lamps.Lamp)obj).PixelsCount = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "PixelsCount",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Lamps.Lamp).GetProperty("PixelsCount", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic, null, typeof(int), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[5] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<int>(options, info5Values);
            var info6Values = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<int>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Lamps.Lamp),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.Lamps.Lamp)obj).ColorsCount,
                Setter = null,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "ColorsCount",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Lamps.Lamp).GetProperty("ColorsCount", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic, null, typeof(int), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[6] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<int>(options, info6Values);
            var info7Values = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<object>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Lamps.Lamp),
                Converter = null,
                Getter = null,
                Setter = null,
                IgnoreCondition = global::System.Text.Json.Serialization.JsonIgnoreCondition.Always,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "DmxData",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => null,
            };
            properties[7] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<object>(options, info7Values);
            return properties;
        }

        private void LampSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Talneto.ControlX.Entities.Lamps.Lamp value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            writer.WriteNumber(PropName_Id, value.Id);
            writer.WritePropertyName(PropName_ColorCodes);
            this.ColorCodesArraySerializeHandler(writer, value.ColorCodes);
            writer.WriteNumber(PropName_Address, value.Address);
            writer.WriteNumber(PropName_UId, value.UId);
            writer.WriteBoolean(PropName_IsReverse, value.IsReverse);
            writer.WriteNumber(PropName_PixelsCount, value.PixelsCount);
            writer.WriteNumber(PropName_ColorsCount, value.ColorsCount);
            writer.WriteEndObject();
        }

        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.Rasters.CxPoint> CxPoint
        {
            get => _CxPoint ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.Rasters.CxPoint>)Options.GetTypeInfo(typeof(global::Talneto.ControlX.Entities.Rasters.CxPoint));
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.Rasters.CxPoint> Create_CxPoint(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Talneto.ControlX.Entities.Rasters.CxPoint>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.Rasters.CxPoint> jsonTypeInfo))
            {
                var objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Talneto.ControlX.Entities.Rasters.CxPoint>
                {
                    ObjectCreator = static () => default(global::Talneto.ControlX.Entities.Rasters.CxPoint),
                    ObjectWithParameterizedConstructorCreator = null,
                    PropertyMetadataInitializer = _ => CxPointPropInit(options),
                    ConstructorParameterMetadataInitializer = null,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Rasters.CxPoint).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic, null, global::System.Array.Empty<global::System.Type>(), null),
                    SerializeHandler = CxPointSerializeHandler,
                };
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::Talneto.ControlX.Entities.Rasters.CxPoint>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] CxPointPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[2];
            var info0Values = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<int>
            {
                IsProperty = false,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Rasters.CxPoint),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.Rasters.CxPoint)obj).X,
                Setter = static (obj, value) => global::System.Runtime.CompilerServices.Unsafe.Unbox<global::Talneto.ControlX.Entities.Rasters.CxPoint>(obj).X = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "X",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Rasters.CxPoint).GetField("X", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic),
            };
            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<int>(options, info0Values);
            var info1Values = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<int>
            {
                IsProperty = false,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Rasters.CxPoint),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.Rasters.CxPoint)obj).Y,
                Setter = static (obj, value) => global::System.Runtime.CompilerServices.Unsafe.Unbox<global::Talneto.ControlX.Entities.Rasters.CxPoint>(obj).Y = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Y",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Rasters.CxPoint).GetField("Y", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic),
            };
            properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<int>(options, info1Values);
            return properties;
        }

        private void CxPointSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Talneto.ControlX.Entities.Rasters.CxPoint value)
        {
            writer.WriteStartObject();

            writer.WriteEndObject();
        }

        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.Rasters.Raster> Raster
        {
            get => _Raster ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.Rasters.Raster>)Options.GetTypeInfo(typeof(global::Talneto.ControlX.Entities.Rasters.Raster));
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.Rasters.Raster> Create_Raster(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Talneto.ControlX.Entities.Rasters.Raster>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.Rasters.Raster> jsonTypeInfo))
            {
                var objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Talneto.ControlX.Entities.Rasters.Raster>
                {
                    ObjectCreator = static () => new global::Talneto.ControlX.Entities.Rasters.Raster(),
                    ObjectWithParameterizedConstructorCreator = null,
                    PropertyMetadataInitializer = _ => RasterPropInit(options),
                    ConstructorParameterMetadataInitializer = null,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Rasters.Raster).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic, null, global::System.Array.Empty<global::System.Type>(), null),
                    SerializeHandler = RasterSerializeHandler,
                };
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::Talneto.ControlX.Entities.Rasters.Raster>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
    }
}
