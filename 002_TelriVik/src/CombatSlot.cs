/*
 * Hosts one combat participant in the fight scene, together with its HP bar, buff and debuff bars,
 * and a world-space canvas that holds the target button. A prefab is chosen by participant type
 * and instantiated as a child. CreateCombatParticipant has to run before ActivateSlot,
 * CheckCurrentEffects or the canvas coroutine, because each of them dereferences
 * _combatParticipant. Whenever the current fight raises OnFinishPlayerTurn, the slot re-reads its
 * effects from the dungeon's current response and splits them into the two bars by the buff trait.
 * ClearSlot restores the canvas position and button size that Awake captured.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Extensions;
using TelriVik.GameServices;
using DG.Tweening;
using Enums;
using Gameplay.Combat;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CombatSlot : MonoBehaviour
{
    public CombatParticipant CombatParticipant => this._combatParticipant;
    public CombatHpBar SlotHp => _hpBar;

    [SerializeField]
    private CombatParticipant _combatParticipantMonsterPrefab;

    [SerializeField]
    private CombatParticipant _combatParticipantMobPrefab;

    [SerializeField]
    private CombatParticipant _combatParticipantRaiderPrefab;

    [SerializeField]
    private CombatParticipant _combatParticipantMinionPrefab;

    [SerializeField]
    private CombatParticipant _combatParticipantMirageMinionPrefab;

    [Space(10f), SerializeField]
    private Canvas _slotCanvas;

    [SerializeField]
    private Button _targetButton;

    [SerializeField]
    private Image _targetArrowSprite;

    [SerializeField]
    private Image _autoCastCircleSprite;

    [SerializeField]
    private Image _floorEffect;

    [SerializeField]
    private Image _turnIndicatorImage;

    [SerializeField]
    private CombatHpBar _hpBar;

    [SerializeField]
    private CombatSceneEffectBar _buffsBar;

    [SerializeField]
    private CombatSceneEffectBar _debuffsBar;

    private CombatParticipant _combatParticipant;

    /// <summary>
    /// Captured in Awake and written back by ClearSlot, so each new participant starts from the
    /// same layout before PlaceCanvasHeight resizes it.
    /// </summary>
    private Vector3 _defaultSlotCanvasPosition = Vector3.zero;

    private Vector2 _defaultTargetButtonSizeDelta = Vector2.zero;

    private bool _canvasSetUp = false;

    /// <summary>
    /// Rebuilt by CheckCurrentEffects, which can set _allEffects to null when the participant is
    /// not found in either party.
    /// </summary>
    private List<EffectView> _allEffects = new List<EffectView>();
    private List<EffectView> _allBuffs = new List<EffectView>();
    private List<EffectView> _allDebuffs = new List<EffectView>();

    /// <summary>
    /// Reads the HP bar, not the participant's stats, so the result is only meaningful after
    /// ActivateSlot has pushed HP into the bar.
    /// </summary>
    public bool IsAlive => _hpBar.CurrHp > 0;
    /// <summary>
    /// Uses Unity's overloaded bool conversion, so a participant that has been destroyed also
    /// counts as empty.
    /// </summary>
    public bool IsEmpty => !_combatParticipant;

    private void Awake()
    {
        this._defaultSlotCanvasPosition = this._slotCanvas.transform.localPosition;
        this._defaultTargetButtonSizeDelta = this._targetButton.gameObject.GetComponent<RectTransform>().sizeDelta;
    }

    public bool SlotReady()
    {
        return _combatParticipant.IsReady();
    }

    /// <summary>
    /// Steps run in this order: instantiate, set up, start sprite downloads, subscribe to turn end,
    /// then position the canvas once a sprite has actually been assigned, so the bounds measure the
    /// real sprite.
    /// </summary>
    public void CreateCombatParticipant(ParticipantView participant, bool friendly)
    {
        InstantiateCorrectPrefab(participant);
        
        _combatParticipant.SetUp(participant, friendly);
        _combatParticipant.DownloadAllSprites(participant);

        CombatManager.Instance.CurrentFight.OnFinishPlayerTurn += CheckCurrentEffects;
        StartPlaceCanvasHeight(() => _combatParticipant.ParticipantSpriteRenderer.sprite != null);
    }

    /// <summary>
    /// Removing listeners first means repeated calls leave exactly one click handler, which passes
    /// this slot to the slot selector.
    /// </summary>
    public void InitializeSlot(Camera eventCamera)
    {
        this._slotCanvas.worldCamera = eventCamera;
        this._targetButton.onClick.RemoveAllListeners();
        this.SetAutoCastTargetState(false);
        this.SetPossibleTargetState(false);
        this._targetButton.onClick.AddListener(() => CombatManager.Instance.CombatSlots.SelectCombatSlot.Invoke(this));
    }

    /// <summary>
    /// Copies current and max HP and shield from the participant's active stats into the bar.
    /// </summary>
    public void ActivateSlot(bool hasResource)
    {
        _hpBar.InitializeHpBar(this, hasResource);
        
        _hpBar.SetHp(this.CombatParticipant.Participant.activeStats.currHP, this.CombatParticipant.Participant.activeStats.maxHP);
        _hpBar.SetShield( this.CombatParticipant.Participant.activeStats.shieldHP, this.CombatParticipant.Participant.activeStats.maxShieldHP);
    }

    /// <summary>
    /// With shouldDestroy the field is nulled before Destroy, so IsEmpty is true at once even
    /// though Unity destroys the object later in the frame. Otherwise the participant is only
    /// hidden, so ReviveSlot can show it again.
    /// </summary>
    public void ClearSlot(bool shouldDestroy = true)
    {
        _allBuffs?.Clear();
        _allDebuffs?.Clear();
        _allEffects?.Clear();

        if (shouldDestroy)
        {
            GameObject temp = this._combatParticipant.gameObject;
            this._combatParticipant = null;
            Destroy(temp);
            _hpBar.gameObject.SetActive(false);            
        }
        else
        {
            _combatParticipant.gameObject.SetActive(false);
        }
        
        _slotCanvas.transform.localPosition = _defaultSlotCanvasPosition;
        _targetButton.gameObject.GetComponent<RectTransform>().sizeDelta = _defaultTargetButtonSizeDelta;
    }
    
    public void ReviveSlot()
    {
        this.gameObject.SetActive(true);
        _combatParticipant.gameObject.SetActive(true);
        _combatParticipant.PlayIdleAnimation();
    }

    /// <summary>
    /// A minion with subType "mirage" gets the mirage prefab. Only the minion branch registers the
    /// participant with the combat log here.
    /// </summary>
    private void InstantiateCorrectPrefab(ParticipantView participant)
    {
        GameObject prefab = null;
        var type = participant.type.ToEnum<EParticipantType>();

        switch (type)
        {
            case EParticipantType.raider:
                prefab = _combatParticipantRaiderPrefab.gameObject;
                break;
            case EParticipantType.monster:
                prefab = _combatParticipantMonsterPrefab.gameObject;
                break;
            case EParticipantType.mob:
                prefab = _combatParticipantMobPrefab.gameObject;
                break;
            case EParticipantType.minion:
                prefab = participant.subType.Equals("mirage") ? _combatParticipantMirageMinionPrefab.gameObject : _combatParticipantMinionPrefab.gameObject;
                CombatManager.Instance.CombatLog.AddParticipantToDict(participant.combatId, participant.name, participant.type.Equals(EParticipantType.raider.ToString()));
                break;
            default:
                Debug.LogError(participant.type + " is not controlled by the CombatSlot");
                break;
        }

        _combatParticipant = Instantiate(prefab, this.transform).GetComponent<CombatParticipant>();
    }

    /// <summary>
    /// Routes a single effect change by trait: anything without the buff trait goes to the debuff
    /// bar.
    /// </summary>
    public void UpdateEffect(ChangeView change)
    {
        if (change.effect.traits.Contains(ETraits.buff.ToString()))
        {
            _buffsBar.EffectChange(change);
        } 
        else
        {
            _debuffsBar.EffectChange(change);
        }
    }

    /// <summary>
    /// Clears both lists before re-sorting. If the lookup returns null, both lists stay empty and
    /// the bars are not updated.
    /// </summary>
    public void CheckCurrentEffects()
    {
        _allEffects = GetSlotParticipantEffects();
        
        _allBuffs.Clear();
        _allDebuffs.Clear();

        if (_allEffects != null)
        {
            foreach (EffectView effectView in _allEffects)
            {
                if (effectView.traits.Contains(ETraits.buff.ToString()))
                {
                    _allBuffs.Add(effectView);
                }
                else
                {
                    _allDebuffs.Add(effectView);
                }
            }

            _buffsBar.UpdateEffects(_allBuffs);
            _debuffsBar.UpdateEffects(_allDebuffs);
        }
    }

    public void SetAutoCastTargetState(bool state)
    {
        this._autoCastCircleSprite.gameObject.SetActive(state);
    }

    /// <summary>
    /// The button and arrow are shown or hidden together. The arrow turns green when
    /// shouldChangeColor is set and resets to white otherwise.
    /// </summary>
    public void SetPossibleTargetState( bool state, bool shouldChangeColor = false)
    {
        this._targetButton.gameObject.SetActive(state);
        this._targetArrowSprite.gameObject.SetActive(state);
        this._targetArrowSprite.color = shouldChangeColor ? Color.green : Color.white;
    }

    /// <summary>
    /// Magenta marks an autocast floor effect, white any other.
    /// </summary>
    public void SetFloorEffect(bool state, bool isAutocast = false)
    {
        this._floorEffect.gameObject.SetActive(state);
        this._floorEffect.color = isAutocast ? Color.magenta : Color.white;
    }

    /// <summary>
    /// A dead or empty slot gets an empty list. Otherwise the combatId is matched first in party1,
    /// then in party2, and null is returned if neither party contains it.
    /// </summary>
    private List<EffectView> GetSlotParticipantEffects()
    {
        if (!IsAlive || IsEmpty)
        {
            return new List<EffectView>();
        }
        
        List<ParticipantView> allCombatants = GameManager.Dungeon.CurrentResponse.eventData.party1;

        foreach (ParticipantView participantView in allCombatants)
        {
            if (participantView.combatId.Equals(_combatParticipant.Participant.combatId))
            {
                return participantView.effects;
            }
        }

        List<ParticipantView> monsterList = GameManager.Dungeon.CurrentResponse.eventData?.party2;

        if (monsterList != null)
        {
            foreach (ParticipantView participantView in monsterList)
            {
                if (participantView.combatId.Equals(_combatParticipant.Participant.combatId))
                {
                    return participantView.effects;
                }
            }
        }

        return null;
    }

    public void EnableTurnIndicator(bool enabled)
    {
        _turnIndicatorImage.enabled = enabled;
    }

    /// <summary>
    /// With a null predicate the coroutine has no yield, so StartCoroutine runs the whole placement
    /// synchronously before returning.
    /// </summary>
    public void StartPlaceCanvasHeight(Func<bool> waitToExecutePositioningCallBack = null)
    {
        StartCoroutine(PlaceCanvasHeight(waitToExecutePositioningCallBack));
    }

    public RectTransform GetCanvasRectTransform()
    {
        return this._slotCanvas.GetComponent<RectTransform>();
    }

    /// <summary>
    /// The canvas is placed at the top edge of the sprite. The button width is the sprite bounds
    /// width converted to canvas-local units. The height is 1 + (size.y − 0.64) × 3.125; for
    /// example, size.y 0.64 gives 1 and size.y 1.28 gives 1 + 0.64 × 3.125 = 3.
    /// </summary>
    private IEnumerator PlaceCanvasHeight(Func<bool> waitToExecutePositioningCallBack)
    {
        _canvasSetUp = false;

        if (waitToExecutePositioningCallBack != null)
        {
            yield return new WaitUntil(waitToExecutePositioningCallBack);
        }

        //Configure the combat slot canvas size and position
        var sizePosAux = _combatParticipant.ParticipantSpriteRenderer.bounds.center;
        // Keeps the horizontal and depth centre of the bounds but lifts y to the top of the
        // sprite, so the canvas sits above the participant.
        sizePosAux.y = _combatParticipant.ParticipantSpriteRenderer.bounds.max.y;
        this._slotCanvas.transform.position = sizePosAux;
        
        RectTransform rectTransform = _targetButton.gameObject.GetComponent<RectTransform>();
        //Configure the button size
        rectTransform.sizeDelta = new Vector2(Mathf.Abs(_slotCanvas.transform.worldToLocalMatrix.MultiplyPoint3x4(_combatParticipant.ParticipantSpriteRenderer.bounds.max).x - _slotCanvas.transform.worldToLocalMatrix.MultiplyPoint3x4(_combatParticipant.ParticipantSpriteRenderer.bounds.min).x ), 
            1 + ((_combatParticipant.ParticipantSpriteRenderer.size.y - 0.64f) * 3.125f));
        
    }
}
