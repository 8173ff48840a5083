/*
 * Fills a revealed gem's name label and image, and resets the object's scale to one.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class RevealedGemItemUI : MonoBehaviour
{
    [SerializeField] private TMP_Text _gemNameText;
    [SerializeField] private Image _gemImage;

    public void SetUIInfo(string text, Sprite sprite)
    {
        _gemNameText.text = text;
        _gemImage.sprite = sprite;

        transform.localScale = Vector3.one;
    }
}
