using Talneto.ControlX.Entities.Connections;
using Talneto.ControlX.Entities.Devices;
using Talneto.ControlX.Entities.Scenarios;
using Talneto.ControlX.Entities.Scenarios.Effects;
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace Talneto.ControlX.Entities.ImportProjects;

public partial class ControlXEntitiesSerializerContext : JsonSerializerContext, IJsonTypeInfoResolver
{
    /// <summary>
    /// Writes a FlashEffect as one JSON object in a fixed property order, with no reflection; the
    /// reader side depends on these property names, so renaming one breaks older saved projects.
    /// </summary>
    private void FlashEffectSerializeHandler(Utf8JsonWriter writer, FlashEffect value)
    {
        // A null effect becomes a JSON null rather than an empty object, so a missing effect
        // round-trips as null.
        if (value == null)
        {
            writer.WriteNullValue();
            return;
        }
        writer.WriteStartObject();
        writer.WriteBoolean(PropName_IsRandomColor, value.IsRandomColor);
        writer.WritePropertyName(PropName_CompColor);
        CompositeColorSerializeHandler(writer, value.CompColor);
        writer.WritePropertyName(PropName_BackgroundColor);
        CompositeColorSerializeHandler(writer, value.BackgroundColor);
        writer.WriteNumber(PropName_Repeat, value.Repeat);
        writer.WriteNumber(PropName_CyclicRiseTime, value.CyclicRiseTime);
        writer.WriteNumber(PropName_CyclicFadeTime, value.CyclicFadeTime);
        writer.WriteBoolean(PropName_UseParentRaster, value.UseParentRaster);
        writer.WriteNumber(PropName_Duration, value.Duration);
        writer.WritePropertyName(PropName_Items);
        // Items are written through the list handler, which writes each child item in turn.
        ListScenarioItemSerializeHandler(writer, value.Items);
        writer.WriteNumber(PropName_StartAt, value.StartAt);
        writer.WritePropertyName(PropName_Parent);
        // Parent goes through the ScenarioItem type info instead of a direct handler, so its
        // declared base type decides how it is written.
        JsonSerializer.Serialize(writer, value.Parent, ScenarioItem);
        writer.WriteNumber(PropName_Dimming, value.Dimming);
        writer.WriteNumber(PropName_Fade, value.Fade);
        writer.WriteNumber(PropName_Rise, value.Rise);
        writer.WriteNumber(PropName_RasterId, value.RasterId);
        writer.WriteNumber(PropName_Id, value.Id);
        writer.WriteString(PropName_Name, value.Name);
        writer.WriteEndObject();
    }

    public JsonTypeInfo<Talneto.ControlX.Entities.Scenarios.Effects.GradientEffect> GradientEffect => _GradientEffect ??= (JsonTypeInfo<Talneto.ControlX.Entities.Scenarios.Effects.GradientEffect>)Options.GetTypeInfo(typeof(Talneto.ControlX.Entities.Scenarios.Effects.GradientEffect));

    private JsonTypeInfo<Talneto.ControlX.Entities.Scenarios.Effects.GradientEffect> Create_GradientEffect(JsonSerializerOptions options)
    {
        // A converter registered at runtime for GradientEffect takes precedence; the generated
        // metadata below is only built when none exists.
        if (!TryGetTypeInfoForRuntimeCustomConverter<Talneto.ControlX.Entities.Scenarios.Effects.GradientEffect>(options, out JsonTypeInfo<Talneto.ControlX.Entities.Scenarios.Effects.GradientEffect> jsonTypeInfo))
        {
            JsonObjectInfoValues<Talneto.ControlX.Entities.Scenarios.Effects.GradientEffect> objectInfo = new JsonObjectInfoValues<Talneto.ControlX.Entities.Scenarios.Effects.GradientEffect>
            {
                ObjectCreator = () => new Talneto.ControlX.Entities.Scenarios.Effects.GradientEffect(),
                ObjectWithParameterizedConstructorCreator = null,
                PropertyMetadataInitializer = (JsonSerializerContext _) => GradientEffectPropInit(options),
                ConstructorParameterMetadataInitializer = null,
                ConstructorAttributeProviderFactory = () => typeof(Talneto.ControlX.Entities.Scenarios.Effects.GradientEffect).GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Array.Empty<Type>(), null),
                SerializeHandler = GradientEffectSerializeHandler
            };
            jsonTypeInfo = JsonMetadataServices.CreateObjectInfo(options, objectInfo);
            // Null leaves number handling to the options rather than forcing one mode for this
            // type.
            jsonTypeInfo.NumberHandling = null;
        }
        // Marks this context as the owner of the type info even when it came from a runtime
        // converter.
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }
}
