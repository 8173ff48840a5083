// Stand-in for Unity: UnityEngine.Object (naming, destroyed-object equality, Destroy, Instantiate, Find, DontDestroyOnLoad).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        private static int s_nextId;
        private readonly int _id = ++s_nextId;
        private string _name = "";
        internal bool destroyed;

        public string name
        {
            get => GetName();
            set => SetName(value);
        }

        internal virtual string GetName() => _name;
        internal virtual void SetName(string value) => _name = value ?? "";

        public override string ToString() => $"{name} ({GetType().FullName})";
        public override bool Equals(object other) => ReferenceEquals(this, other) || (other is null && destroyed);
        public override int GetHashCode() => _id;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o is not null && !o.destroyed;

        /// <summary>Destroys at the end of the frame (or after <paramref name="t"/> seconds), as Unity does.</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (!obj) return;
            PlayerLoop.ScheduleDestroy(obj, t);
        }

        internal virtual void DestroyNow() => destroyed = true;

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            go.transform.root.gameObject.MoveToScene(SceneManager.DontDestroyOnLoadScene);
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, null, null);
        /// <summary>
        /// worldPositionStays is dropped, so this does the same as Instantiate(original, parent);
        /// in Unity, true keeps the copy's world position and false keeps its local one.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Clone(original, parent, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Clone(original, parent, position, rotation);

        private static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            switch (original)
            {
                case GameObject go:
                    return GameObject.CloneTree(go, parent, position, rotation, out _);
                case Component c:
                    GameObject copy = GameObject.CloneTree(c.gameObject, parent, position, rotation, out var map);
                    return map[c];
                case ScriptableObject so:
                    var clone = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                    SerializedFields.CopyInto(so, clone, new Dictionary<Object, Object>());
                    clone.name = so.name + "(Clone)";
                    return clone;
                // Any other Object, a Mesh for one, comes back as the original itself rather than
                // as a new copy, which Unity would make.
                default:
                    return original;
            }
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object => FindObjectsOfType<T>(includeInactive).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            var found = new List<T>();
            foreach (GameObject go in GameObject.All)
            {
                if (!go || (!includeInactive && !go.activeInHierarchy)) continue;
                if (go is T asGo) found.Add(asGo);
                foreach (Component c in go.Components)
                {
                    if (c is T t && (includeInactive || !(c is Behaviour b) || b.enabled)) found.Add(t);
                }
            }
            return found.ToArray();
        }
    }
}
