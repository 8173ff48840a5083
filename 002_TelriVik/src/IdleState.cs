/*
 * Resting state: shows the idle frame for the direction it was created with and does no per-frame
 * work.
 */
using UnityEngine;

public class IdleState : CharacterState
{
    private readonly Direction _previousDirection;

    public IdleState(CharacterAnimator animator, Direction direction)
    {
        _animator = animator;
        _previousDirection = direction;
    }

    public override void OnEnter()
    {
        _animator.SetIdle(_previousDirection);
    }

    public override void Update()
    {
    }

    public override void ExitChecks()
    {
        // Any non-zero component, however small, starts the walk. MoveState then picks the
        // direction itself from the speed.
        if (_animator.MovementSpeed != Vector2.zero)
            _animator.TransitionToState(new MoveState(_animator));
    }

    public override void OnExit()
    {
    }
}
