/*
 * Builds a layered character from per-part sprite sheets and shows it on world SpriteRenderers, or
 * on UI Images when inCanvas is set. Awake allocates one texture slot and sixteen sprite slots per
 * renderer, plus one extra slot. SetCharacter toggles the dress, weapon and helmet layers from the
 * equipped items, then loads each part's texture and slices it into 24×32 frames. A part whose
 * texture is the 8×8 placeholder is downloaded first and sliced in the callback, so slicing can
 * finish after the call returns. SwapSprites then shows one frame index on every layer and on the
 * hair mask.
 */
using System;
using System.Collections.Generic;
using Mewlist.MassiveClouds.Rounded2DTiles;
using UnityEngine;
using UnityEngine.Sprites;
using UnityEngine.UI;
using TelriVik.Data;

[Serializable]
public class CharacterSpriteManager : MonoBehaviour
{
    /// <summary>
    /// Every sheet is sliced into frames 24 pixels wide and 32 tall.
    /// </summary>
    [SerializeField] private static Vector2Int _widthAndHeight = new Vector2Int(24, 32);
    /// <summary>
    /// inCanvas decides which array Awake sizes from and which one SwapSprites writes to.
    /// SetCharacter and EnableSprites instead choose by whether _renderers is empty.
    /// </summary>
    public bool inCanvas;
    [SerializeField] private Image[] _ImgRenderers;
    [SerializeField] private SpriteRenderer[] _renderers;
    [SerializeField] private Image _hairImageMask;
    [SerializeField] private SpriteMask _hairMask;
    public List<Sprite> hairMaskSprites = new List<Sprite> { };
    /// <summary>
    /// Slots by part: 0 hair, 1 face, 2 body, 3 dress, 4 weapon, 5 helmet, and 6 the hair-mask
    /// texture chosen for the helmet.
    /// </summary>
    private Texture2D[] _spriteSheet;
    /// <summary>
    /// Indexed as [part][frame], with the same part slots as _spriteSheet.
    /// </summary>
    private Sprite[][] _sprites;
    private int _tilesetWidth;

    private void Awake()
    {
        if (inCanvas)
            _spriteSheet = new Texture2D[_ImgRenderers.Length + 1];
        else
            _spriteSheet = new Texture2D[_renderers.Length + 1];
        // The extra slot holds the hair mask. With six renderers it is slot 6, which is what the
        // Length == 7 checks in SwapSprites expect.
        _sprites = new Sprite[(inCanvas ? _ImgRenderers.Length : _renderers.Length) + 1][];
        for (var i = 0; i < _sprites.Length; i++)
        {
            // Sixteen frames per part, matching the slicing loop in SetSprites and the four
            // directions of four frames in CharacterInfo.
            _sprites[i] = new Sprite[16];
        }
    }

    public void SetCharacter(LoadedRaider raiderData)
    {
        // Layer 3 is the dress. World renderers are used when any are assigned, otherwise the UI
        // images.
        if (raiderData.GetEquippedItem(ESlot.Dress) != null)
        {
            if(_renderers.Length != 0)
                _renderers[3].gameObject.SetActive(true);
            else
                _ImgRenderers[3].gameObject.SetActive(true);
        }
        else
        {
            if(_renderers.Length != 0)
                _renderers[3].gameObject.SetActive(false);
            else
                _ImgRenderers[3].gameObject.SetActive(false);
        }

        if (raiderData.GetEquippedItem(ESlot.Main_Hand) != null)
        {
            if(_renderers.Length != 0)
                _renderers[4].gameObject.SetActive(true);
            else
                _ImgRenderers[4].gameObject.SetActive(true);
        }
        else
        {
            if(_renderers.Length != 0)
                _renderers[4].gameObject.SetActive(false);
            else
                _ImgRenderers[4].gameObject.SetActive(false);
        }

        // With a helmet, layer 5 is shown and the hair is clipped to the mask: in the world the
        // hair renderer 0 draws only inside the SpriteMask, and in the UI the hair image mask is
        // enabled. Without a helmet the clipping is turned off, so the full hair shows.
        if (raiderData.GetEquippedItem(ESlot.Helmet) != null)
        {
            if (_renderers.Length != 0)
            {
                _renderers[5].gameObject.SetActive(true);
                _renderers[0].maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
            }
            else
            {
                _ImgRenderers[5].gameObject.SetActive(true);
                _hairImageMask.enabled = true;
            }
        }
        else
        {
            if (_renderers.Length != 0)
            {
                _renderers[5].gameObject.SetActive(false);
                _renderers[0].maskInteraction = SpriteMaskInteraction.None;
            }
            else
            {
                _ImgRenderers[5].gameObject.SetActive(false);
                _hairImageMask.enabled = false;
            }
        }

        // Textures are loaded after visibility is set, so hidden layers still get their sprites
        // ready.
        SetSpriteSheetTextures(raiderData);
    }

