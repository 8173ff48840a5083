/*
 * Base for floating combat popups that are pooled through IPoolObject. Subclasses fill in the
 * content in SetUpUI and call Reveal. The manager places the popup with Initialize and combines
 * Move and Fade into one sequence. Both tweens last activationDuration, so they end together. The
 * number popup flag adds random horizontal jitter, a z shift and a sideways drift.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;

public class ActivatedBattleUI : MonoBehaviour, IPoolObject
{
    [SerializeField] protected RectTransform rectTransform;
    [SerializeField] protected CanvasGroup canvasGroup;
    [SerializeField] protected TextMeshProUGUI activatedText;
    /// <summary>
    /// Set only by numeric popups, and read by SetStartingPosition and Move.
    /// </summary>
    protected bool isNumber;
    protected float activationDuration = 2f;
    protected float activationDistance = 1.5f;

    public GameObject GetGameObject()
    {
        return this.gameObject;
    }

    public void Initialize(Vector3 pos, Quaternion rotation)
    {
        rectTransform.position = pos;
        rectTransform.rotation = rotation;
    }

    protected void SetStartingPosition()
    {
        var position = rectTransform.localPosition;
        // For number popups, x shifts by a random value in [-0.25, 0.25) and z by 1. Both kinds
        // move y to the rect's bottom edge.
        rectTransform.localPosition = new Vector3(position.x + (isNumber == true ? (float)(- 0.25 + new System.Random().NextDouble() * 0.5) : 0f), rectTransform.rect.yMin, position.z + ((isNumber == true ? 1 : 0)));
    }

    protected void Reveal()
    {
        canvasGroup.alpha = 1;
        this.gameObject.SetActive(true);
    }

    public Tween Move()
    {
        // The direction is up plus r × right, with r random in [-1, 1) for number popups and 0
        // otherwise, normalized and scaled by activationDistance. For example, r = 1 with distance
        // 1 moves by about (0.71, 0.71). Image popups rise straight up 1.5.
        return rectTransform.DOLocalMove(
            rectTransform.localPosition + ((Vector3.up + (isNumber == true ? (float)(-1 + new System.Random().NextDouble() * 2) : 0) * Vector3.right).normalized * activationDistance),
            activationDuration).SetEase(Ease.OutSine);
    }

    public Tween Fade()
    {
        return canvasGroup.DOFade(0, activationDuration).SetEase(Ease.InSine);
    }

    protected void SetRotation()
    {
        // Tilts by a random angle in [-20, 20) degrees around z.
        rectTransform.Rotate(0, 0, (float) (-20 + new System.Random().NextDouble() * 40));
    }

    public virtual void SetUpUI(string name, Sprite instantSprite, bool isIntant)
    {
    }

    public virtual void SetUpUI(int num)
    {
    }
}
