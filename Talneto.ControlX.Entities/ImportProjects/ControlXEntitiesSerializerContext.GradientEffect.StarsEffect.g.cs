#nullable disable annotations

namespace Talneto.ControlX.Entities.ImportProjects
{
    /// <inheritdoc />
    public partial class ControlXEntitiesSerializerContext : global::System.Text.Json.Serialization.JsonSerializerContext, global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
    {
        private void GradientEffectSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Talneto.ControlX.Entities.Scenarios.Effects.GradientEffect value)
        {
            // A null effect is written as a JSON null instead of an empty object.
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            // Properties are written in this fixed order, so output written by one build keeps a
            // stable layout for the same value.
            writer.WriteStartObject();
            writer.WritePropertyName(PropName_FillStyle);
            global::System.Text.Json.JsonSerializer.Serialize(writer, value.FillStyle, FillStyles);
            writer.WritePropertyName(PropName_Direction);
            global::System.Text.Json.JsonSerializer.Serialize(writer, value.Direction, InOutDirection);
            writer.WritePropertyName(PropName_Rotation);
            global::System.Text.Json.JsonSerializer.Serialize(writer, value.Rotation, Rotation);
            writer.WritePropertyName(PropName_ColorsPalette);
            // Lists go through their own handlers so each item is written with the same fast-path
            // code.
            ListCompositeColorSerializeHandler(writer, value.ColorsPalette);
            writer.WriteNumber(PropName_Angle, value.Angle);
            writer.WriteBoolean(PropName_IsRandomAngle, value.IsRandomAngle);
            writer.WriteNumber(PropName_Speed, value.Speed);
            writer.WriteNumber(PropName_Scale, value.Scale);
            writer.WriteBoolean(PropName_UseParentRaster, value.UseParentRaster);
            writer.WriteNumber(PropName_Duration, value.Duration);
            writer.WritePropertyName(PropName_Items);
            ListScenarioItemSerializeHandler(writer, value.Items);
            writer.WriteNumber(PropName_StartAt, value.StartAt);
            writer.WritePropertyName(PropName_Parent);
            // The parent is written in full through the ScenarioItem metadata, not as a reference
            // by id.
            global::System.Text.Json.JsonSerializer.Serialize(writer, value.Parent, ScenarioItem);
            writer.WriteNumber(PropName_Dimming, value.Dimming);
            writer.WriteNumber(PropName_Fade, value.Fade);
            writer.WriteNumber(PropName_Rise, value.Rise);
            writer.WriteNumber(PropName_RasterId, value.RasterId);
            writer.WriteNumber(PropName_Id, value.Id);
            // A null Name is written as a JSON null.
            writer.WriteString(PropName_Name, value.Name);
            writer.WriteEndObject();
        }

        /// <inheritdoc/>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.Scenarios.Effects.StarsEffect> StarsEffect
        {
            // Built once on first access and cached; later reads return the same instance from the
            // options.
            get => _StarsEffect ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.Scenarios.Effects.StarsEffect>)Options.GetTypeInfo(typeof(global::Talneto.ControlX.Entities.Scenarios.Effects.StarsEffect));
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.Scenarios.Effects.StarsEffect> Create_StarsEffect(global::System.Text.Json.JsonSerializerOptions options)
        {
            // A converter registered at runtime in the options takes precedence, so the metadata
            // built below is only used when none is registered.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Talneto.ControlX.Entities.Scenarios.Effects.StarsEffect>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.Scenarios.Effects.StarsEffect> jsonTypeInfo))
            {
                var objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Talneto.ControlX.Entities.Scenarios.Effects.StarsEffect>
                {
                    // Deserialization always goes through the public parameterless constructor;
                    // properties are then set one by one.
                    ObjectCreator = () => new global::Talneto.ControlX.Entities.Scenarios.Effects.StarsEffect(),
                    ObjectWithParameterizedConstructorCreator = null,
                    PropertyMetadataInitializer = _ => StarsEffectPropInit(options),
                    ConstructorParameterMetadataInitializer = null,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.Effects.StarsEffect).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, global::System.Array.Empty<global::System.Type>(), modifiers: null),
                    SerializeHandler = StarsEffectSerializeHandler
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::Talneto.ControlX.Entities.Scenarios.Effects.StarsEffect>(options, objectInfo);
                // Default number handling means numbers are read and written strictly as JSON
                // numbers, never as quoted strings.
                jsonTypeInfo.NumberHandling = default;
            }
            // Marks this context as the source of the metadata, including when it came from a
            // runtime converter.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
    }
}