    public void DisableSprites(LoadedRaider raiderData)
    {
        // raiderData is not used here. Every layer in both arrays is hidden, while EnableSprites
        // turns back on only layers 3 to 5.
        foreach (var renderer in _ImgRenderers)
        {
            renderer.gameObject.SetActive(false);
        }

        foreach (var renderer in _renderers)
        {
            renderer.gameObject.SetActive(false);
        }
    }
    
    /// <summary>
    /// Uses the same visibility rules as SetCharacter but does not reload textures. Here the mask
    /// interaction is set on the hair renderer at index 0.
    /// </summary>
    public void EnableSprites(LoadedRaider raiderData)
    {
        if (raiderData.GetEquippedItem(ESlot.Dress) != null)
        {
            if(_renderers.Length != 0)
                _renderers[3].gameObject.SetActive(true);       //renderers del personaje
            else
                _ImgRenderers[3].gameObject.SetActive(true);    //renderers de la ui
        }
        else
        {
            if(_renderers.Length != 0)
                _renderers[3].gameObject.SetActive(false);
            else
                _ImgRenderers[3].gameObject.SetActive(false);
        }

        if (raiderData.GetEquippedItem(ESlot.Main_Hand) != null)
        {
            if(_renderers.Length != 0)
                _renderers[4].gameObject.SetActive(true);
            else
                _ImgRenderers[4].gameObject.SetActive(true);
        }
        else
        {
            if(_renderers.Length != 0)
                _renderers[4].gameObject.SetActive(false);
            else
                _ImgRenderers[4].gameObject.SetActive(false);
        }

        if (raiderData.GetEquippedItem(ESlot.Helmet) != null)
        {
            if (_renderers.Length != 0)
            {
                _renderers[5].gameObject.SetActive(true);
                _renderers[0].maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
            }
            else
            {
                _ImgRenderers[5].gameObject.SetActive(true);
                _hairImageMask.enabled = true;
            }
        }
        else
        {
            if (_renderers.Length != 0)
            {
                _renderers[5].gameObject.SetActive(false);
                _renderers[0].maskInteraction = SpriteMaskInteraction.None;
            }
            else
            {
                _ImgRenderers[5].gameObject.SetActive(false);
                _hairImageMask.enabled = false;
            }
        }
    }
    
    public void SetMaterial(Material material)
    {
        // Only world renderers get the material; UI images are left as they are.
        for (var index = 0; index < _renderers.Length; index++)
        {
            _renderers[index].material = material;
        }
    }

