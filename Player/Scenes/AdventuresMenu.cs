using UnityEngine;

namespace TelriVik.Player
{
    /// <summary>Main menu part: the "Adventures" preset (MissionsManager: dungeons, party raids, auto-runs, duels) (built by the [dungeon] work).</summary>
    public static class AdventuresMenu
    {
        public static void Add(BasicMenuScalerManager menus, RaiderSelectorManager selector, Transform canvas, Transform prefabs)
        {
        }
    }
}
