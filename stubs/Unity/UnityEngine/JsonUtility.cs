// Stand-in for Unity: UnityEngine.JsonUtility (only what the game calls), over Newtonsoft.Json with
// Unity's rules: only public fields and [SerializeField] non-public fields (in the class and its
// bases) take part, never properties, [NonSerialized], static or readonly fields; a field's type
// must be a primitive, string, enum, [Serializable] class or struct, or a one-level array/List of
// those. Newtonsoft attributes are not looked at. Like Unity there are no nulls: strings read and
// write as "", lists/arrays as empty, nested [Serializable] objects as new instances (to depth 10).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        internal const int MaxDepth = 10;

        [ThreadStatic] internal static int WriteDepth;

        private static readonly UnitySerializationResolver Resolver = new UnitySerializationResolver();

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
                return "";
            WriteDepth = 0;
            // Newtonsoft writes any top-level value as it is, so an array becomes a JSON array
            // here; Unity's ToJson handles only objects and writes "{}" for a top-level array.
            return JsonConvert.SerializeObject(obj, Settings(prettyPrint));
        }

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json))
                return default;
            T result;
            try
            {
                // Newtonsoft reads into whatever T is here; Unity throws an ArgumentException when
                // T is a primitive, or derives from MonoBehaviour or ScriptableObject, whose
                // fields it fills only through FromJsonOverwrite.
                result = JsonConvert.DeserializeObject<T>(json, Settings(false));
            }
            catch (JsonReaderException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
            if (result == null)
                return result;
            object boxed = result;
            FillNulls(boxed, 0);
            return (T)boxed;
        }

        /// <summary>
        /// Pretty output here uses Newtonsoft's two-space indent; Unity's prettyPrint indents by
        /// four spaces.
        /// </summary>
        private static JsonSerializerSettings Settings(bool prettyPrint) => new JsonSerializerSettings
        {
            ContractResolver = Resolver,
            Formatting = prettyPrint ? Formatting.Indented : Formatting.None,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            NullValueHandling = NullValueHandling.Ignore,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            DateParseHandling = DateParseHandling.None,
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            TypeNameHandling = TypeNameHandling.None
        };

        // Unity's field rule.
        internal static bool IsSerializedField(FieldInfo field)
        {
            if (field.IsStatic || field.IsInitOnly || field.IsLiteral || (field.Attributes & FieldAttributes.NotSerialized) != 0)
                return false;
            if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), false))
                return false;
            return IsSerializableType(field.FieldType);
        }

        internal static bool IsSerializableType(Type type)
        {
            if (type.IsPrimitive)
                return type != typeof(IntPtr) && type != typeof(UIntPtr);
            if (type == typeof(string) || type.IsEnum)
                return true;
            if (type.IsArray)
                return type.GetArrayRank() == 1 && IsElementType(type.GetElementType());
            if (IsList(type))
                return IsElementType(type.GetGenericArguments()[0]);
            if (type.IsAbstract || type.IsInterface || type.IsGenericTypeDefinition || type.IsPointer)
                return false;
            // Fields of UnityEngine.Object types are left out here; Unity's JsonUtility writes
            // such a reference as an object holding its instance ID.
            if (typeof(Object).IsAssignableFrom(type) || typeof(Delegate).IsAssignableFrom(type))
                return false;
            if (type.Namespace != null && (type.Namespace == "System" || type.Namespace.StartsWith("System.")))
                return false;
            return type.IsDefined(typeof(SerializableAttribute), false);
        }

        private static bool IsElementType(Type type) => !type.IsArray && !IsList(type) && IsSerializableType(type);

        private static bool IsList(Type type) => type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);

        // What Unity holds in place of null: "", an empty array or list, or a new object.
        internal static object DefaultFor(Type type, int depth)
        {
            if (type == typeof(string))
                return "";
            if (type.IsArray)
                return Array.CreateInstance(type.GetElementType(), 0);
            if (IsList(type))
                return Activator.CreateInstance(type);
            if (!type.IsValueType && depth < MaxDepth && IsSerializableType(type))
                return NewInstance(type);
            return null;
        }

        internal static object NewInstance(Type type)
        {
            if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(type, true);
            return RuntimeHelpers.GetUninitializedObject(type);
        }

        // Replaces nulls under a freshly read object, as Unity's reader leaves none.
        private static void FillNulls(object target, int depth)
        {
            if (target == null || depth >= MaxDepth)
                return;
            for (Type type = target.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerializedField(field))
                        continue;
                    Type fieldType = field.FieldType;
                    if (fieldType.IsPrimitive || fieldType.IsEnum)
                        continue;
                    object value = field.GetValue(target);
                    if (value == null)
                    {
                        value = DefaultFor(fieldType, depth + 1);
                        field.SetValue(target, value);
                    }
                    if (value is string || value == null)
                        continue;
                    if (value is IList list)
                        FillList(list, ElementType(fieldType), depth + 1);
                    else if (fieldType.IsValueType)
                    {
                        FillNulls(value, depth + 1);
                        field.SetValue(target, value);
                    }
                    else
                        FillNulls(value, depth + 1);
                }
            }
        }

        private static void FillList(IList list, Type elementType, int depth)
        {
            if (elementType.IsPrimitive || elementType.IsEnum)
                return;
            for (int i = 0; i < list.Count; i++)
            {
                object item = list[i] ?? DefaultFor(elementType, depth);
                if (item != null && !(item is string))
                    FillNulls(item, depth);
                list[i] = item;
            }
        }

        private static Type ElementType(Type listType) =>
            listType.IsArray ? listType.GetElementType() : listType.GetGenericArguments()[0];
    }

    // Newtonsoft contracts following Unity's serialization rule (see JsonUtility).
    internal sealed class UnitySerializationResolver : DefaultContractResolver
    {
        public UnitySerializationResolver()
        {
            IgnoreSerializableInterface = true;
            IgnoreSerializableAttribute = true;
            IgnoreShouldSerializeMembers = true;
            IgnoreIsSpecifiedMembers = true;
        }

        protected override JsonContract CreateContract(Type objectType)
        {
            JsonContract contract = base.CreateContract(objectType);
            contract.Converter = null;
            return contract;
        }

        protected override JsonObjectContract CreateObjectContract(Type objectType)
        {
            JsonObjectContract contract = base.CreateObjectContract(objectType);
            contract.OverrideCreator = null;
            contract.ExtensionDataGetter = null;
            contract.ExtensionDataSetter = null;
            contract.ItemConverter = null;
            if (contract.DefaultCreator == null && !objectType.IsAbstract && !objectType.IsInterface)
            {
                contract.DefaultCreator = () => JsonUtility.NewInstance(objectType);
                contract.DefaultCreatorNonPublic = false;
            }
            // Depth of nested objects being written, so null objects become new ones only to depth 10.
            contract.OnSerializingCallbacks.Add((o, context) => JsonUtility.WriteDepth++);
            contract.OnSerializedCallbacks.Add((o, context) => JsonUtility.WriteDepth--);
            return contract;
        }

        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            var chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                chain.Insert(0, t);

            var properties = new List<JsonProperty>();
            var byName = new Dictionary<string, int>();
            foreach (Type t in chain)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!JsonUtility.IsSerializedField(field))
                        continue;
                    JsonProperty property = CreateProperty(field, MemberSerialization.Fields);
                    property.PropertyName = field.Name;
                    property.Readable = true;
                    property.Writable = true;
                    property.Ignored = false;
                    property.ShouldSerialize = null;
                    property.ShouldDeserialize = null;
                    property.GetIsSpecified = null;
                    property.SetIsSpecified = null;
                    property.Converter = null;
                    property.ItemConverter = null;
                    property.Required = Required.Default;
                    property.DefaultValueHandling = null;
                    property.NullValueHandling = null;
                    property.ObjectCreationHandling = null;
                    property.TypeNameHandling = null;
                    property.IsReference = false;
                    property.Order = null;
                    property.ValueProvider = new NoNullValueProvider(property.ValueProvider, field.FieldType);
                    // A field hiding a base field of the same name replaces it.
                    if (byName.TryGetValue(field.Name, out int index))
                        properties[index] = property;
                    else
                    {
                        byName[field.Name] = properties.Count;
                        properties.Add(property);
                    }
                }
            }
            return properties;
        }

        // Writes Unity's stand-in value instead of null.
        private sealed class NoNullValueProvider : IValueProvider
        {
            private readonly IValueProvider _inner;
            private readonly Type _type;

            public NoNullValueProvider(IValueProvider inner, Type type)
            {
                _inner = inner;
                _type = type;
            }

            public void SetValue(object target, object value) => _inner.SetValue(target, value);

            public object GetValue(object target) =>
                _inner.GetValue(target) ?? JsonUtility.DefaultFor(_type, JsonUtility.WriteDepth);
        }
    }
}
