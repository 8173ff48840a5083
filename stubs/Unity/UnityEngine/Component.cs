// Stand-in for Unity: UnityEngine.Component and UnityEngine.Behaviour.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        private GameObject _gameObject;

        internal virtual void Attach(GameObject owner) => _gameObject = owner;

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject?.transform;
        public string tag { get => _gameObject.tag; set => _gameObject.tag = value; }

        internal override string GetName() => _gameObject != null ? _gameObject.name : base.GetName();
        internal override void SetName(string value)
        {
            if (_gameObject != null) _gameObject.name = value;
            else base.SetName(value);
        }

        public bool CompareTag(string t) => _gameObject.CompareTag(t);
        public T GetComponent<T>() => _gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => _gameObject.GetComponent(type);
        public T[] GetComponents<T>() => _gameObject.GetComponents<T>();
        public bool TryGetComponent<T>(out T component) => _gameObject.TryGetComponent(out component);
        public T GetComponentInChildren<T>() => _gameObject.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => _gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => _gameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => _gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => _gameObject.GetComponentInParent<T>();
        public T GetComponentInParent<T>(bool includeInactive) => _gameObject.GetComponentInParent<T>(includeInactive);

        internal override void DestroyNow()
        {
            if (destroyed) return;
            // Destroying a Transform here destroys its whole object; Unity refuses and logs an
            // error instead.
            if (this is Transform)
            {
                _gameObject.DestroyNow();
                return;
            }
            if (this is MonoBehaviour mb)
            {
                if (mb.isActiveAndEnabled) mb.Deactivated();
                mb.Destroyed();
            }
            destroyed = true;
            _gameObject?.RemoveComponent(this);
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour mb && gameObject != null && gameObject.activeInHierarchy)
                {
                    if (value) mb.Activated();
                    else mb.Deactivated(false);
                }
            }
        }

        public bool isActiveAndEnabled => m_Enabled && gameObject != null && gameObject.activeInHierarchy;
    }
}
