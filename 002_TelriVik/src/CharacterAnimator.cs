/*
 * Drives a character's sprite animation through a small state machine. Start enters an idle state
 * facing down. Each frame, Update lets the current state check whether to switch and then updates
 * whichever state is current. TransitionToState always exits the old state before entering the new
 * one. Frames are shown through the sibling CharacterSpriteManager fetched in Awake, and setting
 * MovementSpeed also changes the weapon's draw order.
 */
using Mewlist.MassiveClouds.Rounded2DTiles;
using UnityEngine;

[RequireComponent(typeof(CharacterSpriteManager))]
public class CharacterAnimator : MonoBehaviour
{
    [SerializeField] private float _frameDuration = 0.15f;

    [SerializeField] private Vector2 _movementSpeed;
    public CharacterSpriteManager CharacterSprite { get; private set; }

    private CharacterState _currentState;

    public Vector2 MovementSpeed
    {
        get => _movementSpeed;
        set
        {
            _movementSpeed = value;

            // Any positive y passes true to HideWeapon, which sets sorting order -1. Zero or
            // negative y passes false, which sets it to 5.
            if (_movementSpeed.y > 0)
                CharacterSprite.HideWeapon(true);
            else
                CharacterSprite.HideWeapon(false);
        }
    }

    public float FrameDuration => _frameDuration;

    public void TransitionToState(CharacterState state)
    {
        // The old state may be null only on the first call from Start.
        _currentState?.OnExit();
        _currentState = state;
        _currentState.OnEnter();
    }

    public void SetIdle(Direction direction)
    {
        CharacterSprite.SwapSprites(CharacterInfo.Idle[(int) direction]);
    }

    private void Awake()
    {
        CharacterSprite = GetComponent<CharacterSpriteManager>();
    }

    private void Start()
    {
        TransitionToState(new IdleState(this, Direction.Down));
    }

    private void Update()
    {
        // ExitChecks runs first, so a state switched here gets its own Update in the same frame.
        _currentState?.ExitChecks();
        _currentState?.Update();
    }
}
