/*
 * Slides the consumables panel down by its own height and back up, alternating on each
 * TogglePressed call over half a second; presses during a slide are ignored.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

public class CombatConsumablesBox : MonoBehaviour
{
    [SerializeField] RectTransform _consumablesPanel;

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
        _panelHeight = _consumablesPanel.rect.height;
        _open = true;
        _inProgress = false;
    }

    IEnumerator MoveBox()
    {
        _inProgress = true;
        // The target y is minus the panel height while open and 0 while closed, so a 200-unit
        // panel slides to (0, -200); x is always set to 0.
        _finalPos = new Vector2(0, _open ? -_panelHeight : 0);
        _initialPos = _consumablesPanel.anchoredPosition;

        _currentTime = 0;
        while (_currentTime < TimeToMove)
        {
            _currentTime += Time.deltaTime;
            _consumablesPanel.anchoredPosition = Vector2.Lerp(_initialPos, _finalPos, _currentTime / TimeToMove);
            yield return null;
        }
        _consumablesPanel.anchoredPosition = _finalPos;

        _open = !_open;
        _inProgress = false;
        yield return null;
    }
}
