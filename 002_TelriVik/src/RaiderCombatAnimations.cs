/*
 * Builds a raider's combat look from separately downloaded layers: the avatar's hair, face and
 * body textures plus the dress, main-hand and helmet item textures. SetUp starts the avatar and
 * item downloads, marks empty slots as already downloaded, and starts a coroutine that waits for
 * every download flag. The coroutine then slices each texture into one static sprite and four
 * attack-movement frames per layer. _bodyPartsProcessed records all seven layers, and
 * AllPartsProcessed becomes true once every one is marked. Clear must run before SetUp, because it
 * allocates the arrays the coroutine fills.
 */
using System.Collections;
using System.Collections.Generic;
using TelriVik.Core;
using TelriVik.GameConstants;
using TelriVik.GameServices;
using UnityEngine;

public class RaiderCombatAnimations : CombatAnimations
{
    /// <summary>
    /// Helmet mask sprites; one is chosen by matching its name, minus the MASK_ARMOR_ prefix,
    /// against the end of the helmet's internal name.
    /// </summary>
    [SerializeField] private List<Sprite> hairMask = new List<Sprite>();
    
    private ParticipantView _raider;
    private Sprite[] _raiderPortrait;
    private Sprite[] _staticSprites;
    private Sprite[][] _attackMovementAnimationSprites;

    private Texture2D _dressTexture;
    private Texture2D _mainHandTexture;
    private Texture2D _helmetTexture;
    private Texture2D _hairMaskTexture;

    /// <summary>
    /// Index order: 0 hair, 1 face, 2 body, 3 dress, 4 main hand, 5 helmet, 6 hair mask.
    /// </summary>
    private bool[] _bodyPartsProcessed;

    /// <summary>
    /// Each of these is set by a download callback, or directly in SetUp for an empty slot; the
    /// coroutine waits until all three are true.
    /// </summary>
    private bool _dressTextureDownloaded;
    private bool _mainHandTextureDownloaded;
    private bool _helmetTextureDownloaded;

    #region Getters

    public Sprite[] RaiderPortrait => _raiderPortrait;
    public Sprite[] StaticSprites => _staticSprites;
    public Sprite[][] AttackMovementAnimationSprites => _attackMovementAnimationSprites;

    #endregion

    /// <summary>
    /// The array is null until Clear has run, so an uncleared component never reports ready.
    /// </summary>
    public override bool AllPartsProcessed()
    {
        if (_bodyPartsProcessed == null)
        {
            return false;
        }

        foreach (bool part in _bodyPartsProcessed)
            if (!part)
                return false;

        return true;
    }

    public override void Clear()
    {
        // Seven layers with four attack frames each; textures and flags are reset so a reused
        // component waits for fresh downloads.
        _staticSprites = new Sprite[7];
        _attackMovementAnimationSprites = new Sprite[7][];

        _bodyPartsProcessed = new bool[7];

        _dressTexture = null;
        _dressTextureDownloaded = false;
        _mainHandTexture = null;
        _helmetTexture = null;
        _mainHandTextureDownloaded = false;
        _helmetTextureDownloaded = false;

        for (var i = 0; i < 7; i++)
            _attackMovementAnimationSprites[i] = new Sprite[4];
    }

    public override void SetUp(ParticipantView participant, bool friendly)
    {
        _raider = participant;

        // The avatar fetches its own textures, and the coroutine polls AllTexturesDownloaded to
        // know when they are in.
        _raider.avatar.DownloadTextures(this);

        // An empty slot gets its flag set at once; otherwise the coroutine's wait loop would never
        // end.
        if (HasDress())
            DownloadItemTextures(ESlot.Dress, participant.GetEquippedItemInSlotInternalName(ESlot.Dress));
        else
            _dressTextureDownloaded = true;

        if (HasMainHand())
            DownloadItemTextures(ESlot.Main_Hand, participant.GetEquippedItemInSlotInternalName(ESlot.Main_Hand));
        else
            _mainHandTextureDownloaded = true;

        if (HasHelmet())
            DownloadItemTextures(ESlot.Helmet, participant.GetEquippedItemInSlotInternalName(ESlot.Helmet));
        else
            _helmetTextureDownloaded = true;

        // Started last, after all downloads are requested and the hair mask has been chosen
        // synchronously in DownloadItemTextures.
        StartCoroutine(CreateCombatAnimationsSprites(friendly));
    }

