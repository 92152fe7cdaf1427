#pragma warning disable CS0162 // Unreachable code
#pragma warning disable CS8579 // https://github.com/dotnet/runtime/issues/98150
#pragma warning restore CS8579
namespace Talneto.ControlX.Entities.ImportProjects
{
    using global::System;
    using global::System.Text.Json;
    using global::System.Text.Json.Serialization;
    using global::System.Text.Json.Serialization.Metadata;
    public partial class ControlXEntitiesSerializerContext : JsonSerializerContext, IJsonTypeInfoResolver
    {
        private JsonTypeInfo<global::Talneto.ControlX.Entities.Scenarios.Transition> Create_Transition(JsonSerializerOptions options)
        {
            // A converter registered in the options for Transition at runtime takes precedence;
            // then the generated object metadata below is skipped, and only OriginatingResolver is
            // set.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Talneto.ControlX.Entities.Scenarios.Transition>(options, out JsonTypeInfo<global::Talneto.ControlX.Entities.Scenarios.Transition> jsonTypeInfo))
            {
                var objectInfo = new JsonObjectInfoValues<global::Talneto.ControlX.Entities.Scenarios.Transition>
                {
                    // Deserialization needs a public parameterless constructor; the property
                    // setters below then fill in the values, so Transition must keep From, To and
                    // TransitionType settable.
                    ObjectCreator = static () => new global::Talneto.ControlX.Entities.Scenarios.Transition(),
                    ObjectWithParameterizedConstructorCreator = null,
                    PropertyMetadataInitializer = _ => TransitionPropInit(options),
                    ConstructorParameterMetadataInitializer = null,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.Transition).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, global::System.Array.Empty<global::System.Type>(), modifiers: null),
                    SerializeHandler = TransitionSerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::Talneto.ControlX.Entities.Scenarios.Transition>(options, objectInfo);
                // Null means no per-type number handling is set here, so whatever the options
                // specify applies.
                jsonTypeInfo.NumberHandling = null;
            }

            // This runs on both paths, including when a runtime custom converter was found, so the
            // metadata always reports this context as its resolver.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
        private static JsonPropertyInfo[] TransitionPropInit(JsonSerializerOptions options)
        {
            // Slots 0 to 2 are From, To and TransitionType, the same order
            // TransitionSerializeHandler writes them in.
            var properties = new JsonPropertyInfo[3];
            var info0 = new JsonPropertyInfoValues<int>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Scenarios.Transition),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.Scenarios.Transition)obj).From,
                Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Scenarios.Transition)obj).From = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "From",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.Transition).GetProperty("From", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, typeof(int), global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };
            properties[0] = JsonMetadataServices.CreatePropertyInfo<int>(options, info0);
            var info1 = new JsonPropertyInfoValues<int>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Scenarios.Transition),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.Scenarios.Transition)obj).To,
                Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Scenarios.Transition)obj).To = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "To",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.Transition).GetProperty("To", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, typeof(int), global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };
            properties[1] = JsonMetadataServices.CreatePropertyInfo<int>(options, info1);
            var info2 = new JsonPropertyInfoValues<global::Talneto.ControlX.Entities.Scenarios.TransitionType>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.Scenarios.Transition),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.Scenarios.Transition)obj).TransitionType,
                Setter = static (obj, value) => ((global::Talneto.ControlX.Entities.Scenarios.Transition)obj).TransitionType = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "TransitionType",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.Transition).GetProperty("TransitionType", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, typeof(global::Talneto.ControlX.Entities.Scenarios.TransitionType), global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };
            properties[2] = JsonMetadataServices.CreatePropertyInfo<global::Talneto.ControlX.Entities.Scenarios.TransitionType>(options, info2);

            return properties;
        }
        private void TransitionSerializeHandler(Utf8JsonWriter writer, global::Talneto.ControlX.Entities.Scenarios.Transition? value)
        {
            // A null Transition becomes the JSON literal null rather than an empty object, so
            // readers must accept null wherever a Transition is expected.
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            // Property names come from the PropName_ fields rather than string literals, and the
            // order written here is the order in JSON: From, To, then TransitionType.
            writer.WriteNumber(PropName_From, value.From);
            writer.WriteNumber(PropName_To, value.To);
            writer.WritePropertyName(PropName_TransitionType);
            // The enum is written through the TransitionType metadata, not as a raw number, so a
            // converter registered in the options for TransitionType (for example a string enum
            // converter) also applies inside Transition.
            JsonSerializer.Serialize(writer, value.TransitionType, TransitionType);
            writer.WriteEndObject();
        }
        /// <summary>
        /// The metadata is resolved once through Options and cached in _TransitionType, so every
        /// later call returns the same instance.
        /// </summary>
        public JsonTypeInfo<global::Talneto.ControlX.Entities.Scenarios.TransitionType> TransitionType
            => _TransitionType ??= (JsonTypeInfo<global::Talneto.ControlX.Entities.Scenarios.TransitionType>)Options.GetTypeInfo(typeof(global::Talneto.ControlX.Entities.Scenarios.TransitionType));

        private JsonTypeInfo<global::Talneto.ControlX.Entities.Scenarios.TransitionType> Create_TransitionType(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Talneto.ControlX.Entities.Scenarios.TransitionType>(options, out JsonTypeInfo<global::Talneto.ControlX.Entities.Scenarios.TransitionType> jsonTypeInfo))
            {
                // Enums are value types, not objects, so they get value metadata wrapped around
                // the enum converter chosen for these options.
                jsonTypeInfo = JsonMetadataServices.CreateValueInfo<global::Talneto.ControlX.Entities.Scenarios.TransitionType>(options, JsonMetadataServices.GetEnumConverter<global::Talneto.ControlX.Entities.Scenarios.TransitionType>(options));
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
        public JsonTypeInfo<global::Talneto.ControlX.Entities.Scenarios.Unit> Unit
            => _Unit ??= (JsonTypeInfo<global::Talneto.ControlX.Entities.Scenarios.Unit>)Options.GetTypeInfo(typeof(global::Talneto.ControlX.Entities.Scenarios.Unit));

        private JsonTypeInfo<global::Talneto.ControlX.Entities.Scenarios.Unit> Create_Unit(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Talneto.ControlX.Entities.Scenarios.Unit>(options, out JsonTypeInfo<global::Talneto.ControlX.Entities.Scenarios.Unit> jsonTypeInfo))
            {
                var objectInfo = new JsonObjectInfoValues<global::Talneto.ControlX.Entities.Scenarios.Unit>
                {
                    ObjectCreator = static () => new global::Talneto.ControlX.Entities.Scenarios.Unit(),
                    ObjectWithParameterizedConstructorCreator = null,
                    PropertyMetadataInitializer = _ => UnitPropInit(options),
                    ConstructorParameterMetadataInitializer = null,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.Unit).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, global::System.Array.Empty<global::System.Type>(), modifiers: null),
                    SerializeHandler = UnitSerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::Talneto.ControlX.Entities.Scenarios.Unit>(options, objectInfo);
                // Null defers to the number handling in the options, the same as for Transition.
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
    }
}
