/*
 * Shows one combat slot's health, shield and optional resource bars. InitializeHpBar picks either
 * the solo layout or the dual layout with a resource bar, and the private properties then send
 * every update to that layout. Set methods take absolute values and fill the bars at once. Instant
 * methods add a delta and fill at once. Update methods add a delta and animate from the previous
 * value in a coroutine. The previous-value fields hold the animation start points. Running out of
 * health hides the bar, and a positive value on an inactive slot revives that slot.
 */
using System.Collections;
using System.Collections.Generic;
using Extensions;
using UnityEngine;
using UnityEngine.UI;

using TMPro;

namespace Gameplay.Combat
{
    public class CombatHpBar : MonoBehaviour
    {
        [SerializeField] private GameObject _soloHpBarParent;
        [SerializeField] private Image _soloHpBar;
        [SerializeField] private Image _soloShieldBar;
        [SerializeField] private TMP_Text _soloCurrHp;
        [SerializeField] private TMP_Text _soloDivHp;
        [SerializeField] private TMP_Text _soloMaxHp;

        [Space]
        [SerializeField] private GameObject _dualHpBarParent;
        [SerializeField] private Image _dualHpBar;
        [SerializeField] private Image _dualShieldBar;
        [SerializeField] private Image _resourceBar;
        [SerializeField] private Slider _resourceBarPaladin;
        [SerializeField] private TMP_Text _dualCurrHp;
        [SerializeField] private TMP_Text _dualDivHp;
        [SerializeField] private TMP_Text _dualMaxHp;
        [SerializeField] private TMP_Text _dualCurrResource;
        [SerializeField] private TMP_Text _dualDivResource;
        [SerializeField] private TMP_Text _dualMaxResource;
        
        /// <summary>
        /// Resource colours chosen by class in SetResource. Indices 0 to 5 are used, so the list
        /// needs at least six entries.
        /// </summary>
        public List<Color> barColors = new();
        
        private CombatSlot _combatSlot;
        /// <summary>
        /// Start points for the lerp coroutines, moved up to the current value once an animation
        /// ends.
        /// </summary>
        private float _prevHp;
        private float _maxHp;
        private float _prevShield;
        private float _currShield;
        private float _maxShield;
        private float _prevResource;
        private float _maxResource;
        
        private bool _hasResource;
        
        public float CurrHp { get; private set; }
        public float CurrResource { get; private set; }
        /// <summary>
        /// Both bar layouts have their own health, shield and text fields, and _hasResource picks
        /// between them.
        /// </summary>
        private Image HpBar => _hasResource ? _dualHpBar : _soloHpBar;
        private Image ShieldBar => _hasResource ? _dualShieldBar : _soloShieldBar;
        private Image ResouceBar => _resourceBar;
        private Slider ResouceBarPaladin => _resourceBarPaladin;
        private TMP_Text HpCurrText => _hasResource ? _dualCurrHp : _soloCurrHp;
        private TMP_Text HpMaxText => _hasResource ? _dualMaxHp : _soloMaxHp;
        private TMP_Text ResourceCurrText => _dualCurrResource;
        private TMP_Text ResourceMaxText => _dualMaxResource;
        
        private void Awake()
        {
            // Both layouts and the paladin slider start hidden until InitializeHpBar and
            // SetResource show the right ones.
            _soloHpBarParent.SetActive(false);
            _dualHpBarParent.SetActive(false);
            _resourceBarPaladin.gameObject.SetActive(false);
        }
        
        /// <summary>
        /// Returns true when the displayed health, shield or, if asked, resource differs from the
        /// given stats. Values are compared exactly.
        /// </summary>
        public bool CheckIncorrectCurrentValues(ActiveStats activeStats, bool checkEnergy)
        {
            return CurrHp != activeStats.currHP || _currShield != activeStats.shieldHP ||
                   (checkEnergy && CurrResource != activeStats.energyPoints);
        }

        public void InitializeHpBar(CombatSlot combatSlot, bool hasResource)
        {
            _combatSlot = combatSlot;
            gameObject.SetActive(true);
            _hasResource = hasResource;
            InitializeHpBars();
        }
        
        /// <summary>
        /// Only the chosen layout is turned on. The other keeps whatever state it already has.
        /// </summary>
        private void InitializeHpBars()
        {
            if (_hasResource)
            {
                _dualHpBarParent.SetActive(_hasResource);
            }
            else
            {
                _soloHpBarParent.SetActive(!_hasResource);
            }
        }

