/*
 * Shows one combat effect as an icon with a remaining-turns number sprite and a stack count. A
 * square hides itself in Awake and becomes visible when Activate or ActivateEffect sets its icon
 * from the combat actions' lookup. Both go through SetSprite, which also refreshes the counters.
 * SetEffect updates only the turns display.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using TelriVik.GameServices;

public class CombatSceneEffectsSquare : MonoBehaviour
{
    public bool firstTurn = true;
    [SerializeField] private Image _effectImage;
    [SerializeField] private TextMeshProUGUI _stacksAmount;
    /// <summary>
    /// Number sprites are indexed by value minus one, so index 0 shows 1.
    /// </summary>
    [SerializeField] private Sprite[] _numebersAmount;
    [SerializeField] private Image _numbersImage;
    private ChangeView _currentChange;
    private EffectView _effectView;
    [SerializeField] private TooltipImage _tooltipImage;
    public Sprite buffSpr;
    public Sprite debuffSpr;
    public Image effectColorImg;
    public EffectView EffectView { get { return _effectView; }
        set { _effectView = value; } }

    void Awake()
    {
        Deactivate();
    }

    public void SetTooltip(string tooltip)
    {
        Debug.Log(_effectView.type.ToLower());
        _tooltipImage.SetTooltip(tooltip);
    }

    public void Activate(ChangeView change)
    {
        _currentChange = change;
        SetSprite(GameManager.Combat.CombatActions.GetCombatIcon(change.effect.type), change.effect);
    }

    public void ActivateEffect(EffectView effect)
    {
        SetSprite(GameManager.Combat.CombatActions.GetCombatIcon(effect.type), effect);
    }

    private void SetTurns(EffectView effect)
    {
        // Interaction-limited effects hide the turn number. Others show their remaining turns.
        if(effect.interactionsRemaining != null)
            _numbersImage.enabled = false;
        else
        {
            Debug.Log(effect.turnsRemaining.ToString());
            UpdateAmountNumbers(effect);
        }

        // The stacks label appears only for more than one stack: 3 shows "3", while 1 or null
        // hides it.
        if(effect.stacks != null && effect.stacks > 1)
        {
            _stacksAmount.text = effect.stacks.ToString();
            _stacksAmount.enabled = true;
        }
        else
            _stacksAmount.enabled = false;

    }

    private void Deactivate()
    {
        _currentChange = null;
        _effectImage.sprite = null;
        _effectImage.enabled = false;
        gameObject.SetActive(false);
    }

    private void SetSprite(Sprite sprite, EffectView effect)
    {
        _effectImage.sprite = sprite;
        SetTurns(effect);
        _effectImage.enabled = true;
        gameObject.SetActive(true);
    }

    public void SetEffect(EffectView effect)
    {
        if(effect.turnsRemaining != null)
        {
            UpdateAmountNumbers(effect);
        }
        else
            _numbersImage.enabled = false;
    }

    void UpdateAmountNumbers(EffectView effect)
    {
        // A missing turn count reads as 0. A value of 0 or below leaves the number image
        // unchanged. 4 turns selects _numebersAmount[3], so the array must hold a sprite for the
        // largest turn count shown.
        int numberToShow = effect.turnsRemaining.GetValueOrDefault();
        if(numberToShow > 0)
        {
            Sprite numberSprite = _numebersAmount[numberToShow - 1];
            _numbersImage.sprite = numberSprite;
            _numbersImage.enabled = true;
        }
    }

    public void SetColor(bool buff)
    {
        effectColorImg.sprite = buff ? buffSpr : debuffSpr;
    }
}
