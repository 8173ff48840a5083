// Stand-in for EnhancedScroller (EnhancedUI.EnhancedScroller): the base of a row view.
using UnityEngine;

namespace EnhancedUI.EnhancedScroller
{
    public class EnhancedScrollerCellView : MonoBehaviour
    {
        // Set by the scroller when it lays the row out.
        [System.NonSerialized] public int dataIndex;
        [System.NonSerialized] public int cellIndex;

        /// <summary>Called by EnhancedScroller.RefreshActiveCellViews on each row it shows.</summary>
        public virtual void RefreshCellView() { }
    }
}
