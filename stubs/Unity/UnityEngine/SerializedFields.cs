// Stand-in for Unity's serializer: which fields Unity serializes, the values a scene gives fields it leaves unset,
// and the field copy Instantiate makes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class SerializedFields
    {
        /// <summary>
        /// Nested plain classes are filled and copied only to this depth, which is shallower than
        /// Unity's serializer, which goes to 10 levels.
        /// </summary>
        private const int MaxDepth = 7;
        private static readonly Dictionary<Type, FieldInfo[]> Cache = new Dictionary<Type, FieldInfo[]>();
        private static readonly Assembly EngineAssembly = typeof(Object).Assembly;

        /// <summary>Public or [SerializeField] instance fields, private ones of base classes included.</summary>
        public static FieldInfo[] Of(Type type)
        {
            if (Cache.TryGetValue(type, out FieldInfo[] fields)) return fields;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(flags))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    if (IsSerializableType(f.FieldType)) list.Add(f);
                }
            }
            fields = list.ToArray();
            Cache[type] = fields;
            return fields;
        }

        private static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // Arrays and lists are checked by element type only, so nested collections such as
            // int[][] or List<List<int>> count as serialized here, although Unity skips them.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t == typeof(object)) return false;
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            // Any struct outside the System namespaces counts, with or without [Serializable],
            // while Unity requires that attribute on a custom struct.
            return t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false);
        }

        private static bool IsPlainClass(Type t) => !t.IsValueType && t != typeof(string) && !typeof(Object).IsAssignableFrom(t)
                                                     && !t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>));

        /// <summary>Gives unset fields what Unity's deserializer gives them: "" strings, empty lists and arrays, new plain classes.</summary>
        public static void FillValues(object target, int depth = 0)
        {
            if (depth > MaxDepth) return;
            foreach (FieldInfo f in Of(target.GetType()))
            {
                Type t = f.FieldType;
                object value = f.GetValue(target);
                if (value == null)
                {
                    if (t == typeof(string)) f.SetValue(target, "");
                    else if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                    else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(t));
                    else if (IsPlainClass(t))
                    {
                        // Like Unity, a class without a parameterless constructor is created without running one.
                        value = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                            ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                        f.SetValue(target, value);
                    }
                }
                if (value != null && IsPlainClass(t)) FillValues(value, depth + 1);
            }
        }

        /// <summary>
        /// Fills a scene component's unset object fields as a scene would hold them: engine components and GameObjects on a new
        /// child named after the field, project components from the loaded scenes (else a new child), assets as blank placeholders.
        /// </summary>
        public static void FillReferences(Component target)
        {
            // Unity leaves an unassigned object field null; here each such field gets whatever
            // Reference returns, and it stays null only when that is null.
            foreach (FieldInfo f in Of(target.GetType()))
            {
                Type t = f.FieldType;
                if (!typeof(Object).IsAssignableFrom(t) || f.GetValue(target) is Object existing && existing != null) continue;
                Object value = Reference(target, f.Name, t);
                if (value != null) f.SetValue(target, value);
            }
        }

        private static Object Reference(Component owner, string fieldName, Type t)
        {
            if (t == typeof(Object)) return null;
            if (t == typeof(GameObject)) return NewChild(owner, fieldName).gameObject;
            if (t == typeof(Transform) || t == typeof(RectTransform))
            {
                Transform child = NewChild(owner, fieldName);
                return t == typeof(RectTransform) ? child.gameObject.AddComponent<RectTransform>() : child;
            }
            Type concrete = Concrete(t);
            if (concrete == null) return null;
            if (typeof(Component).IsAssignableFrom(t))
            {
                if (!IsStub(concrete))
                {
                    Object held = Object.FindObjectsOfType<Component>(true)
                        .Where(c => t.IsInstanceOfType(c) && c != owner)
                        .OrderByDescending(c => c.gameObject.activeInHierarchy)
                        .FirstOrDefault();
                    if (held != null) return held;
                }
                return NewChild(owner, fieldName).gameObject.AddComponent(concrete);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(t)) return ScriptableObject.CreateInstance(concrete);
            // An asset (Sprite, Texture2D, AudioClip, Material, ...): its parameterless constructor makes a blank placeholder.
            try
            {
                var asset = (Object)Activator.CreateInstance(concrete, true);
                asset.name = fieldName;
                return asset;
            }
            catch (MissingMethodException)
            {
                return null;
            }
        }

        private static bool IsStub(Type t) => t.Assembly == EngineAssembly || t.Assembly.GetName().Name == "Plugins";

        internal static bool IsProjectComponent(Component c) => !IsStub(c.GetType());

        private static Type Concrete(Type t)
        {
            if (!t.IsAbstract && !t.IsInterface && !t.ContainsGenericParameters) return t;
            return t.Assembly.GetTypes().FirstOrDefault(x => t.IsAssignableFrom(x) && !x.IsAbstract && !x.ContainsGenericParameters);
        }

        private static Transform NewChild(Component owner, string name)
        {
            var go = new GameObject(name);
            if (owner.transform is RectTransform) go.AddComponent<RectTransform>();
            go.transform.SetParentInternal(owner.transform);
            go.scene = owner.gameObject.scene;
            return go.transform;
        }

        /// <summary>Copies serialized fields as Instantiate does: objects inside the copied tree remapped, plain data deep-copied.</summary>
        public static void CopyInto(object source, object target, Dictionary<Object, Object> map, int depth = 0)
        {
            foreach (FieldInfo f in Of(source.GetType()))
            {
                if (TryCopy(f.GetValue(source), map, depth, out object copy)) f.SetValue(target, copy);
            }
        }

        private static bool TryCopy(object value, Dictionary<Object, Object> map, int depth, out object copy)
        {
            copy = value;
            switch (value)
            {
                case null:
                    return true;
                case Object o:
                    copy = map.TryGetValue(o, out Object mapped) ? mapped : o;
                    return true;
                case string _:
                    return true;
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        if (TryCopy(array.GetValue(i), map, depth, out object item)) newArray.SetValue(item, i);
                    }
                    copy = newArray;
                    return true;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object element in list)
                    {
                        newList.Add(TryCopy(element, map, depth, out object item) ? item : null);
                    }
                    copy = newList;
                    return true;
            }
            Type t = value.GetType();
            // A struct is kept as one whole copy, so a list or class object inside it stays shared
            // with the source, whereas Unity's Instantiate gives the clone its own.
            if (t.IsValueType) return true;
            if (depth >= MaxDepth || !IsSerializableType(t)) return false;
            copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            CopyInto(value, copy, map, depth + 1);
            return true;
        }
    }
}