        public void SetHp(float currHp, float maxHp)
        {
            CurrHp = currHp;
            // The previous value takes the unclamped input, while CurrHp is clamped on the next
            // line.
            _prevHp = CurrHp;
            _maxHp = maxHp;

            // For example, currHp 120 with maxHp 100 shows a full bar and the text "100".
            CurrHp = Mathf.Clamp(CurrHp, 0, maxHp);
            HpBar.fillAmount = Mathf.Max(CurrHp / _maxHp, 0);
            SetTextHp();
            
            // At zero health the whole bar object is deactivated, which also stops later UpdateHp
            // calls from animating.
            if (CurrHp <= 0)
            {
                gameObject.SetActive(false);
            }
            
            // The revive check uses the raw currHp argument, not the clamped value.
            if (!_combatSlot.gameObject.activeSelf && currHp > 0)
            {
                _combatSlot.ReviveSlot();
            }
        }
        
        /// <summary>
        /// Adds the delta without clamping, so the bar and text can go past max. It calls
        /// ReviveSlot whenever the result is above zero, without checking whether the slot is
        /// already active.
        /// </summary>
        public void InstantHp(float currHp)
        {
            CurrHp += currHp;
            _prevHp = CurrHp;
            
            HpBar.fillAmount = Mathf.Max(CurrHp / _maxHp, 0);
            SetTextHp();
            
            if (CurrHp > 0)
            {
                _combatSlot.ReviveSlot();
            }
        }
        
        public void UpdateHp(float differenceHp)
        {
            CurrHp += differenceHp;
            CurrHp = Mathf.Clamp(CurrHp, 0, _maxHp);
            
            // CurrHp still changes while the bar is inactive. Only the animation and text are
            // skipped, because StartCoroutine cannot run on an inactive object.
            if (!isActiveAndEnabled) return;
            
            StartCoroutine(LerpHpBar());
            SetTextHp();
        }
        
        public void SetShield(float currShield, float maxShield)
        {
            _currShield = currShield;
            _prevShield = currShield;
            _maxShield = maxShield;

            // Shield fill is measured against max HP, not max shield; for example, 20 shield with
            // 100 max HP fills 0.2 of the bar.
            ShieldBar.fillAmount = Mathf.Max(_currShield/_maxHp, 0);
            SetTextHp();
        }

        public void InstantShield(float currShield)
        {
            _currShield += currShield;
            _prevShield = currShield;

            ShieldBar.fillAmount = Mathf.Max(_currShield/_maxHp, 0);
            SetTextHp();
        }

        public void UpdateShield(float differenceShield)
        {
            _currShield += differenceShield;
            
            if(!isActiveAndEnabled) return;
            
            StartCoroutine(LerpShieldBar());
            SetTextHp();
        }

        public void SetResource(float currResource, float maxResource, string classColor)
        {
            CurrResource = currResource;
            _maxResource = maxResource;
            // Paladins swap the image bar for the slider. This method only ever turns the slider
            // on, so it stays the active target for later resource updates.
            if (classColor == "paladin")
            {
                _resourceBar.gameObject.SetActive(false);
                _resourceBarPaladin.gameObject.SetActive(true);
            }
            
            // "skip" keeps the current colour. Any class not listed, paladin included, gets
            // barColors[0].
            switch (classColor)
            {
                case "barbarian":
                    _resourceBar.color = barColors[1];
                    break;
                case "wizard":
                    _resourceBar.color = barColors[4];
                    break;
                case "druid":
                    _resourceBar.color = barColors[2];
                    break;
                case "rogue":
                    _resourceBar.color = barColors[3];
                    break;
                case "knight":
                    _resourceBar.color = barColors[5];
                    break;
                case "skip":
                    break;     
                default:
                    _resourceBar.color = barColors[0];
                    break;
            }
            
            // Whichever resource control is active gets the ratio; for example, 30 of 60 gives
            // 0.5.
            if (_resourceBarPaladin.gameObject.activeSelf)
            {
                ResouceBarPaladin.value = Mathf.Max(CurrResource / _maxResource, 0);
            }
            else
            {
                ResouceBar.fillAmount = Mathf.Max(CurrResource / _maxResource, 0);
            }
            
            SetTextResource();
        }
        
