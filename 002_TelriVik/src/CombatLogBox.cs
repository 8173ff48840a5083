/*
 * Toggles the combat log panel between its resting position and one panel height below it,
 * animating each move over 0.5 seconds and blocking new toggles until the current one finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

public class CombatLogBox : MonoBehaviour
{
    [SerializeField] RectTransform _logsPanel;

    float _currentTime;
    const float TimeToMove = .5f;

    Vector2 _initialPos;
    Vector2 _finalPos;
    
    float _panelHeight;
    bool _open;
    bool _inProgress;

    public void TogglePressed()
    {
        if (!_inProgress)
            StartCoroutine(MoveBox());
    }

    private void Awake()
    {
        // The height is read once here, so resizing the panel later does not change the slide
        // distance.
        _panelHeight = _logsPanel.rect.height;
        _open = true;
        _inProgress = false;
    }

    IEnumerator MoveBox()
    {
        _inProgress = true;
        _finalPos = new Vector2(0, _open ? - _panelHeight : 0);
        _initialPos = _logsPanel.anchoredPosition;

        _currentTime = 0;
        while (_currentTime < TimeToMove)
        {
            _currentTime += Time.deltaTime;
            _logsPanel.anchoredPosition = Vector2.Lerp(_initialPos, _finalPos, _currentTime / TimeToMove);
            yield return null;
        }
        // Lerp clamps t once the elapsed time passes 0.5 seconds, and this assignment snaps the
        // panel exactly to the target.
        _logsPanel.anchoredPosition = _finalPos;

        _open = !_open;
        _inProgress = false;
        yield return null;
    }

}
