/*
 * Registers each scene of the build under a name, paired with the method that builds it: the two
 * boot scenes first, then one per ESceneID value. Builder turns an id into its scene's static
 * Build method.
 */
using System;
using UnityEngine.SceneManagement;

namespace TelriVik.Player
{
    /// <summary>The build's scene list: the initialization scene first, then the persistent managers, then one scene per ESceneID.</summary>
    public static class Scenes
    {
        public static void RegisterAll()
        {
            SceneManager.RegisterScene("Initialization", BootScenes.Initialization);
            SceneManager.RegisterScene("PersistentManagers", BootScenes.PersistentManagers);
            // Enum.GetValues yields every declared value, so a scene's registered name is its
            // value's text, for example "Forge" for ESceneID.Forge; None is skipped.
            foreach (Enums.ESceneID id in Enum.GetValues(typeof(Enums.ESceneID)))
            {
                if (id != Enums.ESceneID.None) SceneManager.RegisterScene(id.ToString(), Builder(id));
            }
        }

        private static Action Builder(Enums.ESceneID id)
        {
            switch (id)
            {
                case Enums.ESceneID.Login: return LoginScene.Build;
                case Enums.ESceneID.MainMenu: return MainMenuScene.Build;
                case Enums.ESceneID.Dungeon: return DungeonScene.Build;
                case Enums.ESceneID.Combat: return CombatScene.Build;
                case Enums.ESceneID.DungeonCompleted: return DungeonCompletedScene.Build;
                case Enums.ESceneID.TradeHome: return TradeHomeScene.Build;
                case Enums.ESceneID.TradeCreation: return TradeCreationScene.Build;
                case Enums.ESceneID.GemReveal: return GemRevealScene.Build;
                case Enums.ESceneID.Socketing: return SocketingScene.Build;
                case Enums.ESceneID.Forge: return ForgeScene.Build;
                case Enums.ESceneID.Laz: return LazScene.Build;
                // A value with no case here makes RegisterAll throw, so each new ESceneID needs
                // its Build method added to this switch.
                default: throw new ArgumentException($"no scene for {id}");
            }
        }
    }
}
