/*
 * Places a text panel at a given transform and clamps it so it stays inside the canvas. When
 * enabled, it shows demoText at its own position. Before positioning, the layout is rebuilt so the
 * panel's size already matches the new text.
 */
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class EffectInfoManager : MonoBehaviour
{
    [SerializeField] private Canvas canvas;
    [SerializeField] private TMP_Text text;
    public string demoText;

    public void OnEnable()
    {
      
        MoveToButtonPosition(transform, demoText);
    }

    public void MoveToButtonPosition(Transform buttonTransform, string textToApply)
    {
        text.text = textToApply;
        text.richText = true;
        // The text and then its parent are rebuilt first, so the sizeDelta used in the clamp below
        // reflects the new text and not the old one.
        LayoutRebuilder.ForceRebuildLayoutImmediate(text.rectTransform);
        LayoutRebuilder.ForceRebuildLayoutImmediate(text.transform.parent.GetComponent<RectTransform>());
        Canvas.ForceUpdateCanvases();
        
        var panelRT = GetComponent<RectTransform>();
        panelRT.position = buttonTransform.position;

        var max = canvas.GetComponent<RectTransform>().sizeDelta - panelRT.sizeDelta;
        var pivot = panelRT.pivot;
        var anchoredPosition = panelRT.anchoredPosition;
        
        // The bounds depend on the pivot. For example, with a canvas 1920 wide, a panel 400 wide
        // and pivot x 0.5, max.x is 1520 and x is clamped to between -760 and 760 of the anchor.
        anchoredPosition.x = Mathf.Clamp(anchoredPosition.x, -max.x * pivot.x, max.x * (1f - pivot.x));
        anchoredPosition.y = Mathf.Clamp(anchoredPosition.y, -max.y * pivot.y, max.y * (1f - pivot.y));
        panelRT.anchoredPosition = anchoredPosition;
    }
    
    /// <summary>
    /// Applies the same bounds as a centred pivot: plus or minus half of the space left between the
    /// canvas size and the panel size on each axis.
    /// </summary>
    private Vector3 KeepFullyOnScreen(GameObject panel, Vector3 newPos)
    {
        var panelRT = panel.GetComponent<RectTransform>();
        var canvasRT = canvas.GetComponent<RectTransform>();
        float minX = (canvasRT.sizeDelta.x - panelRT.sizeDelta.x) * -.5f;
        float maxX = (canvasRT.sizeDelta.x - panelRT.sizeDelta.x) * .5f;
        float minY = (canvasRT.sizeDelta.y - panelRT.sizeDelta.y) * -.5f;
        float maxY = (canvasRT.sizeDelta.y - panelRT.sizeDelta.y) * .5f;
        
        newPos.x = Mathf.Clamp(newPos.x,minX,maxX );
        newPos.y = Mathf.Clamp(newPos.y,minY,maxY );

        return newPos;
    }
}
