#nullable enable annotations
#nullable disable warnings
#pragma warning disable CS0162
#pragma warning disable CS0219
#pragma warning disable CS0618
#pragma warning disable CS1591
#pragma warning disable CS8073
#pragma warning disable SYSLIB1220
#pragma warning disable SYSLIB1222
#pragma warning disable SYSLIB1223
#pragma warning disable SYSLIB1224

namespace Talneto.ControlX.Entities.ImportProjects
{
    public partial class ControlXEntitiesSerializerContext : global::System.Text.Json.Serialization.JsonSerializerContext, global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
    {
        /// <summary>
        /// Cached after the first access; the ??= lets concurrent first calls both resolve, and
        /// since both get their value from Options.GetTypeInfo they end up storing the same
        /// options-level cached metadata.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.CompositeColors.CompositeColorList> CompositeColorList
        {
            get => _CompositeColorList ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.CompositeColors.CompositeColorList>)Options.GetTypeInfo(typeof(global::Talneto.ControlX.Entities.CompositeColors.CompositeColorList));
        }

        /// <summary>
        /// Builds the type metadata once per options instance. A converter registered at runtime
        /// for this type takes precedence, and then the generated object metadata below is skipped
        /// entirely.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.CompositeColors.CompositeColorList> Create_CompositeColorList(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Talneto.ControlX.Entities.CompositeColors.CompositeColorList>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.CompositeColors.CompositeColorList> jsonTypeInfo))
            {
                global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Talneto.ControlX.Entities.CompositeColors.CompositeColorList> objectInfo = new()
                {
                    ObjectCreator = static () => new global::Talneto.ControlX.Entities.CompositeColors.CompositeColorList(),
                    ObjectWithParameterizedConstructorCreator = null,
                    PropertyMetadataInitializer = _ => CompositeColorListPropInit(options),
                    ConstructorParameterMetadataInitializer = null,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.CompositeColors.CompositeColorList).GetConstructor(global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, global::System.Array.Empty<global::System.Type>(), null),
                    SerializeHandler = CompositeColorListSerializeHandler
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::Talneto.ControlX.Entities.CompositeColors.CompositeColorList>(options, objectInfo);
                // Null means no per-type number handling override, so the options-level setting
                // applies.
                jsonTypeInfo.NumberHandling = null;
            }

