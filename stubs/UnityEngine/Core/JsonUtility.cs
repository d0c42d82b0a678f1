// Stand-in for UnityEngine.JsonUtility: hands on to Newtonsoft.Json with Unity's rules (public and [SerializeField] fields of
// [Serializable] types and of the root object, no properties, enums as numbers, no type names).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            TypeNameHandling = TypeNameHandling.None,
            DateParseHandling = DateParseHandling.None,
            Culture = CultureInfo.InvariantCulture
        };

        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return string.Empty;
            var writer = new StringWriter(CultureInfo.InvariantCulture);
            using (var json = new JsonTextWriter(writer))
            {
                json.Formatting = prettyPrint ? Formatting.Indented : Formatting.None;
                json.Indentation = 4;
                JsonSerializer.Create(settings).Serialize(json, obj);
            }
            return writer.ToString();
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            return JsonConvert.DeserializeObject(json, type, settings);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            if (objectToOverwrite == null) throw new ArgumentNullException("objectToOverwrite");
            JsonConvert.PopulateObject(json, objectToOverwrite, settings);
        }

        sealed class UnityContractResolver : DefaultContractResolver
        {
            public UnityContractResolver()
            {
                IgnoreSerializableInterface = true;
                IgnoreSerializableAttribute = true;
            }

            static bool IsCoreType(Type t)
            {
                return t == typeof(object) || t == typeof(Object) || t == typeof(ScriptableObject) || t == typeof(Component)
                    || t == typeof(Behaviour) || t == typeof(MonoBehaviour);
            }

            static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

            static bool IsCustomSerializable(Type t)
            {
                if (t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t) || typeof(Object).IsAssignableFrom(t)) return false;
                string ns = t.Namespace ?? string.Empty;
                if (t.IsValueType && (ns == "UnityEngine" || ns.StartsWith("UnityEngine."))) return true;
                return t.IsDefined(typeof(SerializableAttribute), false) && !ns.StartsWith("System") && !IsList(t) && !t.IsArray;
            }

            internal static bool IsSerializableField(Type t)
            {
                if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
                Type element = t.IsArray ? (t.GetArrayRank() == 1 ? t.GetElementType() : null) : IsList(t) ? t.GetGenericArguments()[0] : null;
                if (element != null)
                    return !element.IsArray && !IsList(element) && (element.IsPrimitive || element.IsEnum || element == typeof(string) || IsCustomSerializable(element));
                if (t.IsArray) return false;
                return IsCustomSerializable(t);
            }

            static readonly Dictionary<Type, bool> writeDefault = new Dictionary<Type, bool>();

            // A class that holds (through its fields) a field of its own type is written as null, as it would never end.
            internal static bool CanWriteDefault(Type t)
            {
                lock (writeDefault)
                {
                    bool can;
                    if (writeDefault.TryGetValue(t, out can)) return can;
                    can = !t.IsValueType && IsCustomSerializable(t)
                        && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                        && !Reaches(t, t, new HashSet<Type>());
                    writeDefault[t] = can;
                    return can;
                }
            }

            static bool Reaches(Type from, Type target, HashSet<Type> seen)
            {
                if (!seen.Add(from)) return false;
                for (Type t = from; t != null && !IsCoreType(t); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        Type ft = f.FieldType;
                        if (ft.IsValueType || !IsCustomSerializable(ft)) continue;
                        if (ft == target || Reaches(ft, target, seen)) return true;
                    }
                }
                return false;
            }

            protected override JsonContract CreateContract(Type objectType)
            {
                if (IsCustomSerializable(objectType) && !objectType.IsPrimitive) return CreateObjectContract(objectType);
                return base.CreateContract(objectType);
            }

            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var chain = new List<Type>();
                for (Type t = objectType; t != null && !IsCoreType(t); t = t.BaseType) chain.Insert(0, t);
                var members = new List<MemberInfo>();
                var names = new HashSet<string>();
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (int i = chain.Count - 1; i >= 0; i--)
                {
                    var declared = new List<MemberInfo>();
                    foreach (FieldInfo f in chain[i].GetFields(flags))
                    {
                        if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                        if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                        if (!IsSerializableField(f.FieldType) || !names.Add(f.Name)) continue;
                        declared.Add(f);
                    }
                    members.InsertRange(0, declared);
                }
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.PropertyName = member.Name;
                property.Readable = true;
                property.Writable = true;
                property.Ignored = false;
                property.ValueProvider = new EmptyForNullProvider(property.ValueProvider, ((FieldInfo)member).FieldType);
                return property;
            }
        }

        // Unity writes a null string as "", a null list or array as [] and a null [Serializable] class as its default.
        sealed class EmptyForNullProvider : IValueProvider
        {
            readonly IValueProvider inner;
            readonly Type type;

            public EmptyForNullProvider(IValueProvider inner, Type type)
            {
                this.inner = inner;
                this.type = type;
            }

            public void SetValue(object target, object value) { inner.SetValue(target, value); }

            public object GetValue(object target)
            {
                object value = inner.GetValue(target);
                if (value != null) return value;
                if (type == typeof(string)) return string.Empty;
                if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
                if (typeof(IList).IsAssignableFrom(type)) return Activator.CreateInstance(type);
                if (UnityContractResolver.CanWriteDefault(type)) return Activator.CreateInstance(type, true);
                return null;
            }
        }
    }
}
