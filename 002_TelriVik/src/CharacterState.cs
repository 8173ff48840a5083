/// <summary>
/// Animator state contract: OnEnter and OnExit run on transitions, and ExitChecks then Update run
/// every frame.
/// </summary>
public abstract class CharacterState
{
    protected CharacterAnimator _animator;

    public abstract void OnEnter();
    public abstract void Update();
    public abstract void ExitChecks();
    public abstract void OnExit();
}
