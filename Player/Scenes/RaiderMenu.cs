using UnityEngine;

namespace TelriVik.Player
{
    /// <summary>Main menu part: the "Raider" preset (InventoryManager and its tabs), opened from the raider selector (built by the [raider-menu] work).</summary>
    public static class RaiderMenu
    {
        public static void Add(BasicMenuScalerManager menus, RaiderSelectorManager selector, Transform canvas, Transform prefabs)
        {
        }
    }
}
