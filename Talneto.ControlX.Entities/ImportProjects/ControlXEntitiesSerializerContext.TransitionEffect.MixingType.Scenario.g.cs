#nullable disable

namespace Talneto.ControlX.Entities.ImportProjects
{
    using global::System;
    using global::System.CodeDom.Compiler;
    using global::System.Collections.Generic;
    using global::System.Diagnostics;
    using global::System.Runtime.CompilerServices;
    using global::System.Text.Json;
    using global::System.Text.Json.Serialization;
    using global::System.Text.Json.Serialization.Converters;
    using global::System.Text.Json.Serialization.Metadata;
    using global::Talneto.ControlX.Entities;
    using global::Talneto.ControlX.Entities.Devices;
    using global::Talneto.ControlX.Entities.Scenarios;
    using global::Talneto.ControlX.Entities.Scenarios.Effects;

    public partial class ControlXEntitiesSerializerContext : JsonSerializerContext, IJsonTypeInfoResolver
    {
        private void TransitionEffectSerializeHandler(Utf8JsonWriter writer, global::Talneto.ControlX.Entities.Scenarios.Effects.TransitionEffect value)
        {
            // A null effect produces a JSON null rather than an empty object, so readers must
            // accept null where an effect is expected.
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            // Every property is written on every call, with no null or default skipping, so the
            // object always has the same set of keys in this fixed order.
            writer.WritePropertyName(PropName_ColorStack);
            // ColorStack and Items go through their list handlers, which decide how a null or
            // empty list is written.
            ListCompositeColorSerializeHandler(writer, value.ColorStack);
            writer.WriteNumber(PropName_Speed, value.Speed);
            writer.WriteNumber(PropName_Repeat, value.Repeat);
            writer.WriteBoolean(PropName_UseParentRaster, value.UseParentRaster);
            writer.WriteNumber(PropName_Duration, value.Duration);
            writer.WritePropertyName(PropName_Items);
            ListScenarioItemSerializeHandler(writer, value.Items);
            writer.WriteNumber(PropName_StartAt, value.StartAt);
            writer.WritePropertyName(PropName_Parent);
            // Parent is written through the ScenarioItem type info rather than a fast-path
            // handler, so a null Parent becomes a JSON null and any converter configured for
            // ScenarioItem applies here.
            JsonSerializer.Serialize(writer, value.Parent, ScenarioItem);
            writer.WriteNumber(PropName_Dimming, value.Dimming);
            writer.WriteNumber(PropName_Fade, value.Fade);
            writer.WriteNumber(PropName_Rise, value.Rise);
            writer.WriteNumber(PropName_RasterId, value.RasterId);
            writer.WriteNumber(PropName_Id, value.Id);
            writer.WriteString(PropName_Name, value.Name);

            writer.WriteEndObject();
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public JsonTypeInfo<global::Talneto.ControlX.Entities.Scenarios.MixingType> MixingType
        {
            // The first access resolves through Options, so a converter registered on the options
            // takes precedence; the result is cached in the field for later reads.
            get => _MixingType ??= (JsonTypeInfo<global::Talneto.ControlX.Entities.Scenarios.MixingType>)Options.GetTypeInfo(typeof(global::Talneto.ControlX.Entities.Scenarios.MixingType));
        }

        private JsonTypeInfo<global::Talneto.ControlX.Entities.Scenarios.MixingType> Create_MixingType(JsonSerializerOptions options)
        {
            // A custom converter found at runtime replaces the enum converter; otherwise
            // MixingType is written through the converter the options choose for enums.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Talneto.ControlX.Entities.Scenarios.MixingType>(options, out JsonTypeInfo<global::Talneto.ControlX.Entities.Scenarios.MixingType> jsonTypeInfo))
            {
                jsonTypeInfo = JsonMetadataServices.CreateValueInfo<global::Talneto.ControlX.Entities.Scenarios.MixingType>(options, JsonMetadataServices.GetEnumConverter<global::Talneto.ControlX.Entities.Scenarios.MixingType>(options));
            }
            // Marks this context as the owner of the metadata, including when a runtime converter
            // supplied it.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public JsonTypeInfo<global::Talneto.ControlX.Entities.Scenarios.Scenario> Scenario
        {
            get => _Scenario ??= (JsonTypeInfo<global::Talneto.ControlX.Entities.Scenarios.Scenario>)Options.GetTypeInfo(typeof(global::Talneto.ControlX.Entities.Scenarios.Scenario));
        }

        private JsonTypeInfo<global::Talneto.ControlX.Entities.Scenarios.Scenario> Create_Scenario(JsonSerializerOptions options)
        {
            // Object metadata is built only when no runtime converter claims Scenario.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Talneto.ControlX.Entities.Scenarios.Scenario>(options, out JsonTypeInfo<global::Talneto.ControlX.Entities.Scenarios.Scenario> jsonTypeInfo))
            {
                JsonObjectInfoValues<global::Talneto.ControlX.Entities.Scenarios.Scenario> objectInfo = new JsonObjectInfoValues<global::Talneto.ControlX.Entities.Scenarios.Scenario>
                {
                    // Deserialization needs a parameterless constructor, since there is no
                    // parameterized creator.
                    ObjectCreator = static () => new global::Talneto.ControlX.Entities.Scenarios.Scenario(),
                    ObjectWithParameterizedConstructorCreator = null,
                    PropertyMetadataInitializer = _ => ScenarioPropInit(options),
                    ConstructorParameterMetadataInitializer = null,
                    ConstructorAttributeProviderFactory = static () => (global::System.Reflection.ICustomAttributeProvider)typeof(global::Talneto.ControlX.Entities.Scenarios.Scenario).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, Array.Empty<Type>(), null)!,
                    SerializeHandler = ScenarioSerializeHandler
                };
                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::Talneto.ControlX.Entities.Scenarios.Scenario>(options, objectInfo);
                // A null value here means the options' number handling is used for Scenario.
                jsonTypeInfo.NumberHandling = null;
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
    }
}
