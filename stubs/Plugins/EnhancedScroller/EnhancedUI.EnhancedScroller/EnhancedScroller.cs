// Stand-in for EnhancedScroller (EnhancedUI.EnhancedScroller): the scroller, only what the game calls.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EnhancedUI.EnhancedScroller
{
    /// <summary>
    /// A vertical list of row views. There is no virtualisation: ReloadData builds a view for every row, under a child
    /// named "Container", so all rows exist as objects in the scene. Scroll positions are in the same units as the
    /// row sizes the delegate gives (0 = top).
    /// </summary>
    public class EnhancedScroller : MonoBehaviour
    {
        public enum CellViewPositionEnum
        {
            Before,
            After,
        }

        private List<EnhancedScrollerCellView> _activeCellViews;
        private List<float> _cellSizes;

        private IEnhancedScrollerDelegate _delegate;
        private bool _reloadPending;

        /// <summary>Setting it reloads the rows on the next frame, unless ReloadData runs before then.</summary>
        public IEnhancedScrollerDelegate Delegate
        {
            get => _delegate;
            set
            {
                _delegate = value;
                _reloadPending = true;
            }
        }

        private void Update()
        {
            if (_reloadPending) ReloadData();
        }

        public float ScrollPosition { get; private set; }

        private List<EnhancedScrollerCellView> ActiveCellViews => _activeCellViews ??= new List<EnhancedScrollerCellView>();
        private List<float> CellSizes => _cellSizes ??= new List<float>();

        private Transform Container
        {
            get
            {
                Transform container = transform.Find("Container");
                if (container != null) return container;
                var go = new GameObject("Container");
                if (transform is RectTransform) go.AddComponent<RectTransform>();
                go.transform.SetParent(transform, false);
                return go.transform;
            }
        }

        // How far the list can scroll: the rows' total size less what the scroller's own rect shows.
        private float ScrollSize
        {
            get
            {
                float total = 0f;
                foreach (float size in CellSizes) total += size;
                float viewport = transform is RectTransform rt ? rt.rect.height : 0f;
                return Math.Max(0f, total - viewport);
            }
        }

        /// <summary>
        /// Destroys the current row views and builds one per row the delegate counts, then scrolls to
        /// <paramref name="scrollPositionFactor"/> (0 = top, 1 = bottom).
        /// </summary>
        public void ReloadData(float scrollPositionFactor = 0f)
        {
            _reloadPending = false;
            foreach (EnhancedScrollerCellView view in ActiveCellViews)
            {
                if (!view) continue;
                view.gameObject.SetActive(false);
                Destroy(view.gameObject);
            }
            ActiveCellViews.Clear();
            CellSizes.Clear();

            int count = Delegate?.GetNumberOfCells(this) ?? 0;
            for (int i = 0; i < count; i++) CellSizes.Add(Delegate.GetCellViewSize(this, i));

            Transform container = Container;
            float offset = 0f;
            for (int i = 0; i < count; i++)
            {
                EnhancedScrollerCellView view = Delegate.GetCellView(this, i, i);
                view.dataIndex = i;
                view.cellIndex = i;
                view.name = "Cell " + i;
                if (view.transform.parent != container) view.transform.SetParent(container, false);
                view.transform.SetAsLastSibling();
                if (view.transform is RectTransform rt) rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, -offset);
                offset += CellSizes[i];
                ActiveCellViews.Add(view);
            }

            SetScrollPositionImmediately(scrollPositionFactor * ScrollSize);
        }

        /// <summary>A new copy of <paramref name="cellPrefab"/>, active, under the scroller's container.</summary>
        public EnhancedScrollerCellView GetCellView(EnhancedScrollerCellView cellPrefab)
        {
            EnhancedScrollerCellView view = Instantiate(cellPrefab, Container);
            view.gameObject.SetActive(true);
            return view;
        }

        public void RefreshActiveCellViews()
        {
            foreach (EnhancedScrollerCellView view in ActiveCellViews.ToArray())
            {
                if (view) view.RefreshCellView();
            }
        }

        /// <summary>The scroll position that puts the top (Before) or the bottom (After) of a row at the top.</summary>
        public float GetScrollPositionForDataIndex(int dataIndex, CellViewPositionEnum insertPosition)
        {
            int end = Math.Min(dataIndex + (insertPosition == CellViewPositionEnum.After ? 1 : 0), CellSizes.Count);
            float position = 0f;
            for (int i = 0; i < end; i++) position += CellSizes[i];
            return position;
        }

        public void SetScrollPositionImmediately(float scrollPosition)
        {
            ScrollPosition = Math.Max(0f, Math.Min(scrollPosition, ScrollSize));
            if (transform.Find("Container") is RectTransform container)
            {
                container.anchoredPosition = new Vector2(container.anchoredPosition.x, ScrollPosition);
            }
        }
    }
}
