using System.Collections;
using TelriVik.GameServices;
using Gameplay.Dungeons;
using ScriptableObjects.Gameplay.Dungeons;
using UnityEngine;

namespace Gameplay.Raiders
{
    /// <summary>
    /// The raider walking a dungeon floor: it stands on the centre of the start room, walks the
    /// path to the stairs one cell at a time and then tells the dungeon manager the floor is done.
    /// Cell (x, y) of the dungeon has its centre at world (x + 0.5, y + 0.5).
    /// </summary>
    public class Raider : MonoBehaviour
    {
        [SerializeField] private CharacterAnimator _characterAnimator;

        private const float SecondsPerTile = 0.25f;
        private const float CameraDepth = -10f;

        private Camera _raiderCamera;

        public RaiderPathfinding RaiderPathfinding { get; private set; }

        /// <summary>
        /// Needs the dungeon's positions set up (Dungeon.SetUpPositions).
        /// </summary>
        public void SetUp(Dungeon dungeon, LoadedRaider raider)
        {
            _characterAnimator.CharacterSprite.SetCharacter(raider);
            RaiderPathfinding = new RaiderPathfinding(dungeon);
            transform.position = CellCentre(dungeon.InitialRoom.Center);
        }

        /// <summary>
        /// The camera follows the raider from now on.
        /// </summary>
        public void SetUpCamera(Camera raiderCamera, DungeonLayoutConfiguration layoutConfiguration)
        {
            _raiderCamera = raiderCamera;
            FollowWithCamera();
        }

        public void StartAutomaticMovement()
        {
            StartCoroutine(WalkToStairs());
        }

        private IEnumerator WalkToStairs()
        {
            foreach (Vector2Int step in RaiderPathfinding.MovementPath)
            {
                // A non-zero speed switches the animator to the walk cycle for that direction.
                _characterAnimator.MovementSpeed = step;

                var startPosition = transform.position;
                var endPosition = startPosition + new Vector3(step.x, step.y, 0);
                float timeSpent = 0;
                while (timeSpent < SecondsPerTile)
                {
                    transform.position = Vector3.Lerp(startPosition, endPosition, timeSpent / SecondsPerTile);
                    timeSpent += Time.deltaTime;
                    yield return null;
                }
                transform.position = endPosition;
            }

            _characterAnimator.MovementSpeed = Vector2.zero;
            GameManager.Dungeon.ReachedEndOfCurrentFloor();
        }

        private void LateUpdate()
        {
            FollowWithCamera();
        }

        private void FollowWithCamera()
        {
            if (_raiderCamera == null)
            {
                return;
            }

            var position = transform.position;
            _raiderCamera.transform.position = new Vector3(position.x, position.y, CameraDepth);
        }

        private static Vector3 CellCentre(Vector2Int cell)
        {
            return new Vector3(cell.x + 0.5f, cell.y + 0.5f, 0);
        }
    }
}
