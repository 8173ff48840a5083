using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class TooltipImage : MonoBehaviour, IPointerEnterHandler,
       IPointerExitHandler {
    [SerializeField] private RectTransform _tooltipRectTransform;
    [SerializeField] private RectTransform _textRectTransform;
    [SerializeField] private TMP_Text _text;
    [SerializeField] private GameObject _tooltip;
    [Header("Setup")] [SerializeField] private bool _needsSetUp;
    private bool _isSetUp;

    private CanvasScaler _canvasScaler;
    private float _canvasScaleFactor;

    [Header("Mobile Devices")]
    [SerializeField] private float _holdTimeToShow = 0.25f;

    private Vector3[] _rectCorners = new Vector3[4];

    private void Awake() {
        ShowTooltip(false);

        _canvasScaler = GetComponentInParent<CanvasScaler>();
        // Converts screen pixels to canvas units. For example, a 1920 reference on a 3840-wide
        // screen gives 2.
        _canvasScaleFactor = (_canvasScaler != null)
            ? _canvasScaleFactor =
            Screen.width / _canvasScaler.referenceResolution.x
            : 1.0f;

        // The tooltip object needs its own Canvas. Its sorting layer is set by name.
        _tooltip.GetComponent<Canvas>().sortingLayerName = "Overlay";
    }

    /// <summary>
    /// <para> Sets the string on the tooltip </para>
    /// </summary>
    public void SetTooltip(string tooltip) {
        _text.text = tooltip;
        _text.richText = true;
        _isSetUp = true;
    }

    public void ScaleTooltip() {
        // Forces layout so the text rect reflects newly set text before it is measured.
        Canvas.ForceUpdateCanvases();

        var textSize = _textRectTransform.sizeDelta;
        // Pads by one font size on each side: 200x40 text at size 20 gives 240x80.
        Vector2 newTooltipSize = new(textSize.x + _text.fontSize * 2,
                                          textSize.y + _text.fontSize * 2);
        _tooltipRectTransform.sizeDelta = newTooltipSize;

        /* Reset the tooltip anchor */
        _tooltipRectTransform.anchoredPosition = Vector3.zero;

        if (CornerOutOfBounds()) {
            RecenterInsideCameraBounds();
        }
    }

    /// <summary>
    /// <para> If the tooltip is outside of the screen's visible area, move it
    /// back in. </para>
    /// <para>
    /// This method assumes the canvas is in screen space. If the tooltip goes
    /// out the left side of the screen, it moves back in the right, and so on.
    /// </para>
    /// </summary>
    private void RecenterInsideCameraBounds() {
        // Off left side
        if (_rectCorners[0].x < 0) {
            // Corner 0 is bottom-left and corner 2 is top-right. Overflow in pixels is divided by
            // the scale factor, so -60 at factor 2 shifts 30 right.
            _tooltipRectTransform.anchoredPosition +=
                new Vector2(Mathf.Abs(_rectCorners[0].x / _canvasScaleFactor),
                            0);
        }

        // Off bottom side
        if (_rectCorners[0].y < 0) {
            _tooltipRectTransform.anchoredPosition +=
                new Vector2(0,
                            Mathf.Abs(_rectCorners[0].y / _canvasScaleFactor));
        }

        // Off right side
        if (_rectCorners[2].x > Screen.width) {
            _tooltipRectTransform.anchoredPosition -=
                new Vector2((_rectCorners[2].x - Screen.width) /
                                _canvasScaleFactor, 0);
        }

        // Off top side
        if (_rectCorners[2].y > Screen.height) {
            _tooltipRectTransform.anchoredPosition -=
                new Vector2(0, (_rectCorners[2].y - Screen.height) /
                                   _canvasScaleFactor);
        }
    }

    public void OnPointerEnter(PointerEventData eventData) {
        if (AbleToShowTooltip()) {
            ShowTooltip(true);
            ScaleTooltip();
        }
    }

    public void OnPointerExit(PointerEventData eventData) {
        ShowTooltip(false);
    }

    private bool AbleToShowTooltip() {
        // Tooltips that need setup stay hidden until SetTooltip has run.
        return !_needsSetUp || (_needsSetUp && _isSetUp);
    }

    private void ShowTooltip(bool state) {
        _tooltip.SetActive(state);
    }

    /* Returns true if this' tooltip is out of Screen space. Returns false
     * otherwise */
    private bool CornerOutOfBounds() {
        // Fills the shared corner array that RecenterInsideCameraBounds then reads. This must run
        // before it.
        _tooltipRectTransform.GetWorldCorners(_rectCorners);
        foreach (var corner in _rectCorners) {
            if (corner.x < 0 || corner.x > Screen.width || corner.y < 0 ||
                corner.y > Screen.height) {
                return true;
            }
        }

        return false;
    }
}
