using Talneto.ControlX.Entities.Devices;
using Talneto.ControlX.Entities.Runtime;
using Talneto.ControlX.Entities.Scenarios;
using Talneto.ControlX.Entities.Scenarios.Effects;
using Talneto.ControlX.Entities.Scenarios.PlaybackOptions;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Numerics;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace Talneto.ControlX.Entities.ImportProjects
{
    public partial class ControlXEntitiesSerializerContext : JsonSerializerContext, IJsonTypeInfoResolver
    {
        /// <summary>
        /// Writes a TextureEffect as one JSON object with a fixed property order, avoiding
        /// reflection at run time.
        /// </summary>
        private void TextureEffectSerializeHandler(Utf8JsonWriter writer, global::Talneto.ControlX.Entities.Scenarios.Effects.TextureEffect? value)
        {
            // A null effect is written as JSON null rather than an empty object, so readers can
            // tell the two apart.
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            writer.WriteNumber(PropName_Speed, value.Speed);
            writer.WriteNumber(PropName_Angle, value.Angle);
            writer.WriteBoolean(PropName_IsStretched, value.IsStretched);
            writer.WriteBoolean(PropName_IsFloatingAngle, value.IsFloatingAngle);
            writer.WriteString(PropName_FullFilePath, value.FullFilePath);
            // TextureBuffer and Items are written by their own handlers, which also handle a null
            // array or list.
            writer.WritePropertyName(PropName_TextureBuffer);
            this.UInt32ArraySerializeHandler(writer, value.TextureBuffer);
            writer.WriteNumber(PropName_TextureWidth, value.TextureWidth);
            writer.WriteNumber(PropName_TextureHeight, value.TextureHeight);
            writer.WriteBoolean(PropName_UseParentRaster, value.UseParentRaster);
            writer.WriteNumber(PropName_Duration, value.Duration);
            writer.WritePropertyName(PropName_Items);
            this.ListScenarioItemSerializeHandler(writer, value.Items);
            writer.WriteNumber(PropName_StartAt, value.StartAt);
            writer.WritePropertyName(PropName_Parent);
            // Parent goes through the ScenarioItem type info, not a direct handler, so a derived
            // parent type resolves through that metadata.
            JsonSerializer.Serialize(writer, value.Parent, this.ScenarioItem);
            writer.WriteNumber(PropName_Dimming, value.Dimming);
            writer.WriteNumber(PropName_Fade, value.Fade);
            writer.WriteNumber(PropName_Rise, value.Rise);
            writer.WriteNumber(PropName_RasterId, value.RasterId);
            writer.WriteNumber(PropName_Id, value.Id);
            writer.WriteString(PropName_Name, value.Name);
            writer.WriteEndObject();
        }

        public JsonTypeInfo<global::Talneto.ControlX.Entities.Scenarios.Effects.TransitionEffect> TransitionEffect
        {
            // Cached after the first lookup through Options.
            get => _TransitionEffect ?? (_TransitionEffect = (JsonTypeInfo<global::Talneto.ControlX.Entities.Scenarios.Effects.TransitionEffect>)Options.GetTypeInfo(typeof(global::Talneto.ControlX.Entities.Scenarios.Effects.TransitionEffect)));
        }

        private JsonTypeInfo<global::Talneto.ControlX.Entities.Scenarios.Effects.TransitionEffect> Create_TransitionEffect(JsonSerializerOptions options)
        {
            // A converter registered at run time takes precedence; generated object metadata is
            // built only when none applies.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Talneto.ControlX.Entities.Scenarios.Effects.TransitionEffect>(options, out JsonTypeInfo<global::Talneto.ControlX.Entities.Scenarios.Effects.TransitionEffect>? jsonTypeInfo))
            {
                JsonObjectInfoValues<global::Talneto.ControlX.Entities.Scenarios.Effects.TransitionEffect> objectInfo = new()
                {
                    ObjectCreator = () => new global::Talneto.ControlX.Entities.Scenarios.Effects.TransitionEffect(),
                    ObjectWithParameterizedConstructorCreator = null,
                    PropertyMetadataInitializer = _ => TransitionEffectPropInit(options),
                    ConstructorParameterMetadataInitializer = null,
                    ConstructorAttributeProviderFactory = () => typeof(global::Talneto.ControlX.Entities.Scenarios.Effects.TransitionEffect).GetConstructor(global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, binder: null, global::System.Array.Empty<global::System.Type>(), modifiers: null),
                    SerializeHandler = TransitionEffectSerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::Talneto.ControlX.Entities.Scenarios.Effects.TransitionEffect>(options, objectInfo);
                // Null leaves number handling to the options instead of setting a per-type policy.
                jsonTypeInfo.NumberHandling = null;
            }

            // Marks this context as the source of the metadata in every case, including when a
            // runtime converter supplied it.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
    }
}
