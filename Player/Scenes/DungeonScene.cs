using Gameplay.Dungeons;
using Gameplay.Raiders;
using TelriVik.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.Tilemaps;
using static TelriVik.Player.SceneData;

namespace TelriVik.Player
{
    /// <summary>
    /// The Dungeon scene: one floor of a run. DungeonGenerator builds the floor, TileDrawer paints it on the tilemap (whose
    /// composite collider outlines the walls, and TilemapShadowCaster2D casts shadows from them), the raider walks to the
    /// stairs carrying a flickering torch (Light2D with LightIntensityVariation); on the last floor the NPC, the enemy
    /// and the dialog play out before the next event.
    /// </summary>
    public static class DungeonScene
    {
        public static void Build()
        {
            Transform prefabs = Prefabs();

            // The floor: a tilemap whose walls make a composite collider, and the shadow casters built from its outline.
            var grid = Child(null, "Grid");
            var tilemapObject = Child(grid.transform, "Tilemap", typeof(Tilemap), typeof(CompositeCollider2D));
            var caster = Child<ShadowCaster2D>(prefabs, "ShadowCaster");
            caster.gameObject.SetActive(false);
            tilemapObject.AddComponent<TilemapShadowCaster2D>()
                .Set("_tilemapCollider", tilemapObject.GetComponent<CompositeCollider2D>())
                .Set("_selfShadows", true)
                .Set("_shadowCasterPrefab", caster.gameObject)
                .Set("_maxConcurrentGenerations", 16);
            var drawer = Child<TileDrawer>(grid.transform, "TileDrawer").Set("_tilemap", tilemapObject.GetComponent<Tilemap>());

            // The raider: its paper doll (hair, face, body, dress, main hand, helmet, and the hair mask), animator and torch.
            var raider = Child(prefabs, "Raider", typeof(CharacterSpriteManager), typeof(CharacterAnimator), typeof(Raider));
            string[] layers = { "Hair", "Face", "Body", "Dress", "MainHand", "Helmet" };
            raider.GetComponent<CharacterSpriteManager>()
                .Set("_renderers", System.Array.ConvertAll(layers, l => Child<SpriteRenderer>(raider.transform, l)))
                .Set("_hairMask", Child<SpriteMask>(raider.transform, "HairMask"));
            raider.GetComponent<Raider>().Set("_characterAnimator", raider.GetComponent<CharacterAnimator>());
            var torch = Child(raider.transform, "Torch", typeof(Light2D), typeof(SpriteRenderer));
            torch.GetComponent<Light2D>().intensity = 1.2f;
            torch.GetComponent<Light2D>().pointLightOuterRadius = 6f;
            torch.GetComponent<Light2D>().color = new Color(1f, 0.78f, 0.5f);
            torch.AddComponent<LightIntensityVariation>().Set("_variation", 0.2f).Set("_frequency", 8f);

            var camera = Child<Camera>(prefabs, "RaiderCamera");

            // The enemy that walks up to the raider on the last floor: its walk sheets and the renderer both scripts drive.
            var dungeonEnemy = Child(prefabs, "DungeonEnemy", typeof(DungeonEnemy), typeof(DungeonEnemyMovement));
            var enemyRenderer = Child<SpriteRenderer>(dungeonEnemy.transform, "Sprite");
            dungeonEnemy.GetComponent<DungeonEnemy>().Set("_enemyRenderer", enemyRenderer);
            dungeonEnemy.GetComponent<DungeonEnemyMovement>()
                .Set("_enemyRenderer", enemyRenderer)
                .Set("_dungeonEnemy", dungeonEnemy.GetComponent<DungeonEnemy>());

            // The monster standing at the end of the last floor, and the NPC actor.
            var monster = Child<DungeonMonsterAnimations>(prefabs, "Monster");
            monster.Set("_monsterSpriteRenderer", Child<SpriteRenderer>(monster.transform, "Sprite"));
            var actor = Child<EndOfRoomActor>(prefabs, "EndOfRoomActor");
            actor.Set("_actorRenderer", Child<SpriteRenderer>(actor.transform, "Sprite"));

            // The floor's dialog box.
            Transform canvas = Canvas();
            var dialog = Child<DungeonDialog>(canvas, "DungeonDialog");
            var panel = Child(dialog.transform, "Panel", typeof(RectTransform));
            dialog.Set("_dialogPanel", panel).Set("_dialogText", Child<TextMeshProUGUI>(panel.transform, "Text"));
            panel.SetActive(false);

            Child<DungeonGenerator>(null, "DungeonGenerator")
                .Set("_tileDrawer", drawer)
                .Set("_raiderPrefab", raider)
                .Set("_raiderCameraPrefab", camera.gameObject)
                .Set("_dungeonEnemyPrefab", dungeonEnemy)
                .Set("_enemyPrefab", monster.gameObject)
                .Set("_endOfRoomActorPrefab", actor.gameObject)
                .Set("_dungeonDialog", dialog);
        }
    }
}
