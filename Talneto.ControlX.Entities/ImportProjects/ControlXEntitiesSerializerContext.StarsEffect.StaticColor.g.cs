using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

using Talneto.ControlX.Entities.Scenarios;
using Talneto.ControlX.Entities.Scenarios.Effects;

namespace Talneto.ControlX.Entities.ImportProjects;

public partial class ControlXEntitiesSerializerContext : JsonSerializerContext
{
    /// <summary>
    /// Writes a StarsEffect as one JSON object with properties in a fixed order; nested colours,
    /// items and the parent go through their own handlers so the same naming and null rules apply.
    /// </summary>
    private void StarsEffectSerializeHandler(Utf8JsonWriter writer, global::Talneto.ControlX.Entities.Scenarios.Effects.StarsEffect? value)
    {
        // A null effect becomes a JSON null literal instead of an empty object, so readers can
        // tell "absent" apart from "all defaults".
        if (value == null)
        {
            writer.WriteNullValue();
            return;
        }

        writer.WriteStartObject();

        writer.WriteNumber(PropName_Filling, value.Filling);
        writer.WriteNumber(PropName_LifeTime, value.LifeTime);
        writer.WriteBoolean(PropName_Modulation, value.Modulation);
        writer.WriteBoolean(PropName_IsColorMix, value.IsColorMix);
        writer.WritePropertyName(PropName_Background);
        CompositeColorSerializeHandler(writer, value.Background);
        writer.WritePropertyName(PropName_ColorStack);
        ListCompositeColorSerializeHandler(writer, value.ColorStack);
        writer.WriteBoolean(PropName_UseParentRaster, value.UseParentRaster);
        writer.WriteNumber(PropName_Duration, value.Duration);
        writer.WritePropertyName(PropName_Items);
        ListScenarioItemSerializeHandler(writer, value.Items);
        writer.WriteNumber(PropName_StartAt, value.StartAt);
        writer.WritePropertyName(PropName_Parent);
        // Parent goes through the full ScenarioItem type info rather than a direct handler, so a
        // derived parent type and any converter or reference settings on the options are honoured.
        JsonSerializer.Serialize(writer, value.Parent, ScenarioItem);
        writer.WriteNumber(PropName_Dimming, value.Dimming);
        writer.WriteNumber(PropName_Fade, value.Fade);
        writer.WriteNumber(PropName_Rise, value.Rise);
        writer.WriteNumber(PropName_RasterId, value.RasterId);
        writer.WriteNumber(PropName_Id, value.Id);
        writer.WriteString(PropName_Name, value.Name);

        writer.WriteEndObject();
    }

    public JsonTypeInfo<global::Talneto.ControlX.Entities.Scenarios.Effects.StaticColor> StaticColor => _StaticColor ??= (JsonTypeInfo<global::Talneto.ControlX.Entities.Scenarios.Effects.StaticColor>)Options.GetTypeInfo(typeof(global::Talneto.ControlX.Entities.Scenarios.Effects.StaticColor));

    private JsonTypeInfo<global::Talneto.ControlX.Entities.Scenarios.Effects.StaticColor> Create_StaticColor(JsonSerializerOptions options)
    {
        // A converter registered at run time for StaticColor takes precedence; the generated
        // metadata below is only built when none is found.
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::Talneto.ControlX.Entities.Scenarios.Effects.StaticColor>(options, out JsonTypeInfo<global::Talneto.ControlX.Entities.Scenarios.Effects.StaticColor> jsonTypeInfo))
        {
            JsonObjectInfoValues<global::Talneto.ControlX.Entities.Scenarios.Effects.StaticColor> objectInfo = new()
            {
                ObjectCreator = () => new global::Talneto.ControlX.Entities.Scenarios.Effects.StaticColor(),
                ObjectWithParameterizedConstructorCreator = null,
                PropertyMetadataInitializer = _ => StaticColorPropInit(options),
                ConstructorParameterMetadataInitializer = null,
                ConstructorAttributeProviderFactory = static () => typeof(global::Talneto.ControlX.Entities.Scenarios.Effects.StaticColor).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, global::System.Array.Empty<global::System.Type>(), modifiers: null),
                SerializeHandler = StaticColorSerializeHandler
            };

            jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::Talneto.ControlX.Entities.Scenarios.Effects.StaticColor>(options, objectInfo);
            // Null here means number handling follows the options rather than a per-type override.
            jsonTypeInfo.NumberHandling = null;
        }

        // Marks this context as the source so the options can match the metadata back to its
        // resolver.
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }
}
