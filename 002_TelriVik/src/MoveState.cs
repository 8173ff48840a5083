/*
 * Walk cycle. On entry, and whenever the chosen direction changes, it restarts at that direction's
 * first walk frame with the timer at zero. It then advances one frame each time FrameDuration
 * elapses, looping over four frames. When MovementSpeed becomes zero it hands over to an idle
 * state facing the last direction.
 */
using UnityEngine;

public class MoveState : CharacterState
{
    /// <summary>
    /// Each walk runs four frames from its Walk start, for example 4, 5, 6, 7 and then back to 4.
    /// </summary>
    private const int KFrameNumberPerAnimation = 4;
    private int _startingIndex;
    private int _spriteIndex;
    private float _t;
    private Direction _currentDirection;

    public MoveState(CharacterAnimator animator)
    {
        _animator = animator;
    }

    public override void OnEnter()
    {
        _currentDirection = SelectDirection();
        _startingIndex = GetStartingIndex(_currentDirection);

        _spriteIndex = _startingIndex;
        _t = 0f;
        _animator.CharacterSprite.SwapSprites(_spriteIndex);
    }

    public override void Update()
    {
        _t += Time.deltaTime;

        // A new direction restarts both the timer and the frame, so the new cycle always begins on
        // its first frame.
        if (_currentDirection != SelectDirection())
        {
            _currentDirection = SelectDirection();
            _startingIndex = GetStartingIndex(_currentDirection);

            _spriteIndex = _startingIndex;
            _t = 0f;
            _animator.CharacterSprite.SwapSprites(_spriteIndex);
        }

        if (_t >= _animator.FrameDuration)
        {
            // The timer is zeroed rather than reduced, so leftover time is dropped and at most one
            // frame advances per Update.
            _t = 0;

            _spriteIndex += 1;
            if (_spriteIndex >= _startingIndex + KFrameNumberPerAnimation)
                _spriteIndex = _startingIndex;
            _animator.CharacterSprite.SwapSprites(_spriteIndex);
        }
    }

    public override void ExitChecks()
    {
        if (_animator.MovementSpeed == Vector2.zero)
            _animator.TransitionToState(new IdleState(_animator, _currentDirection));
    }

    public override void OnExit()
    {
    }

    private Direction SelectDirection()
    {
        // Moving horizontally
        if (Mathf.Abs(_animator.MovementSpeed.x) > Mathf.Abs(_animator.MovementSpeed.y))
        {
            if (Mathf.Sign(_animator.MovementSpeed.x) > 0)
            {
                return Direction.Right;
            }
            return Direction.Left;
        }

        // Moving vertically
        if (Mathf.Sign(_animator.MovementSpeed.y) > 0)
        {
            return Direction.Up;
        } 
        return Direction.Down;
    }

    private static int GetStartingIndex(Direction direction)
    {
        // The Direction value is used as an index into Walk, so it must fall in 0 to 3, in Walk's
        // order.
        return CharacterInfo.Walk[(int) direction];
    }
}
