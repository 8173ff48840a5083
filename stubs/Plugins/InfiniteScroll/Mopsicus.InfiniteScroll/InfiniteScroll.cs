// Stand-in for Mopsicus InfiniteScroll (Mopsicus.InfiniteScroll), as patched by the project: only what the game calls.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Mopsicus.InfiniteScroll
{
    /// <summary>
    /// A vertical list of rows made from Prefab under the ScrollRect's content. There is no recycling: every row
    /// exists as an object, filled through OnFill and laid out top-down with the heights OnHeight gives.
    /// </summary>
    [RequireComponent(typeof(ScrollRect))]
    public class InfiniteScroll : MonoBehaviour, IDragHandler, IEndDragHandler
    {
        // How far past an end the list must be dragged for a pull.
        private const float PullDistance = 100f;

        public enum Direction
        {
            Top,
            Bottom,
        }

        public GameObject Prefab;

        // Private upstream; the project's copy made it public (InventoryMenuManager pushes its velocity). It is the
        // ScrollRect on this object, found at Awake, not a serialized reference.
        [NonSerialized] public ScrollRect _scroll;

        public event Action<int, GameObject> OnFill;
        public event Func<int, int> OnHeight;

        // Raised when the list is dragged past an end and let go. Nothing is laid out here, so the list stands at both
        // ends: dragging it down (the pointer's y falls) pulls at the top, dragging it up pulls at the bottom.
        public event Action<Direction> OnPull;

        private float _dragged;

        private Transform _content;
        private List<GameObject> _rows;

        private List<GameObject> Rows => _rows ??= new List<GameObject>();

        // Taken from the ScrollRect the first time rows are made; later swaps of ScrollRect.content don't reach it.
        private Transform Content
        {
            get
            {
                if (_content) return _content;
                if (!_scroll) _scroll = GetComponent<ScrollRect>();
                _content = _scroll && _scroll.content ? _scroll.content : transform;
                return _content;
            }
        }

        private void Awake()
        {
            _scroll = GetComponent<ScrollRect>();
        }

        public void OnDrag(PointerEventData eventData) => _dragged += eventData.delta.y;

        public void OnEndDrag(PointerEventData eventData)
        {
            float dragged = _dragged;
            _dragged = 0f;
            if (dragged <= -PullDistance) OnPull?.Invoke(Direction.Top);
            else if (dragged >= PullDistance) OnPull?.Invoke(Direction.Bottom);
        }

        /// <summary>Replaces the rows with <paramref name="count"/> new ones and fills each.</summary>
        public void InitData(int count)
        {
            RecycleAll();
            ApplyDataTo(count, count, Direction.Bottom);
        }

        /// <summary>
        /// Makes the list <paramref name="count"/> rows long, of which the last (Bottom) or first (Top)
        /// <paramref name="newCount"/> are new. New rows are filled; adding at the top shifts every row, so all are.
        /// </summary>
        public void ApplyDataTo(int count, int newCount, Direction direction)
        {
            count = Math.Max(0, count);
            int kept = Math.Min(Rows.Count, count);
            while (Rows.Count > count) RemoveRow(Rows.Count - 1);
            while (Rows.Count < count) Rows.Add(NewRow());

            int firstToFill = direction == Direction.Top ? 0 : Math.Min(kept, Math.Max(0, count - newCount));
            for (int i = firstToFill; i < count; i++) OnFill?.Invoke(i, Rows[i]);
            Layout();
        }

        /// <summary>Removes every row.</summary>
        public void RecycleAll()
        {
            while (Rows.Count > 0) RemoveRow(Rows.Count - 1);
            Layout();
        }

        private GameObject NewRow()
        {
            GameObject row = Instantiate(Prefab, Content);
            row.SetActive(true);
            return row;
        }

        private void RemoveRow(int index)
        {
            GameObject row = Rows[index];
            Rows.RemoveAt(index);
            if (!row) return;
            row.SetActive(false);
            Destroy(row);
        }

        private void Layout()
        {
            float top = 0f;
            for (int i = 0; i < Rows.Count; i++)
            {
                if (Rows[i] && Rows[i].transform is RectTransform rt) rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, -top);
                top += OnHeight?.Invoke(i) ?? 0;
            }
            if (_content is RectTransform content) content.sizeDelta = new Vector2(content.sizeDelta.x, top);
        }
    }
}
