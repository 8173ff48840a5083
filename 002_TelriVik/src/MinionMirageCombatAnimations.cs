/*
 * Gives a summoned mirage minion the layered look of the raider that summoned it. SetUp finds the
 * combat slot whose participant combat id equals the mirage's summoner id, takes that
 * RaiderParticipant's static and attack-movement sprite arrays, and shows the static layers. Seven
 * layers are tracked in _bodyPartsProcessed (hair, face, body, dress, main hand, helmet, hair
 * mask), and AllPartsProcessed is true only when every flag is set. Clear must run before SetUp,
 * because Clear allocates the flag array that SetUp writes into. The slicing and item-download
 * helpers follow the same layout as RaiderCombatAnimations, but read the mirage's own avatar and
 * equipment.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TelriVik.Core;
using TelriVik.GameConstants;
using TelriVik.GameServices;
using Gameplay.Combat;
using UnityEngine;

public class MinionMirageCombatAnimations : CombatAnimations
{
    /// <summary>
    /// Helmet mask sprites; their names, with the MASK_ARMOR_ prefix removed, are compared against
    /// the end of the helmet's internal name.
    /// </summary>
    [SerializeField] private List<Sprite> hairMask = new List<Sprite>();

    private ParticipantView _mirage;
    private Sprite[] _raiderPortrait;
    private Sprite[] _staticSprites;
    private Sprite[][] _attackMovementAnimationSprites;

    private Texture2D _dressTexture;
    private Texture2D _mainHandTexture;
    private Texture2D _helmetTexture;
    private Texture2D _hairMaskTexture;

    /// <summary>
    /// One flag per layer, index 0 to 6; it stays null until Clear runs, and while it is null
    /// AllPartsProcessed returns false.
    /// </summary>
    private bool[] _bodyPartsProcessed;

    /// <summary>
    /// Set by the download callbacks in DownloadItemTextures.
    /// </summary>
    private bool _dressTextureDownloaded;
    private bool _mainHandTextureDownloaded;
    private bool _helmetTextureDownloaded;

    #region Getters

    public Sprite[] RaiderPortrait => _raiderPortrait;
    public Sprite[] StaticSprites => _staticSprites;
    public Sprite[][] AttackMovementAnimationSprites => _attackMovementAnimationSprites;

    #endregion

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
        // Seven layers, each given four attack-movement frames.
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
        _mirage = participant;

        // FirstOrDefault gives null when no slot's participant has the summoner's combat id; that
        // case is logged and SetUp stops.
        var summoner = CombatManager.Instance.CombatSlots.GetAllCombatSlots().FirstOrDefault(cSlot => cSlot.CombatParticipant.Participant.combatId == _mirage.summonerId);

        if (summoner == null)
        {
            Debug.LogWarning("Summoned mirage minion has no found summoner - " + _mirage.summonerId, this);

            return;
        }

        try
        {
            // If the summoner is not a RaiderParticipant, the as-cast gives null and the call
            // throws; the catch turns that into a warning.
            _staticSprites = (summoner.CombatParticipant as RaiderParticipant).GetStaticSprites();
            _attackMovementAnimationSprites = (summoner.CombatParticipant as RaiderParticipant).GetAttackMovementSprites();
            // Only layers the summoner already built, or layers of empty slots, are marked done, so
            // AllPartsProcessed stays false until all seven are settled.
            for (int i = 0; i < _staticSprites.Length; i++)
            {
                // Index 3 is dress, 4 is main hand, and 5 and 6 are helmet and hair mask; these
                // count as settled when the mirage has nothing in that slot, even without a
                // sprite.
                if (_staticSprites[i] != null || (i == 3 && !HasDress()) || (i == 4 && !HasMainHand()) || (i >= 5 && !HasHelmet()))
                {
                    _bodyPartsProcessed[i] = true;
                }
            }
        }
        catch
        {
            Debug.LogWarning("summoner " + _mirage.summonerId + "is not type raider");
            return;
        }

        // Reached only when the copy succeeded; both early returns leave _referencedSprites
        // unchanged.
        _referencedSprites = _staticSprites;
    }

    /// <summary>
    /// These checks read the mirage's own equipment, not the summoner's.
    /// </summary>
    public bool HasDress()
    {
        return _mirage.HasSlotEquipped(ESlot.Dress);
    }

    public bool HasMainHand()
    {
        return _mirage.HasSlotEquipped(ESlot.Main_Hand);
    }

    public bool HasHelmet()
    {
        return _mirage.HasSlotEquipped(ESlot.Helmet);
    }

    //creates all the Combat Sprites for this raider
    private IEnumerator CreateCombatAnimationsSprites(bool friendly)
    {
        // Waits a single frame and then slices; unlike the raider version, it does not poll any
        // download flags.
        yield return null;

        ProcessBodyPart(_mirage.avatar.HairTexture, 0, friendly); //Hair
        ProcessBodyPart(_mirage.avatar.FaceTexture, 1, friendly); //Face
        ProcessBodyPart(_mirage.avatar.BodyTexture, 2, friendly); //Body

        // An unequipped slot is marked done directly, since it has no texture to slice.
        if (_mirage.HasSlotEquipped(ESlot.Dress))
            ProcessBodyPart(_dressTexture, 3, friendly); //Dress
        else
            _bodyPartsProcessed[3] = true;

        if (_mirage.HasSlotEquipped(ESlot.Main_Hand))
            ProcessBodyPart(_mainHandTexture, 4, friendly); //MainHand
        else
            _bodyPartsProcessed[4] = true;

        if (_mirage.HasSlotEquipped(ESlot.Helmet))
        {
            ProcessBodyPart(_helmetTexture, 5, friendly); //Helmet
            // Index 6 holds the hair mask layer, and it is sliced only when a helmet is worn.
            ProcessBodyPart(_hairMaskTexture, 6, friendly);
        }
        else
        {
            _bodyPartsProcessed[5] = true;
            _bodyPartsProcessed[6] = true;
        }
        
        ProcessPortrait(_mirage.avatar.FaceTexture, _mirage.avatar.HairTexture);
    }

    //Downloads item textures to added together with raider body later on
    private void DownloadItemTextures(ESlot slotType, string itemInternalName)
    {
        switch (slotType)
        {
            case ESlot.Dress:
                
                // The texture request is asynchronous; the callback stores the texture and sets
                // the matching flag.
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

                foreach (Sprite maskSprite in hairMask)
                {
                    // Example: MASK_ARMOR_IRON_CAP becomes IRON_CAP, and the item KNIGHT_IRON_CAP
                    // is longer and ends with it, so that mask is picked.
                    string parsedSpriteName = maskSprite.name.Replace("MASK_ARMOR_", "");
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

                _hairMaskTexture = hairMask.Find(sprite => sprite.name == "MASK_HELMET_BLANK").texture;
                
                break;
        }
    }

    private void ProcessBodyPart(Texture2D tex, int part, bool friendly)
    {
        tex.filterMode = FilterMode.Point;

        // Each frame is 24×32; the row starts at y 96 for friendly units and at y 32 otherwise,
        // counted from the texture's bottom edge as Unity does.
        Rect tempRect = new Rect(new Vector2(0, friendly ? 96 : 32), new Vector2(24, 32));

        // The static pose is the second column, at x 24.
        tempRect.x = 24;
        _staticSprites[part] = Sprite.Create(tex, tempRect, new Vector2(0.5f, 0.5f), 50);

        for (int i = 0; i < 4; i++)
        {
            // The four attack frames are the columns at x 0, 24, 48 and 72 of the same row.
            tempRect.x = 24 * i;

            _attackMovementAnimationSprites[part][i] = Sprite.Create(tex, tempRect, new Vector2(0.5f, 0.5f), 50);
        }

        // The flag is set only after all five sprites for this layer exist.
        _bodyPartsProcessed[part] = true;
    }

    private void ProcessPortrait(Texture2D faceTex, Texture2D hairTex)
    {
        _raiderPortrait = new Sprite[2];

        // Face and hair are cut from the same 24×32 cell at (24, 32) whatever the facing; index 0
        // holds the face and 1 the hair.
        Rect tempRect = new Rect(new Vector2(24, 32), new Vector2(24, 32));

        tempRect.x = 24;
        _raiderPortrait[0] = Sprite.Create(faceTex, tempRect, new Vector2(0.5f, 0.5f), 50);
        _raiderPortrait[1] = Sprite.Create(hairTex, tempRect, new Vector2(0.5f, 0.5f), 50);
    }
}
