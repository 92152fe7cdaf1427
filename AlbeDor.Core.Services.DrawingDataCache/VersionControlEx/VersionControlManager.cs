using AlbeDor.CommonEntities.Attributes;
using AlbeDor.CommonEntities.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using System.IO.Compression;
using System.Reflection;
using System.Text;

namespace AlbeDor.Core.Services.VersionControlEx
{
    /// <summary>
    /// Writes ISaveLoad objects to one file and reads them back. Each object is kept as its type
    /// and the values of its members marked [SaveLoad] (properties or fields, of any visibility,
    /// down the whole class chain), as JSON; with zipFile the JSON is the single entry of a zip
    /// archive (the .lcez files). The order of the objects is kept, since Load gets each object's
    /// index in the list.
    /// </summary>
    public class VersionControlManager : IVersionControlManagerEx
    {
        private const string TypeKey = "Type";
        private const string MembersKey = "Members";

        private static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Simple,
        });

        #region Save
        public void ConvertToVCAndSave(IEnumerable<ISaveLoad> lst, string projectPath, string filePath, bool zipFile)
        {
            var items = new JArray();
            foreach (var saveLoad in lst)
            {
                // Save lets the object prepare what it keeps (e.g. its parent's id) before its
                // members are read.
                saveLoad.Save(projectPath);

                var type = saveLoad.GetType();
                var members = new JObject();
                foreach (var member in GetSaveLoadMembers(type))
                {
                    // Written against the member's declared type, so a value of a derived type keeps
                    // its $type and reads back as that type.
                    using var writer = new JTokenWriter();
                    Serializer.Serialize(writer, GetValue(member, saveLoad), GetMemberType(member));
                    members[member.Name] = writer.Token;
                }

                items.Add(new JObject
                {
                    [TypeKey] = $"{type.FullName}, {type.Assembly.GetName().Name}",
                    [MembersKey] = members
                });
            }

            var folder = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }

            var json = Encoding.UTF8.GetBytes(items.ToString(Formatting.None));
            if (!zipFile)
            {
                File.WriteAllBytes(filePath, json);
                return;
            }

            using var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write);
            using var archive = new ZipArchive(fileStream, ZipArchiveMode.Create);
            var entry = archive.CreateEntry(Path.GetFileNameWithoutExtension(filePath) + ".json", CompressionLevel.Optimal);
            using var entryStream = entry.Open();
            entryStream.Write(json, 0, json.Length);
        }
        #endregion

        #region Load
        /// <summary>
        /// A missing or unreadable file gives an empty list with withErrors set; an object whose type
        /// or members cannot be restored is left out, sets withErrors, and the others are returned.
        /// Load is not called on the objects: the caller does that with the whole list.
        /// </summary>
        public List<ISaveLoad> LoadAndConvertFromVC(string filePath, bool isZipFile, out bool withErrors)
        {
            withErrors = false;
            var result = new List<ISaveLoad>();
            var logger = LogManager.GetCurrentClassLogger();

            JArray items;
            try
            {
                items = JArray.Parse(ReadJson(filePath, isZipFile));
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Cannot read " + filePath);
                withErrors = true;
                return result;
            }

            foreach (var item in items.OfType<JObject>())
            {
                try
                {
                    var typeName = item.Value<string>(TypeKey);
                    var type = Type.GetType(typeName, true);
                    var saveLoad = (ISaveLoad)Activator.CreateInstance(type, true);
                    var members = item[MembersKey] as JObject;

                    // Set from the last declared member to the first, so that a member declared
                    // first (an Id) is set after the data a setter may compute it from (e.g.
                    // LCMeshLod.MeshId recomputes Id), and keeps its saved value.
                    foreach (var member in Enumerable.Reverse(GetSaveLoadMembers(type)))
                    {
                        if (members == null || !members.TryGetValue(member.Name, out var token))
                        {
                            continue;
                        }

                        SetValue(member, saveLoad, token.Type == JTokenType.Null ? null : token.ToObject(GetMemberType(member), Serializer));
                    }

                    result.Add(saveLoad);
                }
                catch (Exception ex)
                {
                    logger.Error(ex, "Cannot restore an object of " + filePath);
                    withErrors = true;
                }
            }

            return result;
        }

        private static string ReadJson(string filePath, bool isZipFile)
        {
            if (!isZipFile)
            {
                return File.ReadAllText(filePath, Encoding.UTF8);
            }

            using var archive = ZipFile.OpenRead(filePath);
            var entry = archive.Entries.First();
            using var reader = new StreamReader(entry.Open(), Encoding.UTF8);
            return reader.ReadToEnd();
        }
        #endregion

        #region Members
        /// <summary>
        /// Base class members first; within a class its fields, then its properties, each in
        /// declaration order. A member redeclared lower down (an override) is taken once, from the
        /// most derived class.
        /// </summary>
        private static List<MemberInfo> GetSaveLoadMembers(Type type)
        {
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                chain.Insert(0, t);
            }

            var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            var result = new List<MemberInfo>();
            foreach (var t in chain)
            {
                var members = t.GetFields(flags).Cast<MemberInfo>()
                    .Concat(t.GetProperties(flags).Where(x => x.GetIndexParameters().Length == 0))
                    .Where(x => x.IsDefined(typeof(SaveLoadAttribute), false))
                    .OrderBy(x => x.MetadataToken);
                foreach (var member in members)
                {
                    result.RemoveAll(x => x.Name == member.Name);
                    result.Add(member);
                }
            }
            return result;
        }

        private static Type GetMemberType(MemberInfo member) =>
            member is PropertyInfo property ? property.PropertyType : ((FieldInfo)member).FieldType;

        private static object GetValue(MemberInfo member, object obj) =>
            member is PropertyInfo property ? property.GetValue(obj) : ((FieldInfo)member).GetValue(obj);

        /// <summary>
        /// A property without a setter (a computed one such as ParentId) is only saved.
        /// </summary>
        private static void SetValue(MemberInfo member, object obj, object value)
        {
            if (member is PropertyInfo property)
            {
                property.GetSetMethod(true)?.Invoke(obj, new[] { value });
            }
            else
            {
                ((FieldInfo)member).SetValue(obj, value);
            }
        }
        #endregion
    }
}
