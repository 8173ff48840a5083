/*
 * Builds walking animation frames for a dungeon enemy from direction-specific sprite sheets
 * fetched through AssetsLoader. GenerateMovementSprites picks the sheets by name, hides the
 * renderer and sets a counter of pending downloads. Each download callback slices its texture into
 * one direction array and decrements the counter, so EnemySpritesProcessed turns true once all
 * three have arrived. DungeonEnemyMovement reads the arrays through the public properties.
 */
using TelriVik.Core;
using TelriVik.GameServices;
using UnityEngine;

public class DungeonEnemy : MonoBehaviour
{
    Sprite[] _upSprites, _downSprites, _leftSprites, _rightSprites;

    /// <summary>
    /// Number of sheet downloads still pending, where 0 means ready. It is not reset for an
    /// unrecognised name, so it keeps its previous value.
    /// </summary>
    int _enemySpriteProcessRemaining;

    public Sprite[] UpSprites { get { return _upSprites; } }
    public Sprite[] DownSprites { get { return _downSprites; } }
    public Sprite[] LeftSprites { get { return _leftSprites; } }
    public Sprite[] RightSprites { get { return _rightSprites; } }


    [SerializeField]
    private SpriteRenderer _enemyRenderer;

    private class TemporalEnemyDimensions
    {
        public Vector3 ActorScale { get; }

        public int ActorFrames { get; }

        public float XFrameDimension { get; }

        public float YFrameDimension { get; }

        public TemporalEnemyDimensions(Vector3 actorScale, int actorFrames, 
                                        float xFrameDimension, float yFrameDimension) 
        {
            ActorScale = actorScale;
            ActorFrames = actorFrames;
            XFrameDimension = xFrameDimension;
            YFrameDimension = yFrameDimension;
        }
    }

    public bool EnemySpritesProcessed() => _enemySpriteProcessRemaining == 0;


    /// <summary>
    /// Generates 3 arrays to make the enemy sprite move
    /// </summary>
    /// <param name="name">Monster name. Spells for sprites to generate</param>
    public void GenerateMovementSprites(string name)
    {
        //Hides the renderer while the sprites are not yet loaded
        _enemyRenderer.enabled = false;
        
        TemporalEnemyDimensions enemyDimensions;

        Debug.Log("Move sprites for " +  name);
        // Both known enemies request up, down and right sheets only; the left array stays null,
        // and the movement code flips the right frames instead.
        switch (name)
        {
            case "Olgo":
                // The counter is set before the requests start, so even a callback that runs at
                // once finds 3 to count down from.
                _enemySpriteProcessRemaining = 3;
                // Ogre sheets hold 8 frames of 64 by 64 pixels, drawn at 1.5 times scale.
                enemyDimensions = new TemporalEnemyDimensions(new Vector3(1.5f, 1.5f, 1), 8, 64, 64);
                ServiceLocator.Get<AssetsLoader>().GetAssetTexture("mobs/sprite_sheets/move/ogre/MOB_MOTHER_OGRE_WALK_N.png", (tex) => 
                {
                    OnSpriteDownloaded(tex, ref _upSprites, enemyDimensions);
                });
                ServiceLocator.Get<AssetsLoader>().GetAssetTexture("mobs/sprite_sheets/move/ogre/MOB_MOTHER_OGRE_WALK_S.png", (tex) =>
                {
                    OnSpriteDownloaded(tex, ref _downSprites, enemyDimensions);
                });
                ServiceLocator.Get<AssetsLoader>().GetAssetTexture("mobs/sprite_sheets/move/ogre/MOB_MOTHER_OGRE_WALK.png", (tex) =>
                {
                    OnSpriteDownloaded(tex, ref _rightSprites, enemyDimensions);
                });
                break;
            case "Wolf":
                _enemySpriteProcessRemaining = 3;
                // Wolf sheets hold 6 frames of the same 64-pixel size.
                enemyDimensions = new TemporalEnemyDimensions(new Vector3(1.5f, 1.5f, 1), 6, 64, 64);
                ServiceLocator.Get<AssetsLoader>().GetAssetTexture("mobs/sprite_sheets/move/WOLF/MOB_WOLF_WALK_N.png", (tex) =>
                {
                    OnSpriteDownloaded(tex, ref _upSprites, enemyDimensions);
                });
                ServiceLocator.Get<AssetsLoader>().GetAssetTexture("mobs/sprite_sheets/move/WOLF/MOB_WOLF_WALK_S.png", (tex) =>
                {
                    OnSpriteDownloaded(tex, ref _downSprites, enemyDimensions);
                });
                ServiceLocator.Get<AssetsLoader>().GetAssetTexture("mobs/sprite_sheets/move/WOLF/MOB_WOLF_WALK_E.png", (tex) =>
                {
                    OnSpriteDownloaded(tex, ref _rightSprites, enemyDimensions);
                });
                break;
            default:
                Debug.Log("No Sprites for explore " + name);
                break;
        }
    }

    /// <summary>
    /// Writes through ref into the field named by the calling lambda, so each callback fills its
    /// own direction array. Every callback also reapplies the same scale to the renderer.
    /// </summary>
    void OnSpriteDownloaded(Texture2D enemyTex, ref Sprite[] spriteArray, 
                                TemporalEnemyDimensions enemyDimensions)
    {
        _enemyRenderer.transform.localScale = enemyDimensions.ActorScale;

        spriteArray = new Sprite[enemyDimensions.ActorFrames];
        for (int i = 0; i < spriteArray.Length; i++)
        {
            // Frames are read left to right along the bottom row: frame i starts at x = 64 * i, so
            // the 8-frame ogre strip spans 512 pixels.
            spriteArray[i] = Sprite.Create
            (
               enemyTex,
                 new Rect(enemyDimensions.XFrameDimension * i, 0, enemyDimensions.XFrameDimension, enemyDimensions.YFrameDimension),
               new Vector2(.5f, .5f),
               50f
            );
        }
        _enemySpriteProcessRemaining--;
    }
}