    public bool HasDress()
    {
        return _raider.HasSlotEquipped(ESlot.Dress);
    }

    public bool HasMainHand()
    {
        return _raider.HasSlotEquipped(ESlot.Main_Hand);
    }

    public bool HasHelmet()
    {
        return _raider.HasSlotEquipped(ESlot.Helmet);
    }
    
    //creates all the Combat Sprites for this raider
    private IEnumerator CreateCombatAnimationsSprites(bool friendly)
    {
        // Polls once per frame with no time limit, so a download whose callback never runs keeps
        // the coroutine waiting.
        while (!_raider.avatar.AllTexturesDownloaded() ||
               !_dressTextureDownloaded ||
               !_mainHandTextureDownloaded ||
               !_helmetTextureDownloaded
               ) 
            yield return null;

        ProcessBodyPart(_raider.avatar.HairTexture, 0, friendly); //Hair
        ProcessBodyPart(_raider.avatar.FaceTexture, 1, friendly); //Face
        ProcessBodyPart(_raider.avatar.BodyTexture, 2, friendly); //Body

        // An unequipped slot is marked done without slicing, because no texture was fetched for
        // it.
        if (_raider.HasSlotEquipped(ESlot.Dress))
            ProcessBodyPart(_dressTexture, 3, friendly); //Dress
        else
            _bodyPartsProcessed[3] = true;
        
        if (_raider.HasSlotEquipped(ESlot.Main_Hand))
            ProcessBodyPart(_mainHandTexture, 4, friendly); //MainHand
        else
            _bodyPartsProcessed[4] = true;

        if (_raider.HasSlotEquipped(ESlot.Helmet))
        {
            // The hair mask layer uses the mask chosen when the helmet download started.
            ProcessBodyPart(_helmetTexture, 5, friendly); //Helmet
            ProcessBodyPart(_hairMaskTexture, 6, friendly);
        }
        else
        {
            _bodyPartsProcessed[5] = true;
            _bodyPartsProcessed[6] = true;
        }
        
        // Built last; the portrait has no flag, so it does not affect AllPartsProcessed.
        ProcessPortrait(_raider.avatar.FaceTexture, _raider.avatar.HairTexture);
    }

    //Downloads item textures to added together with raider body later on
    private void DownloadItemTextures(ESlot slotType, string itemInternalName)
    {
        // Each case requests its texture asynchronously; the callback stores it and sets the
        // matching flag, and the coroutine proceeds only once all three flags are set.
        switch (slotType)
        {
            case ESlot.Dress:
                
                ServiceLocator.Get<AssetsLoader>().GetAssetTexture($"{AssetsConstants.Dress}{itemInternalName}.png",
                    tex =>
                    {
                        _dressTexture = tex;
                        _dressTextureDownloaded = true;
                    });
                
                break;
            case ESlot.Main_Hand:
                
                ServiceLocator.Get<AssetsLoader>().GetAssetTexture($"{AssetsConstants.Weapon}{itemInternalName}.png",
                    tex =>
                    {
                        _mainHandTexture = tex;
                        _mainHandTextureDownloaded = true;
                    });
                
                break;
            case ESlot.Helmet:
                
                ServiceLocator.Get<AssetsLoader>().GetAssetTexture($"{AssetsConstants.Helmet}{itemInternalName}.png",
                    tex =>
                    {
                        _helmetTexture = tex;
                        _helmetTextureDownloaded = true;
                    });

                // Cleared first so the check after the loop can tell whether any mask matched.
                _hairMaskTexture = null;
                foreach (Sprite maskSprite in hairMask)
                {
                    string parsedSpriteName = maskSprite.name.Replace("MASK_ARMOR_", "");
                    // Example: MASK_ARMOR_IRON_CAP becomes IRON_CAP, and KNIGHT_IRON_CAP ends with
                    // it, so that mask matches. The length test is strict, so an item named
                    // exactly IRON_CAP does not match.
                    if (itemInternalName.Length > parsedSpriteName.Length)
                    {
                        string currentItemName = itemInternalName.Substring(itemInternalName.Length - parsedSpriteName.Length);
                        if(currentItemName == parsedSpriteName)
                        {
                            _hairMaskTexture = maskSprite.texture;
                            break;
                        }
                    }
                }
                
                // Runs after the loop, so the blank helmet mask is used only when no match was found
                // above.
                if (_hairMaskTexture == null)
                    _hairMaskTexture = hairMask.Find(sprite => sprite.name == "MASK_HELMET_BLANK").texture;
                
                break;
        }
    }

