using UnityEngine;
using static TelriVik.Player.SceneData;

namespace TelriVik.Player
{
    /// <summary>The raider menu's inventory tab: InventoryMenuManager and what it shows (completed by the [inventory] work).</summary>
    public static class InventoryTab
    {
        public static InventoryMenuManager Build(Transform tabCanvas, InventoryManager manager, Transform prefabs)
        {
            return Child<InventoryMenuManager>(tabCanvas, "InventoryMenu");
        }
    }
}
