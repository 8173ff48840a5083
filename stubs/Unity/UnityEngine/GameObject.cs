// Stand-in for Unity: UnityEngine.GameObject (components, activation with Awake/OnEnable/OnDisable, hierarchy search, cloning).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> All = new List<GameObject>();

        private readonly List<Component> _components = new List<Component>();
        private bool _activeSelf = true;
        internal Scene scene;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            scene = SceneManager.SceneForNewObjects;
            All.Add(this);
            AddComponentInternal(typeof(Transform), true);
            foreach (Type t in components) AddComponent(t);
        }

        internal IReadOnlyList<Component> Components => _components;

        public Transform transform => (Transform)_components[0];
        public GameObject gameObject => this;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public bool isStatic { get; set; }
        /// <summary>
        /// Any value is kept here; Unity logs an error for a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted here; Unity throws a UnityException when the tag being set is not
        /// defined in the Tag Manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            var before = Snapshot();
            _activeSelf = value;
            ApplyActivation(before);
        }

        /// <summary>Pairs each object of the subtree with whether it was active in the hierarchy.</summary>
        internal List<(GameObject go, bool wasActive)> Snapshot()
        {
            var list = new List<(GameObject, bool)>();
            void Walk(GameObject g)
            {
                list.Add((g, g.activeInHierarchy));
                foreach (Transform child in g.transform.Children.ToArray()) Walk(child.gameObject);
            }
            Walk(this);
            return list;
        }

        internal static void ApplyActivation(List<(GameObject go, bool wasActive)> before)
        {
            foreach (var (go, wasActive) in before)
            {
                if (!go || go.activeInHierarchy == wasActive) continue;
                foreach (Component c in go._components.ToArray())
                {
                    if (!(c is MonoBehaviour mb)) continue;
                    if (wasActive) mb.Deactivated();
                    else mb.Activated();
                }
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (Type t in RequiredTypes(type))
            {
                if (GetComponent(t) == null) AddComponent(t);
            }
            return AddComponentInternal(type, false);
        }

        private static IEnumerable<Type> RequiredTypes(Type type)
        {
            foreach (object attr in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var f in attr.GetType().GetFields())
                {
                    object v = f.GetValue(attr);
                    if (v is Type t) yield return t;
                    else if (v is Type[] ts) foreach (Type x in ts) if (x != null) yield return x;
                }
                foreach (var p in attr.GetType().GetProperties())
                {
                    if (p.GetIndexParameters().Length > 0 || p.Name == "TypeId") continue;
                    object v = p.GetValue(attr);
                    if (v is Type t) yield return t;
                    else if (v is Type[] ts) foreach (Type x in ts) if (x != null) yield return x;
                }
            }
        }

        internal Component AddComponentInternal(Type type, bool bare)
        {
            if (type == typeof(Transform) && _components.Count > 0) return transform;
            if (type == typeof(RectTransform) && _components.Count > 0)
            {
                if (transform is RectTransform rt) return rt;
                var rect = new RectTransform();
                rect.Attach(this);
                rect.TakeOver(transform);
                _components[0] = rect;
                return rect;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.Attach(this);
            _components.Add(c);
            if (bare) return c;
            SerializedFields.FillValues(c);
            SceneManager.OnComponentCreated(c);
            if (c is MonoBehaviour mb && activeInHierarchy) mb.Activated();
            return c;
        }

        internal void AttachClonedComponent(Component c)
        {
            if (c is Transform t)
            {
                t.Attach(this);
                t.TakeOver(transform);
                _components[0] = t;
                return;
            }
            c.Attach(this);
            _components.Add(c);
        }

        internal void RemoveComponent(Component c) => _components.Remove(c);

        public T GetComponent<T>() => _components.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => _components.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => _components.OfType<T>().ToArray();

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            void Walk(GameObject g)
            {
                if (!includeInactive && !g.activeInHierarchy) return;
                found.AddRange(g._components.OfType<T>());
                foreach (Transform child in g.transform.Children) Walk(child.gameObject);
            }
            Walk(this);
            return found.ToArray();
        }

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);

        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        /// <summary>Finds an active object by name, or by path from a root ("Canvas/Panel").</summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in All.ToArray())
            {
                if (!go || !go.activeInHierarchy || go.transform.parent != null) continue;
                if (go.name == name) return go;
                string[] parts = name.Split(new[] { '/' }, 2);
                if (parts.Length == 2 && go.name == parts[0])
                {
                    Transform t = go.transform.Find(parts[1]);
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
            }
            foreach (GameObject go in All.ToArray())
            {
                if (go && go.activeInHierarchy && go.name == name) return go;
            }
            return null;
        }

        internal void MoveToScene(Scene target)
        {
            scene = target;
            foreach (Transform child in transform.Children) child.gameObject.MoveToScene(target);
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            foreach (var (go, wasActive) in Snapshot())
            {
                foreach (Component c in go._components.ToArray())
                {
                    if (c is MonoBehaviour mb && wasActive) mb.Deactivated();
                }
            }
            foreach (var (go, _) in Snapshot())
            {
                foreach (Component c in go._components.ToArray())
                {
                    if (c is MonoBehaviour mb) mb.Destroyed();
                    c.destroyed = true;
                }
                go.destroyed = true;
                All.Remove(go);
            }
            transform.SetParentInternal(null);
        }

        /// <summary>Deep copy of a tree: components and their serialized fields, references inside the tree remapped.</summary>
        internal static GameObject CloneTree(GameObject source, Transform parent, Vector3? position, Quaternion? rotation,
            out Dictionary<Object, Object> map)
        {
            map = new Dictionary<Object, Object>();
            var created = new List<GameObject>();
            var localMap = map;
            SceneManager.SuspendActivation++;
            GameObject root;
            try
            {
                GameObject Copy(GameObject src, Transform newParent)
                {
                    var copy = new GameObject(src.name) { _activeSelf = src._activeSelf, tag = src.tag, layer = src.layer };
                    created.Add(copy);
                    localMap[src] = copy;
                    if (newParent != null) copy.transform.SetParentInternal(newParent);
                    foreach (Component c in src._components)
                    {
                        var clone = (Component)Activator.CreateInstance(c.GetType(), true);
                        copy.AttachClonedComponent(clone);
                        localMap[c] = clone;
                    }
                    foreach (Transform child in src.transform.Children) Copy(child.gameObject, copy.transform);
                    return copy;
                }

                root = Copy(source, null);
                foreach (var pair in map.ToArray())
                {
                    if (pair.Key is Component src) SerializedFields.CopyInto(src, pair.Value, map);
                }
                root.name = source.name + "(Clone)";
                if (parent != null)
                {
                    root.scene = parent.gameObject.scene;
                    root.transform.SetParentInternal(parent);
                }
                else
                {
                    root.MoveToScene(SceneManager.SceneForNewObjects);
                }
                if (position.HasValue) root.transform.position = position.Value;
                if (rotation.HasValue) root.transform.rotation = rotation.Value;
            }
            finally
            {
                SceneManager.SuspendActivation--;
            }
            foreach (GameObject go in created)
            {
                foreach (Component c in go._components.ToArray())
                {
                    SceneManager.OnComponentCreated(c);
                    if (c is MonoBehaviour mb && go.activeInHierarchy) mb.Activated();
                }
            }
            return root;
        }
    }
}