    private void ProcessBodyPart(Texture2D tex, int part, bool friendly)
    {
        tex.filterMode = FilterMode.Point;

        // The frames are 24×32 on row y 96 for friendly units and y 32 otherwise; the static pose
        // is at x 24, and the attack frames are at x 0, 24, 48 and 72.
        Rect tempRect = new Rect(new Vector2(0, friendly ? 96 : 32), new Vector2(24, 32));

        tempRect.x = 24;
        // If anything inside the try throws, a warning is logged and this layer's flag stays
        // false, so AllPartsProcessed keeps returning false.
        try
        {
            _staticSprites[part] = Sprite.Create(tex, tempRect, new Vector2(0.5f, 0.5f), 50);

            for (int i = 0; i < 4; i++)
            {
                tempRect.x = 24 * i;

                _attackMovementAnimationSprites[part][i] = Sprite.Create(tex, tempRect, new Vector2(0.5f, 0.5f), 50);
            }
            _bodyPartsProcessed[part] = true;
        }
        catch
        {
            Debug.LogWarning("Could not create sprite from texture: " + tex, this);
        }
    }

    private void ProcessPortrait(Texture2D faceTex, Texture2D hairTex)
    {
        _raiderPortrait = new Sprite[2];

        // Face and hair come from the same cell at (24, 32) whatever the facing; index 0 holds the
        // face and 1 the hair.
        Rect tempRect = new Rect(new Vector2(24, 32), new Vector2(24, 32));

        tempRect.x = 24;
        _raiderPortrait[0] = Sprite.Create(faceTex, tempRect, new Vector2(0.5f, 0.5f), 50);
        _raiderPortrait[1] = Sprite.Create(hairTex, tempRect, new Vector2(0.5f, 0.5f), 50);
    }
    
    /// <summary>
    /// Uses a fixed 64×64 frame instead of _characterData, which this class's SetUp does not fill.
    /// </summary>
    protected override void ProcessTransformAnimation(Texture2D tex)
    {
        if (tex == null)
        {
            // A null texture marks the component processed and keeps the current frames; a success
            // leaves _processed as it was.
            _processed = true;
            return;
        }

        tex.filterMode = FilterMode.Point;
        _transformedSprites = new Sprite[tex.width / 64]; // working off the assumption that width is 64

        // Integer division: a 320-pixel-wide sheet gives 5 frames at x 0, 64, 128, 192 and 256,
        // and leftover pixels are dropped.
        Rect tempRect = new Rect(Vector2.zero, new Vector2(64, 64));
        for (int i = 0; i < _transformedSprites.Length; i++)
        {
            tempRect.x = 64 * i;
            _transformedSprites[i] = Sprite.Create(tex, tempRect, new Vector2(0.5f, 0.5f), 50);
        }

        _referencedSprites = _transformedSprites;
        SpriteChange();
    }
}