        public void InstantResource(float currResource)
        {
            CurrResource += currResource;
            _prevResource = CurrResource;
            
            if (_resourceBarPaladin.gameObject.activeSelf)
            {
                ResouceBarPaladin.value = Mathf.Max(CurrResource / _maxResource, 0);
            }
            else
            {
                ResouceBar.fillAmount = Mathf.Max(CurrResource / _maxResource, 0);
            }
            
            SetTextResource();
        }

        public void UpdateResource(float diferenceResource)
        {
            CurrResource += diferenceResource;

            // Resource is capped at max but not at zero; the text stays at zero or above through
            // SetTextResource.
            if (CurrResource > _maxResource)
            {
                CurrResource = _maxResource;
            }
            
            StartCoroutine(LerpResourceBar());
            SetTextResource();
        }
        
        private void SetTextHp()
        {
            // Health is rounded up and never shown below zero, with any shield added after it; for
            // example, 42.3 health and 10 shield show "43 (10)", with the shield part passed
            // through AddColor in white.
            HpCurrText.text = Mathf.Max(0, Mathf.Ceil(CurrHp)) + (_currShield > 0 ? (" (" + _currShield + ")").AddColor(Color.white) : "");
            HpMaxText.text = string.Format("{0}", Mathf.Ceil(_maxHp));
        }
        
        private IEnumerator LerpHpBar()
        {
            var time = 0f;
            // When nothing changed, the lerp is skipped and only the previous value is updated.
            if (_prevHp != CurrHp)
            {
                while (time < 0.5f)
                {
                    // Time grows by deltaTime/0.4 until it reaches 0.5, so the lerp lasts about
                    // 0.2 seconds. Its parameter time/0.5 runs from 0 to 1, about 12 frames at 60
                    // fps.
                    time += Time.deltaTime / 0.4f;
                    HpBar.fillAmount = Mathf.Lerp(_prevHp /_maxHp, CurrHp/ _maxHp, time / 0.5f);
                    yield return new WaitForEndOfFrame();
                }
                // Ends on the exact target in case the last lerp step overshot, capped at a full
                // bar.
                HpBar.fillAmount = Mathf.Min(CurrHp / _maxHp, 1);
            }
            yield return null;
            _prevHp = CurrHp;
        }

        private IEnumerator LerpShieldBar()
        {
            var time = 0f;

            while (time < 0.5f)
            {
                // Growing by deltaTime/0.2 up to 0.5 makes the shield animation take about 0.1
                // seconds. Unlike health, it runs even when the value did not change.
                time += Time.deltaTime / 0.2f;
                ShieldBar.fillAmount = Mathf.Lerp(_prevShield / _maxHp, _currShield / _maxHp,
                    time / 0.5f);

                yield return null;
            }

            ShieldBar.fillAmount = Mathf.Max(_currShield / _maxHp, 0);
            _prevShield = _currShield;
        }
        
        private void SetTextResource()
        {
            ResourceCurrText.text = string.Format("{0}", Mathf.Max(0, Mathf.Ceil(CurrResource)));
            ResourceMaxText.text = string.Format("{0}", Mathf.Ceil(_maxResource));
        }

        private IEnumerator LerpResourceBar()
        {
            var time = 0f;
            if (_prevResource != CurrResource)
            {
                while (time < 0.5f)
                {
                    // The same timing as the shield, about 0.1 seconds, applied to whichever
                    // resource control is active.
                    time += Time.deltaTime / 0.2f;
                    if (_resourceBarPaladin.gameObject.activeSelf)
                    {
                        ResouceBarPaladin.value =
                            Mathf.Lerp(_prevResource / _maxResource, CurrResource / _maxResource,
                                time / 0.5f);
                    }
                    else
                    {
                        ResouceBar.fillAmount =
                            Mathf.Lerp(_prevResource / _maxResource, CurrResource / _maxResource,
                                time / 0.5f);
                    }
                    yield return new WaitForEndOfFrame();
                }
            }
            
            // The final value is written even when no lerp ran, so the bar always ends on the
            // current resource.
            if (_resourceBarPaladin.gameObject.activeSelf)
            {
                ResouceBarPaladin.value = Mathf.Max(CurrResource / _maxResource, 0);
            }
            else
            {
                ResouceBar.fillAmount = Mathf.Max(CurrResource / _maxResource, 0);
            }
            _prevResource = CurrResource;
        }
    }
}
