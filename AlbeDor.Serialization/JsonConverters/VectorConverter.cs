/*
 * Newtonsoft.Json converters that store System.Numerics Vector2, Vector3 and Vector4 values as
 * single JSON strings, with LCMath doing both the formatting and the parsing. Reading casts the
 * current token's value with "as string", so a token that is not a string reaches the parser as
 * null.
 */
using Newtonsoft.Json;
using System.Numerics;

namespace AlbeDor.Serialization.JsonConverters;

public class Vector2Converter : JsonConverter {
    public override bool CanConvert(Type objectType) {
        // Vector2 is a struct, so this matches only Vector2 itself.
        return typeof(Vector2).IsAssignableFrom(objectType);
    }
    public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer) {
        return AlbeDor.Mathematics.LCMath.ToVector2(reader.Value as string);
    }
    public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer) {
        // Writes the formatted string through the serializer rather than straight to the writer.
        serializer.Serialize(writer, AlbeDor.Mathematics.LCMath.Vector2ToString((Vector2)value!));
    }
}

/// <summary>
/// The generic base class does the type matching, so no CanConvert override is needed.
/// </summary>
public class Vector3Converter : JsonConverter<Vector3> {
    public override Vector3 ReadJson(JsonReader reader, Type objectType, Vector3 existingValue, bool hasExistingValue, JsonSerializer serializer) {
        return AlbeDor.Mathematics.LCMath.ToVector3(reader.Value as string);
    }
    public override void WriteJson(JsonWriter writer, Vector3 value, JsonSerializer serializer) {
        writer.WriteValue(AlbeDor.Mathematics.LCMath.Vector3ToString(value));
    }
}

public class Vector4Converter : JsonConverter {
    public override bool CanConvert(Type objectType) {
        return typeof(Vector4).IsAssignableFrom(objectType);
    }

    public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer) {
        return AlbeDor.Mathematics.LCMath.ToVector4(reader.Value as string);
    }

    public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer) {
        serializer.Serialize(writer, AlbeDor.Mathematics.LCMath.Vector4ToString((Vector4)value!));
    }
}
