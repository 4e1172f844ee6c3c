// Stand-in for the Unity engine (written from the game's calls): JsonUtility on Newtonsoft.Json, with
// Unity's rules: the serialized fields (public or [SerializeField], not properties); references to
// engine objects are skipped; after reading, null strings/arrays/lists/[Serializable] objects become
// empty ones, as Unity's deserializer leaves them.
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        sealed class Resolver : DefaultContractResolver
        {
            protected override JsonContract CreateContract(Type objectType)
            {
                if (typeof(Object).IsAssignableFrom(objectType) || SerializedData.IsCustomSerializable(objectType))
                {
                    JsonObjectContract contract = CreateObjectContract(objectType);
                    contract.DefaultCreator = () => SerializedData.CreateInstance(objectType);
                    contract.DefaultCreatorNonPublic = false;
                    return contract;
                }
                return base.CreateContract(objectType);
            }

            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                List<JsonProperty> list = new List<JsonProperty>();
                HashSet<string> names = new HashSet<string>();
                foreach (FieldInfo f in SerializedData.GetSerializedFields(type))
                {
                    if (SerializedData.IsObjectReference(f.FieldType) || !names.Add(f.Name)) continue;
                    JsonProperty p = CreateProperty(f, memberSerialization);
                    p.PropertyName = f.Name;
                    p.Readable = true;
                    p.Writable = true;
                    p.Ignored = false;
                    list.Add(p);
                }
                return list;
            }
        }

        static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
        {
            ContractResolver = new Resolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            MaxDepth = 64,
        };

        public static string ToJson(object obj) { return ToJson(obj, false); }

        /// <summary>
        /// Pretty printing here uses Newtonsoft's default two-space indentation, unlike Unity,
        /// which indents by four spaces.
        /// </summary>
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, s_Settings);
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type)
        {
            if (typeof(MonoBehaviour).IsAssignableFrom(type) || typeof(ScriptableObject).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            if (string.IsNullOrEmpty(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
            object obj = JsonConvert.DeserializeObject(json, type, s_Settings);
            if (obj != null && !type.IsPrimitive && type != typeof(string)) SerializedData.Normalize(obj);
            return obj;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
            if (!string.IsNullOrEmpty(json)) JsonConvert.PopulateObject(json, objectToOverwrite, s_Settings);
            SerializedData.Normalize(objectToOverwrite);
        }
    }
}
