/*
 * Converts objects to and from UTF-8 JSON bytes with Newtonsoft.Json, writing type names for every
 * object and checking those names against an allow-list binder when reading. Serialize uses
 * whichever of two settings sets the caller picks. Deserialize tries the newer set first and falls
 * back to the older one. The newer set adds a contract resolver that fills properties with
 * non-public setters, plus converters for the three System.Numerics vector types. Both sets share
 * the binder.
 */
using AlbeDor.Serialization.JsonConverters;
using Newtonsoft.Json;
using NLog;
using System.Numerics;
using System.Reflection;
using System.Text;

namespace AlbeDor.Serialization;

public class JsonSerializationManager : ISerializationManager {
    private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Default for Serialize and first choice in Deserialize.
    /// </summary>
    private readonly JsonSerializerSettings _settingsV2;

    private readonly JsonSerializerSettings _settingsV1;

    public JsonSerializationManager() {
        _settingsV2 = new JsonSerializerSettings {
            TypeNameHandling = TypeNameHandling.All,
            TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Simple,
            NullValueHandling = NullValueHandling.Ignore, // 提高序列化效率
            PreserveReferencesHandling = PreserveReferencesHandling.None,
            ContractResolver = new PrivateSetterJsonContractResolver(),
            SerializationBinder = new KnownTypesSerializationBinder()
        };
        _settingsV2.Converters.Add(new Vector2Converter());
        _settingsV2.Converters.Add(new Vector3Converter());
        _settingsV2.Converters.Add(new Vector4Converter());

        _settingsV1 = new JsonSerializerSettings {
            TypeNameHandling = TypeNameHandling.All,
            TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Simple,
            NullValueHandling = NullValueHandling.Ignore,
            PreserveReferencesHandling = PreserveReferencesHandling.None,
            SerializationBinder = new KnownTypesSerializationBinder()
        };
    }

    public byte[] Serialize(object obj, SerializerSettingsVersions serializerSettingsVersions = SerializerSettingsVersions.Version2) {
        string jsonStr;
        // Any value other than Version1 selects the V2 settings.
        if (serializerSettingsVersions == SerializerSettingsVersions.Version1)
            jsonStr = JsonConvert.SerializeObject(obj, _settingsV1);
        else
            jsonStr = JsonConvert.SerializeObject(obj, _settingsV2);
        return Encode(jsonStr);
    }

    public T? Deserialize<T>(byte[] buff) {
        var jsonStr = Decode(buff);
        // fix 序列化前？？中有脏数据
        if (!jsonStr.StartsWith("{")) {
            var startIndex = jsonStr.IndexOf('{');
            if (startIndex >= 0)
                jsonStr = jsonStr.Substring(startIndex);
        }
        try {
            // Every exception from the V2 attempt is logged as a warning and swallowed, so the
            // same text is then tried with V1.
            return JsonConvert.DeserializeObject<T>(jsonStr, _settingsV2);
        } catch (Exception e) {
            _logger.Warn(e);
        }
        // 有旧数据使用v1
        try {
            // Only a JsonSerializationException from V1 is logged and rethrown as a plain
            // Exception with the same message. Other exception types propagate unchanged.
            return JsonConvert.DeserializeObject<T>(jsonStr, _settingsV1);
        } catch (JsonSerializationException e) {
            _logger.Error(e);
            throw new Exception(e.Message, e);
        }
    }

    private static byte[] Encode(string str) {
        return Encoding.UTF8.GetBytes(str);
    }

    private static string Decode(byte[] bytes) {
        return Encoding.UTF8.GetString(bytes);
    }
}

class PrivateSetterJsonContractResolver : Newtonsoft.Json.Serialization.DefaultContractResolver {
    protected override Newtonsoft.Json.Serialization.JsonProperty CreateProperty(MemberInfo member,
      MemberSerialization memberSerialization) {
        var prop = base.CreateProperty(member, memberSerialization);
        // Only properties the base resolver marked unwritable are touched. Fields and
        // already-writable properties keep the base result.
        if (!prop.Writable) //只处理不可写的属性
        {
            var propertyInfo = member as PropertyInfo;
            if (propertyInfo != null) {
                // GetSetMethod(true) also finds non-public setters, so a property with a private
                // setter becomes writable.
                bool hasPrivateSetter = propertyInfo.GetSetMethod(true) != null;
                prop.Writable = hasPrivateSetter;
            }
        }
        return prop;
    }
}

/// <summary>
/// Resolves embedded type names as the default binder does, but only to the program's own types (assemblies
/// named AlbeDor* or Talneto*), strings and system value types, vectors, and the generic collections and arrays of these.
/// </summary>
class KnownTypesSerializationBinder : Newtonsoft.Json.Serialization.DefaultSerializationBinder {
    public override Type BindToType(string? assemblyName, string typeName) {
        // Rejected names raise JsonSerializationException, which Deserialize's V1 attempt rewraps.
        var type = base.BindToType(assemblyName, typeName);
        if (!IsKnown(type))
            throw new JsonSerializationException($"Type '{typeName}, {assemblyName}' is not allowed.");
        return type;
    }

    /// <summary>
    /// Arrays are judged by element type. Constructed generics need both the definition and every
    /// type argument known. For example, List&lt;int&gt; passes, but Dictionary&lt;string,
    /// object&gt; fails because object is a System type that is not a value type.
    /// </summary>
    private static bool IsKnown(Type type) {
        if (type.IsArray)
            return IsKnown(type.GetElementType()!);
        if (type.IsGenericType && !type.IsGenericTypeDefinition)
            return IsKnown(type.GetGenericTypeDefinition()) && type.GetGenericArguments().All(IsKnown);
        // A null assembly name becomes empty, which matches neither prefix.
        var assemblyName = type.Assembly.GetName().Name ?? string.Empty;
        return assemblyName.StartsWith("AlbeDor") || assemblyName.StartsWith("Talneto")
            || type == typeof(string) || (type.IsValueType && type.Namespace == "System")
            || type.Namespace is "System.Collections.Generic" or "System.Collections.ObjectModel" or "System.Numerics";
    }
}
