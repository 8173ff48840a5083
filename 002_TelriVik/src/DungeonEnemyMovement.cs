/*
 * Walks a dungeon enemy from the initial room's centre along a list of unit steps, animating with
 * the direction frames loaded by DungeonEnemy. MoveToRaider places and shows the enemy and then
 * moves it one tile per step. Each step swaps the sprite and advances the frame index while the
 * direction repeats.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Gameplay.Dungeons;

public class DungeonEnemyMovement : MonoBehaviour
{
    [SerializeField]
    private DungeonEnemy _dungeonEnemy;

    [SerializeField]
    private SpriteRenderer _enemyRenderer;

    Sprite[] Up              => _dungeonEnemy.UpSprites;
    Sprite[] Down            => _dungeonEnemy.DownSprites;
    Sprite[] Left            => _dungeonEnemy.LeftSprites;
    Sprite[] Right           => _dungeonEnemy.RightSprites;

    Vector2Int _currentPos, _lastMovement;

    const float MovementSpeed = 0.25f;
    int _currentIndex;

    public IEnumerator MoveToRaider(List<Vector2Int> path, Dungeon currentDungeon)
    {
        //enemySprite
        _enemyRenderer.sprite = Down != null ? Down[0] : Left != null ? Left[0] : Right[0];
        _enemyRenderer.enabled = true;

        // The half-unit x offset and one-unit y offset place the sprite relative to the room's
        // centre tile, while _currentPos keeps the grid coordinate.
        transform.position = new Vector3(currentDungeon.InitialRoom.Center.x + 0.5f,
           currentDungeon.InitialRoom.Center.y + 1, 1);
        _currentPos = currentDungeon.InitialRoom.Center;

        yield return WalkAllThePathCO(path);
    }

    IEnumerator WalkAllThePathCO(List<Vector2Int> path)
    {
        _currentIndex = 0;
        //End in -2 to avoid colission with player
        for (var i = 0; i < path.Count - 2; i++)
        {
            // For a 5-step path, only the first 3 steps are walked.
            yield return StartCoroutine(MovePositionCO(path[i]));
        }
    }

    IEnumerator MovePositionCO(Vector2Int movement)
    {
        SwapSprite(movement);

        var initPos = transform.position;
        var finalPos = new Vector3(initPos.x + movement.x, initPos.y + movement.y, initPos.z);
        float timeSpent = 0;

        // dont play the animation if the enemy is not being drawn
        while (timeSpent < (_enemyRenderer.isVisible ? MovementSpeed : 0))
        {
            // Each tile takes 0.25 seconds. While the renderer is off-screen the loop limit is 0,
            // so the move is skipped and the position snaps to the target.
            transform.position = Vector3.Lerp(initPos, finalPos, timeSpent / MovementSpeed);
            timeSpent += Time.deltaTime;
            yield return null;
        }
        transform.position = finalPos;

        _currentPos += movement;
        _lastMovement = movement;
    }

    void SwapSprite(Vector2Int currentMovement)
    {
        if (currentMovement == _lastMovement)
        {
            // The index wraps on the down array's length, so 6 wolf frames cycle 0 to 5, and that
            // index is used for whichever direction is shown.
            _currentIndex = (_currentIndex + 1) % Down.Length;
        }

        else
        {
            _currentIndex = 0;
        }

        _enemyRenderer.sprite = GetCorrectSpriteForMovement(currentMovement);
    }

    Sprite GetCorrectSpriteForMovement(Vector2Int move)
    {
        if (move == Vector2Int.up)
        {
            return Up[_currentIndex];
        }

        if (move == Vector2Int.down)
        {
            return Down[_currentIndex];
        }

        if (move == Vector2Int.left)
        {
            // With no left sheet the right frames are drawn mirrored; flipX is cleared whenever
            // left frames exist.
            _enemyRenderer.flipX = Left == null;
            return Left == null ? Right[_currentIndex] : Left[_currentIndex];
        }
        
        if (move == Vector2Int.right)
        {
            _enemyRenderer.flipX = Right == null;
            return Right == null ? Left[_currentIndex] : Right[_currentIndex];
        }

        // Any step that is not a single unit along one axis shows the first down frame.
        return Down[0];
    }
}
