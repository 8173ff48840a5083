using UnityEngine;

namespace TelriVik.Player
{
    /// <summary>Main menu part: the stash (StashManager) and its opening from the main menu (built by the [inventory] work).</summary>
    public static class StashMenu
    {
        public static void Add(BasicMenuScalerManager menus, RaiderSelectorManager selector, Transform canvas, Transform prefabs)
        {
        }
    }
}
