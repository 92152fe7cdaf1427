namespace AlbeDor.Serialization;

public interface ISerializationManager {
    byte[] Serialize(object obj, SerializerSettingsVersions serializerSettingsVersions = SerializerSettingsVersions.Version2);

    T? Deserialize<T>(byte[] buff);
}

public enum SerializerSettingsVersions {
    Version1,
    Version2,
    // The plain Newtonsoft settings of Version1, without the vector converters.
    Newtonsoft = Version1
}
