/*
 * Contract for turning objects into bytes and back, with Serialize using the Version2 settings
 * unless told otherwise.
 */
namespace AlbeDor.Serialization;

public interface ISerializationManager {
    byte[] Serialize(object obj, SerializerSettingsVersions serializerSettingsVersions = SerializerSettingsVersions.Version2);

    T? Deserialize<T>(byte[] buff);
}

public enum SerializerSettingsVersions {
    Version1,
    Version2
}