    private void SetSpriteSheetTextures(LoadedRaider raiderData)
    {
        // A null raider loads nothing and leaves the current sprites as they are.
        if (raiderData == null)
            return;
        try
        {
            // A Unity object tests false when null or destroyed, so a part with no texture is
            // skipped.
            if (raiderData.raiderData.avatar.HairTexture)
            {
                // An 8×8 texture counts as not yet downloaded. The download's callback slices the
                // part once the real texture has arrived.
                if (CheckDefaultTexture(raiderData.raiderData.avatar.HairTexture))
                {
                    raiderData.raiderData.avatar.DownloadTextures(() =>
                    {
                        SetSprites(0, raiderData.raiderData.avatar.HairTexture);
                    }, true);
                }
                else
                {
                    SetSprites(0, raiderData.raiderData.avatar.HairTexture);
                }
            }
            
            // This line runs whichever branch was taken above. An empty slot is skipped.
            if (_spriteSheet[0])
                _spriteSheet[0].filterMode = FilterMode.Point;

            if (raiderData.raiderData.avatar.FaceTexture)
            {
                if (CheckDefaultTexture(raiderData.raiderData.avatar.FaceTexture))
                {
                    raiderData.raiderData.avatar.DownloadTextures(() =>
                        {
                            SetSprites(1, raiderData.raiderData.avatar.FaceTexture);
                        },
                        true);
                }
                else
                    SetSprites(1, raiderData.raiderData.avatar.FaceTexture);
            }

            if (_spriteSheet[1])
                _spriteSheet[1].filterMode = FilterMode.Point;

            if (raiderData.raiderData.avatar.BodyTexture)
            {
                if (CheckDefaultTexture(raiderData.raiderData.avatar.BodyTexture))
                {
                    raiderData.raiderData.avatar.DownloadTextures(() =>
                        {
                            SetSprites(2, raiderData.raiderData.avatar.BodyTexture);
                        },
                        true);
                }
                else
                    SetSprites(2, raiderData.raiderData.avatar.BodyTexture);
            }

            if (_spriteSheet[2])
                _spriteSheet[2].filterMode = FilterMode.Point;

            // Dress, weapon and helmet each come from their equipped item and are downloaded per
            // item, in the same way as the avatar parts.
            var dress = raiderData.GetEquippedItem(ESlot.Dress);
            if (dress != null)
            {
                if (CheckDefaultTexture(dress.texture))
                {
                    dress.DownloadItemTextures(() =>
                    {
                        SetSprites(3, dress.texture);
                    },false, true);
                }
                else
                {
                    SetSprites(3, dress.texture);
                }
            }

            var weap = raiderData.GetEquippedItem(ESlot.Main_Hand);
            if (weap != null)
            {
                if (CheckDefaultTexture(weap.texture))
                {
                    weap.DownloadItemTextures(() =>
                    {
                        SetSprites(4, weap.texture);
                    },false, true);
                }
                else
                {
                    SetSprites(4, weap.texture);
                }
            }

            var helm = raiderData.GetEquippedItem(ESlot.Helmet);
            if (helm != null)
            {
                string helmetInternalName = helm?.internalName;
                
                // The mask slot is cleared first, so a previous helmet's mask never carries over.
                _spriteSheet[6] = null;
                foreach (Sprite i in hairMaskSprites)
                {
                    // A mask matches when its name, with "MASK_ARMOR_" removed, is a strict suffix
                    // of the helmet's internal name. For example, mask "MASK_ARMOR_HELM" gives
                    // "HELM", and a helmet named "IRON_HELM" is longer and ends in "HELM", so it
                    // matches. No break follows a match, so the last matching sprite in the list
                    // wins.
                    string maskInternalName = i.name.Replace("MASK_ARMOR_", "");
                    if (helmetInternalName.Length > maskInternalName.Length && helmetInternalName.Substring(helmetInternalName.Length - maskInternalName.Length) == maskInternalName)
                    {
                        _spriteSheet[6] = i.texture;
                    }
                }
                
                if (!_spriteSheet[6])
                {
                    // With no suffix match, the sprite named "MASK_HELMET_BLANK" is used. If that
                    // sprite is absent, Find returns null, the texture access throws, and the
                    // catch below handles it.
                    _spriteSheet[6] = hairMaskSprites.Find(sprite => sprite.name == "MASK_HELMET_BLANK").texture;
                }
                
                // The mask must be in place before slot 5 is sliced, because slicing the helmet
                // also slices slot 6 from this texture.
                _spriteSheet[6].filterMode = FilterMode.Point;
                    
                if (CheckDefaultTexture(helm.texture))
                {
                    helm.DownloadItemTextures(()=>
                    {
                        SetSprites(5, helm.texture);
                    },false, true);
                }
                else
                {
                    SetSprites(5, helm.texture);
                }
            }
        }
        catch (Exception e)
        {
            // Any exception is logged and a full avatar texture download is requested. Its
            // callback is null, so nothing is re-sliced when it completes.
            Debug.LogError(e);
            raiderData.raiderData.avatar.DownloadTextures(null, true);
        }
    }

