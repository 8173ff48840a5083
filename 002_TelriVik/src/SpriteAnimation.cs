/*
 * Cycles a UI Image through a sprite list, spreading frames evenly over a looping period;
 * disabling rewinds it to the first frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class SpriteAnimation : MonoBehaviour
{
    [SerializeField] private List<Sprite> _animationFrames;
    [SerializeField] private float _totalAnimationTime = 1;

    private Image _animatedSprite;
    private float _currentTimer;

    private void Awake() {
        _animatedSprite = GetComponent<Image>();
        OnDisable();
    }

    private void OnDisable() {
        _currentTimer = 0;
        _animatedSprite.sprite = _animationFrames[0];
    }

    private void Update() {
        _currentTimer += Time.deltaTime;
        if (_currentTimer > _totalAnimationTime) {
            _currentTimer = 0;
        }

        // Maps elapsed time to a frame index: with 4 frames over 1 second, a timer of 0.6 gives
        // floor(2.4) = frame 2.
        _animatedSprite.sprite = _animationFrames[
            (int)Mathf.Floor((_currentTimer / _totalAnimationTime) *
                             _animationFrames.Count)];
    }
}