            // Runs on both branches, so metadata supplied by a runtime converter is still
            // attributed to this context.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Metadata for CompositeColorList's three members, in the same order the serialize handler
        /// writes them: Get, Pallete, Count.
        /// </summary>
        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] CompositeColorListPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[3];

            var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Collections.Generic.IReadOnlyList<global::Talneto.ControlX.Entities.CompositeColors.CompositeColor>>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.CompositeColors.CompositeColorList),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.CompositeColors.CompositeColorList)obj).Get,
                Setter = null,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Get",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.CompositeColors.CompositeColorList).GetProperty("Get", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(global::System.Collections.Generic.IReadOnlyList<global::Talneto.ControlX.Entities.CompositeColors.CompositeColor>), global::System.Array.Empty<global::System.Type>(), null)
            };

            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.Collections.Generic.IReadOnlyList<global::Talneto.ControlX.Entities.CompositeColors.CompositeColor>>(options, info0);
            // Get is marked non-nullable on get only, because there is no setter for a set flag to
            // apply to.
            properties[0].IsGetNullable = false;

            var info1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::Talneto.ControlX.Entities.CompositeColors.CompositeColor[]>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.CompositeColors.CompositeColorList),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.CompositeColors.CompositeColorList)obj).Pallete,
                Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.CompositeColors.CompositeColorList)obj).Pallete = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Pallete",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.CompositeColors.CompositeColorList).GetProperty("Pallete", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(global::Talneto.ControlX.Entities.CompositeColors.CompositeColor[]), global::System.Array.Empty<global::System.Type>(), null)
            };

            properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::Talneto.ControlX.Entities.CompositeColors.CompositeColor[]>(options, info1);
            properties[1].IsGetNullable = false;
            // Pallete is marked non-nullable both ways, so with nullability checks on in the
            // options a JSON null for it is rejected on read instead of being stored.
            properties[1].IsSetNullable = false;

            var info2 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<int>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.CompositeColors.CompositeColorList),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.CompositeColors.CompositeColorList)obj).Count,
                Setter = null,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Count",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.CompositeColors.CompositeColorList).GetProperty("Count", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(int), global::System.Array.Empty<global::System.Type>(), null)
            };

            properties[2] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<int>(options, info2);

            return properties;
        }

        /// <summary>
        /// Fast-path writer: a null list becomes the JSON literal null; otherwise Get and Pallete
        /// go through their own collection handlers and Count is written as a plain number. Both
        /// Get and Pallete are emitted, so the same colours can appear twice in the output.
        /// </summary>
        void CompositeColorListSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Talneto.ControlX.Entities.CompositeColors.CompositeColorList? value)
        {
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            writer.WritePropertyName(PropName_Get);
            IReadOnlyListCompositeColorSerializeHandler(writer, value.Get);
            writer.WritePropertyName(PropName_Pallete);
            CompositeColorArraySerializeHandler(writer, value.Pallete);
            writer.WriteNumber(PropName_Count, value.Count);
            writer.WriteEndObject();
        }

        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.Devices.ArtNetDevice> ArtNetDevice
        {
            get => _ArtNetDevice ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.Devices.ArtNetDevice>)Options.GetTypeInfo(typeof(global::Talneto.ControlX.Entities.Devices.ArtNetDevice));
        }

        /// <summary>
        /// Same pattern as the colour list: a runtime converter wins, otherwise ArtNetDevice is
        /// created with its parameterless constructor and its properties are filled from
        /// ArtNetDevicePropInit.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.Devices.ArtNetDevice> Create_ArtNetDevice(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Talneto.ControlX.Entities.Devices.ArtNetDevice>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.Devices.ArtNetDevice> jsonTypeInfo))
            {
                global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Talneto.ControlX.Entities.Devices.ArtNetDevice> objectInfo = new()
                {
                    ObjectCreator = static () => new global::Talneto.ControlX.Entities.Devices.ArtNetDevice(),
                    ObjectWithParameterizedConstructorCreator = null,
                    PropertyMetadataInitializer = _ => ArtNetDevicePropInit(options),
                    ConstructorParameterMetadataInitializer = null,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Devices.ArtNetDevice).GetConstructor(global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, global::System.Array.Empty<global::System.Type>(), null),
                    SerializeHandler = ArtNetDeviceSerializeHandler
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::Talneto.ControlX.Entities.Devices.ArtNetDevice>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] ArtNetDevicePropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            // Five entries, including the ignored RemoteEndPoint; the array length has to match
            // the number of slots filled below.
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[5];

            var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Devices.ArtNetDevice),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.Devices.ArtNetDevice)obj).IPAddress!,
                Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Devices.ArtNetDevice)obj).IPAddress = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "IPAddress",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Devices.ArtNetDevice).GetProperty("IPAddress", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null)
            };

            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info0);
            properties[0].IsGetNullable = false;
            properties[0].IsSetNullable = false;

            var info1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Object?>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Devices.ArtNetDevice),
                Converter = null,
                Getter = null,
                Setter = null,
                IgnoreCondition = global::System.Text.Json.Serialization.JsonIgnoreCondition.Always,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "RemoteEndPoint",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => null!
            };

            // No nullability flags are set here because an always-ignored property is never read
            // or written, so they would have no effect.
            properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.Object?>(options, info1);

            var info2 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::Talneto.ControlX.Entities.Universes.Universe[]>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Devices.ArtNetDevice),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.Devices.ArtNetDevice)obj).Universes!,
                Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Devices.ArtNetDevice)obj).Universes = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Universes",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Devices.ArtNetDevice).GetProperty("Universes", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(global::Talneto.ControlX.Entities.Universes.Universe[]), global::System.Array.Empty<global::System.Type>(), null)
            };

            properties[2] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::Talneto.ControlX.Entities.Universes.Universe[]>(options, info2);
            // Universes is non-nullable in both directions, so a JSON null for it is rejected when
            // nullability checks are enabled.
            properties[2].IsGetNullable = false;
            properties[2].IsSetNullable = false;

            var info3 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<int>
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
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Base.BaseObject).GetProperty("Id", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(int), global::System.Array.Empty<global::System.Type>(), null)
            };

            properties[3] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<int>(options, info3);

            var info4 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Base.BaseObject),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.Base.BaseObject)obj).Name!,
                Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Base.BaseObject)obj).Name = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Name",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Base.BaseObject).GetProperty("Name", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null)
            };

            properties[4] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info4);
            properties[4].IsGetNullable = false;
            properties[4].IsSetNullable = false;

            return properties;
        }

        /// <summary>
        /// Member order in the output is IPAddress, Universes, Id, Name, so the derived members
        /// come before the BaseObject members; reordering these calls changes the JSON text but not
        /// what a reader accepts, since object members bind by name.
        /// </summary>
        void ArtNetDeviceSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Talneto.ControlX.Entities.Devices.ArtNetDevice? value)
        {
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            // IPAddress and Name are marked non-nullable on get; WriteString still emits a JSON
            // null for a null string, so this fast path does not enforce that flag itself.
            writer.WriteString(PropName_IPAddress, value.IPAddress);
            writer.WritePropertyName(PropName_Universes);
            // The universe array goes through its own handler, which produces a JSON array or null
            // for a null reference.
            UniverseArraySerializeHandler(writer, value.Universes);
            writer.WriteNumber(PropName_Id, value.Id);
            writer.WriteString(PropName_Name, value.Name);
            writer.WriteEndObject();
        }

        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<BufferAviEffect> BufferAviEffect
        {
            get => _BufferAviEffect ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<BufferAviEffect>)Options.GetTypeInfo(typeof(BufferAviEffect));
        }

        /// <summary>
        /// A runtime converter takes precedence; otherwise the metadata requires the one-string
        /// constructor, so JSON without a filename member cannot bind that argument.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<BufferAviEffect> Create_BufferAviEffect(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<BufferAviEffect>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<BufferAviEffect> jsonTypeInfo))
            {
                global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<BufferAviEffect> objectInfo = new()
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new BufferAviEffect((string)args[0]!),
                    PropertyMetadataInitializer = _ => BufferAviEffectPropInit(options),
                    ConstructorParameterMetadataInitializer = BufferAviEffectCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(BufferAviEffect).GetConstructor(global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, new global::System.Type[]{typeof(string)}, null),
                    SerializeHandler = BufferAviEffectSerializeHandler
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<BufferAviEffect>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] BufferAviEffectPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            // Only Id and Fps are settable properties; filename reaches the object only as a
            // constructor argument.
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[2];

            var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<int>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(BufferAviEffect),
                Converter = null,
                Getter = static obj => ((BufferAviEffect)obj).Id,
                Setter = static (obj, value) => ((BufferAviEffect)obj).Id = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Id",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(BufferAviEffect).GetProperty("Id", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(int), global::System.Array.Empty<global::System.Type>(), null)
            };

            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<int>(options, info0);

            var info1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<int>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(BufferAviEffect),
                Converter = null,
                Getter = static obj => ((BufferAviEffect)obj).Fps,
                Setter = static (obj, value) => ((BufferAviEffect)obj).Fps = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Fps",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(BufferAviEffect).GetProperty("Fps", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(int), global::System.Array.Empty<global::System.Type>(), null)
            };

            properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<int>(options, info1);

            return properties;
        }

        /// <summary>
        /// Writes only Id and Fps; the constructor's filename value is not emitted, so a round trip
        /// through this handler produces JSON without the member that the parameterized constructor
        /// reads.
        /// </summary>
        void BufferAviEffectSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, BufferAviEffect? value)
        {
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            writer.WriteNumber(PropName_Id, value.Id);
            writer.WriteNumber(PropName_Fps, value.Fps);
            writer.WriteEndObject();
        }

        /// <summary>
        /// Constructor parameter metadata for BufferAviEffect; the name "filename" and position 0
        /// must match the constructor's parameter, because deserialization binds the JSON member of
        /// that name to args[0] before any settable properties are applied.
        /// </summary>
        private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] BufferAviEffectCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
        {
            new()
            {
                Name = "filename",
                ParameterType = typeof(string),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            }
        };

        /// <summary>
        /// Cached like the other type properties; this context only exposes the resolved metadata
        /// for this type here, with no creation method for it in this part of the class.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<AlbeDorCompanyInfo> AlbeDorCompanyInfo
        {
            get => _AlbeDorCompanyInfo ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<AlbeDorCompanyInfo>)Options.GetTypeInfo(typeof(AlbeDorCompanyInfo));
        }
    }
}