    private bool CheckDefaultTexture(Texture2D tex)
    {
        // Null is not treated as a placeholder, so SetSprites receives it and only clears the
        // slot.
        if (tex == null)
            return false;

        // Only exactly 8×8 counts. For example, a 96×128 sheet is sliced at once.
        return tex.height == 8 && tex.width == 8;
    }

    private void SetSprites(int index, Texture2D tex)
    {
        // The texture is stored before the null check, so a null clears the slot's texture but
        // keeps its previously sliced sprites.
        _spriteSheet[index] = tex;
           
        if (_spriteSheet[index] == null)
            return;
           
        _spriteSheet[index].filterMode = FilterMode.Point;
           
        // The column count comes from the hair sheet's width for every part (or this sheet's while
        // the hair is not loaded), so all sheets must share that width. For example, a sheet 96
        // pixels wide gives 4 columns.
        _tilesetWidth = (_spriteSheet[0] ? _spriteSheet[0] : _spriteSheet[index]).width / _widthAndHeight.x;
        for (var sIndex = 0; sIndex < 16; sIndex++)
        {
            // Row and column come from SpriteHelper, given the frame index and the column count.
            var (row, column) = SpriteHelper.GetRowAndColumnWithIndex(sIndex, _tilesetWidth);
            // Texture coordinates start at the bottom left, so row 0 is the top strip: y = height
            // - 32 - row·32. For example, row 1 of a 128-pixel-tall sheet starts at y = 64.
            // Sprites are centred and use 32 pixels per unit.
            _sprites[index][sIndex] = Sprite.Create(_spriteSheet[index],
                new Rect(column * _widthAndHeight.x,
                    _spriteSheet[index].height - _widthAndHeight.y - row * _widthAndHeight.y,
                    _widthAndHeight.x, _widthAndHeight.y), new Vector2(0.5f, 0.5f), 32);
            // Slot 6 is sliced on the same grid as the helmet, so the hair mask stays
            // frame-aligned with it.
            if (index == 5)
            {
                _sprites[6][sIndex] = Sprite.Create(_spriteSheet[6],
                    new Rect(column * _widthAndHeight.x,
                        _spriteSheet[6].height - _widthAndHeight.y - row * _widthAndHeight.y,
                        _widthAndHeight.x, _widthAndHeight.y), new Vector2(0.5f, 0.5f), 32);
            }
        }
    }

    public void SwapSprites(int index)
    {
        if (_sprites.Length > 0)
        {
            if (inCanvas)
            {
                for (var i = 0; i < _ImgRenderers.Length; i++)
                {
                    // A frame that was never sliced is skipped, so that part keeps its current
                    // sprite. index must be in 0 to 15.
                    if (_sprites[i][index])
                        _ImgRenderers[i].sprite = _sprites[i][index];
                }
                // A length of 7 means six renderers, so the hair mask shows the same frame as the
                // layers.
                if (_sprites.Length == 7) 
                    _hairImageMask.sprite = _sprites[6][index];
            }
            else
            {
                for (var i = 0; i < _renderers.Length; i++)
                {
                    if (_sprites[i][index])
                        _renderers[i].sprite = _sprites[i][index];
                }
                if (_sprites.Length == 7) 
                    _hairMask.sprite = _sprites[6][index];
            }
        }
    }

    /// <summary>
    /// Sets a single part's frame without checking that the frame was sliced.
    /// </summary>
    private void SwapSprite(int index, int part)
    {
        if (inCanvas)
            _ImgRenderers[part].sprite = _sprites[part][index];
        else
            _renderers[part].sprite = _sprites[part][index];
    }

    public void HideWeapon(bool hide)
    {
        // Only the world weapon renderer is affected. Order -1 draws it below renderers with
        // higher order in the same sorting layer, and 5 draws it above those with lower order.
        if (hide)
            _renderers[4].sortingOrder = -1;
        else
            _renderers[4].sortingOrder = 5;
    }
}
