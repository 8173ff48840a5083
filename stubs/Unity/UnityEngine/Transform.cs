// Stand-in for Unity: UnityEngine.Transform and UnityEngine.RectTransform (hierarchy and plain position/rotation/scale).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        private Transform _parent;
        internal readonly List<Transform> Children = new List<Transform>();

        [SerializeField] private Vector3 m_LocalPosition;
        [SerializeField] private Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] private Vector3 m_LocalScale = Vector3.one;

        public Transform parent
        {
            get => _parent;
            set => SetParent(value);
        }

        public Transform root => _parent == null ? this : _parent.root;
        public int childCount => Children.Count;

        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }

        public Vector3 lossyScale => _parent == null ? m_LocalScale : Vector3.Scale(_parent.lossyScale, m_LocalScale);

        public Quaternion rotation
        {
            get => _parent == null ? m_LocalRotation : _parent.rotation * m_LocalRotation;
            set => m_LocalRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 position
        {
            get => _parent == null ? m_LocalPosition : _parent.TransformPoint(m_LocalPosition);
            set => m_LocalPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 up => rotation * Vector3.up;
        public Vector3 right => rotation * Vector3.right;

        public Matrix4x4 localToWorldMatrix => Matrix4x4.TRS(position, rotation, lossyScale);
        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        public Vector3 TransformPoint(Vector3 point) => position + rotation * Vector3.Scale(lossyScale, point);

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (point - position);
            Vector3 s = lossyScale;
            return new Vector3(s.x == 0 ? 0 : local.x / s.x, s.y == 0 ? 0 : local.y / s.y, s.z == 0 ? 0 : local.z / s.z);
        }

        public void Rotate(Vector3 eulers) => m_LocalRotation = m_LocalRotation * Quaternion.Euler(eulers);
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == _parent) return;
            Vector3 worldPos = position;
            Quaternion worldRot = rotation;
            var before = gameObject.Snapshot();
            SetParentInternal(newParent);
            if (newParent != null) gameObject.MoveToScene(newParent.gameObject.scene);
            // Only position and rotation are restored below; local scale is left as it was, so the
            // world scale changes with the new parent's scale. Unity also adjusts localScale to
            // keep the world scale when worldPositionStays is true.
            if (worldPositionStays)
            {
                position = worldPos;
                rotation = worldRot;
            }
            GameObject.ApplyActivation(before);
        }

        internal void SetParentInternal(Transform newParent)
        {
            _parent?.Children.Remove(this);
            _parent = newParent;
            newParent?.Children.Add(this);
        }

        /// <summary>Takes the place of another transform of the same object (a Transform replaced by a RectTransform).</summary>
        internal void TakeOver(Transform old)
        {
            if (old == null || old == this) return;
            m_LocalPosition = old.m_LocalPosition;
            m_LocalRotation = old.m_LocalRotation;
            m_LocalScale = old.m_LocalScale;
            if (old._parent != null)
            {
                int index = old._parent.Children.IndexOf(old);
                old._parent.Children[index] = this;
                _parent = old._parent;
            }
            foreach (Transform child in old.Children)
            {
                child._parent = this;
                Children.Add(child);
            }
            old.Children.Clear();
            old._parent = null;
            old.destroyed = true;
        }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= Children.Count) throw new UnityException("Transform child out of bounds");
            return Children[index];
        }

        /// <summary>Finds a child by name, or by a path of names ("Panel/Button").</summary>
        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.Children)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null) return null;
                current = next;
            }
            return current;
        }

        public void SetSiblingIndex(int index)
        {
            if (_parent == null) return;
            _parent.Children.Remove(this);
            _parent.Children.Insert(Mathf.Clamp(index, 0, _parent.Children.Count), this);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public IEnumerator GetEnumerator() => new List<Transform>(Children).GetEnumerator();
    }

    public sealed class RectTransform : Transform
    {
        [SerializeField] private Vector2 m_SizeDelta = new Vector2(100f, 100f);
        [SerializeField] private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
        public Vector2 pivot { get => m_Pivot; set => m_Pivot = value; }
        public Vector2 anchorMin { get => m_AnchorMin; set => m_AnchorMin = value; }
        public Vector2 anchorMax { get => m_AnchorMax; set => m_AnchorMax = value; }

        /// <summary>
        /// This reads and writes localPosition x and y directly, ignoring the anchors and the
        /// parent's rect. In Unity, anchoredPosition is the pivot's offset from the anchor
        /// reference point, so the two agree only when that point is the parent's pivot.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        /// <summary>
        /// The size is always sizeDelta, whatever the anchors: anchors from 0 to 1 with a sizeDelta
        /// of (0, 0) give an empty rect here. Unity adds the parent's size times (anchorMax -
        /// anchorMin) to sizeDelta.
        /// </summary>
        public Rect rect => new Rect(-m_Pivot.x * m_SizeDelta.x, -m_Pivot.y * m_SizeDelta.y, m_SizeDelta.x, m_SizeDelta.y);

        /// <summary>Bottom-left, top-left, top-right, bottom-right corners in world space.</summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
            fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
            fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
            fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
        }
    }

    public class UnityException : System.Exception
    {
        public UnityException(string message) : base(message) { }
    }
}
