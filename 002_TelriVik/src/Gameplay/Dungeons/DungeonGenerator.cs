/*
 * A Unity component that builds and presents one dungeon floor for the active raider. Start can
 * tie the enemy walk to the end of the NPC dialog on the last floor, then runs CreateNewDungeon as
 * a coroutine. That coroutine generates the layout, shows the floor's dialog line, and spawns or
 * reuses the raider and its camera. It then draws the tiles, places whatever waits at the finish
 * point, clears the loading screen and finally starts the raider moving. Floor data comes from
 * GameManager.Dungeon's current response and floor index, read afresh on each access through the
 * two properties.
 */
using System.Collections;
using TelriVik.Core;
using TelriVik.GameServices;
using TelriVik.UI;
using Gameplay.Raiders;
using Managers;
using ScriptableObjects.Gameplay.Dungeons;
using UnityEngine;

namespace Gameplay.Dungeons
{
    public class DungeonGenerator : MonoBehaviour
    {
        [SerializeField] private TileDrawer _tileDrawer;
        [SerializeField] private GameObject _raiderPrefab;
        [SerializeField] private GameObject _raiderCameraPrefab;
        [SerializeField] private GameObject _dungeonEnemyPrefab;
        [SerializeField] private GameObject _enemyPrefab;
        [SerializeField] private GameObject _endOfRoomActorPrefab;
        [SerializeField] private GameObject _dungeonChestPrefab;
        [SerializeField] private DungeonMonsterAnimations _enemyInDungeon;
        [SerializeField] private DungeonDialog _dungeonDialog;
        private InstanceEventGetStateResponse CurrentResponse => GameManager.Dungeon.CurrentResponse;
        private int CurrentFloor => GameManager.Dungeon.CurrentFloor;
        
        private Raider _raider;
        private Camera _raiderCamera;
        private DungeonTileSet _dungeonTileSet;

        private EndOfRoomActor _endOfRoomActor;
        private Dungeon _currentDungeon;

        private void Start()
        {
            // Only the last floor with a non-empty NPC dialog subscribes; DungeonEnemyBehaviour
            // removes itself when it fires, so the enemy walk starts at most once per
            // subscription.
            if (CurrentResponse.eventData.npcActorDialog != null & 
                CurrentResponse.eventData.npcActorDialog != "" && 
                GameManager.Dungeon.IsLastFloor())
            {
                GameManager.Dungeon.OnEndOfNpcDialog += DungeonEnemyBehaviour;
            }
            
            StartCoroutine(CreateNewDungeon(GameManager.PlayerRaiders.ActiveRaider));
        }

        /// <summary>
        /// The Dungeon constructor runs the whole generation before the first yield; SetUpPositions
        /// must run before the raider is set up, since it fixes the start room and the stairs.
        /// </summary>
        public IEnumerator CreateNewDungeon(LoadedRaider raiderData)
        {
            _currentDungeon = new Dungeon(GameManager.Dungeon.layoutConfiguration);
            GameManager.Dungeon.DialogWriter = _dungeonDialog;
            // dungeonDialog holds one line per floor; floors past its end hide the panel.
            if (CurrentResponse.eventData.dungeonDialog.Count > CurrentFloor)
            {
                _dungeonDialog.ShowDialogPanel(true);
                _dungeonDialog.SetDialog(CurrentResponse.eventData.dungeonDialog[CurrentFloor]);
            }
            else
            {
                _dungeonDialog.ShowDialogPanel(false);
            }
            _currentDungeon.SetUpPositions();

            // Both spawns reuse the existing instance on later calls, so a new floor keeps the
            // same raider and camera.
            SpawnRaider();
            SpawnRaiderCamera();
            
            _raider.SetUp(_currentDungeon, raiderData);
            _raider.SetUpCamera(_raiderCamera, GameManager.Dungeon.layoutConfiguration);
            
            _tileDrawer.ClearAll();

            ServiceLocator.Get<LoadingScreen>().UpdateLoadingScreen("Creating dungeon");
            
            // Drawing is awaited before GenerateEndRoomActor, which places its objects at the tile
            // drawer's finishPoint.
            yield return StartCoroutine(_tileDrawer.Draw(_currentDungeon, GameManager.Dungeon.TileSetProcesser.DungeonTileSet, 32));
            
            yield return StartCoroutine(GenerateEndRoomActor());
            
            // With the intro active, the loading screen waits for the player's input before it
            // hides.
            if (ServiceLocator.Get<LoadingScreen>().IsIntroActive())
            {
                ServiceLocator.Get<LoadingScreen>().FinishedLoading();
                yield return new WaitUntil(ServiceLocator.Get<LoadingScreen>().UserInputDone);
            }
            
            ServiceLocator.Get<LoadingScreen>().HideLoadingScreen();
            
            _raider.StartAutomaticMovement();
        }

        /// <summary>
        /// Falls back to a TileDrawer on the same GameObject when none is assigned in the
        /// inspector.
        /// </summary>
        private void Awake()
        {
            if (_tileDrawer is null)
            {
                _tileDrawer = GetComponent<TileDrawer>();
            }
        }

        private void SpawnRaider()
        {
            if (_raider is null)
            {
                _raider = Instantiate(_raiderPrefab).GetComponent<Raider>();
            }
        }        
        private void SpawnRaiderCamera()
        {
            if (_raiderCamera is null)
            {
                _raiderCamera = Instantiate(_raiderCameraPrefab).GetComponent<Camera>();
            }
        }
        

        /// <summary>
        /// Only the last floor gets something at the finish point, chosen in this order: an NPC
        /// actor if a name is given; otherwise, with no enemies, a chest for instance types
        /// containing "memento" in any case; otherwise the first enemy if its url is non-empty.
        /// Each branch waits until its object is ready, but the enemy's idle animation is started
        /// without waiting.
        /// </summary>
        private IEnumerator GenerateEndRoomActor()
        {
            if (GameManager.Dungeon.IsLastFloor())
            {
                if (CurrentResponse.eventData.npcActorName != null && 
                    CurrentResponse.eventData.npcActorName != "")
                {
                    GenerateNpcActor();
                    yield return new WaitUntil(()=> _endOfRoomActor.ActorProcessed);
                }
                else if (CurrentResponse.eventData.enemyData == null ||
                         CurrentResponse.eventData.enemyData.Length == 0)
                {
                    if (CurrentResponse.instanceType.ToLower().Contains("memento"))
                    {
                        Instantiate(_dungeonChestPrefab, _tileDrawer.finishPoint, Quaternion.identity);
                    }
                    yield return new WaitForEndOfFrame();
                }
                else if (CurrentResponse.eventData.enemyData.Length != 0 &&
                         CurrentResponse.eventData.enemyData[0].url != "")
                {
                    // Replaces any enemy already present, assigned in the inspector or left from
                    // an earlier floor, so only one stands at the finish point.
                    if (_enemyInDungeon != null)
                    {
                        Destroy(_enemyInDungeon.gameObject);
                    }
                    
                    _enemyInDungeon =  Instantiate(_enemyPrefab, _tileDrawer.finishPoint, 
                        Quaternion.Euler(Vector3.zero)).GetComponent<DungeonMonsterAnimations>();
                    _enemyInDungeon.Clear();
                    _enemyInDungeon.SetUp(CurrentResponse.eventData.enemyData[0].url,
                        CurrentResponse.eventData.enemyData[0].xFrame,
                        CurrentResponse.eventData.enemyData[0].yFrame);
                    // Polls once per frame until every part of the enemy has been processed.
                    while (!_enemyInDungeon.AllPartsProcessed())
                    {
                        yield return null;
                    }
                    
                    StartCoroutine(_enemyInDungeon.PlayIdleAnimation());
                }
            }
        }

        private void GenerateNpcActor()
        {
            _endOfRoomActor =
                Instantiate(_endOfRoomActorPrefab, _tileDrawer.finishPoint, Quaternion.Euler(Vector3.zero)).
                    GetComponent<EndOfRoomActor>();
            _endOfRoomActor.DownloadNpcActorSprite(CurrentResponse.eventData.npcActorName);
        }
        
        /// <summary>
        /// Unsubscribes first so a repeated dialog-end event cannot start a second enemy.
        /// </summary>
        private void DungeonEnemyBehaviour()
        {
            GameManager.Dungeon.OnEndOfNpcDialog -= DungeonEnemyBehaviour;
            StartCoroutine(EnemySetUpAndMovement());
        }

        /// <summary>
        /// Spawns the walking enemy from the first enemyData entry, which must exist, and waits for
        /// its sprites. It then walks the enemy along the raider's recorded movement path through
        /// the current dungeon and tells the dungeon manager the walk is over.
        /// </summary>
        private IEnumerator EnemySetUpAndMovement()
        {
            DungeonEnemy dungeonEnemy = Instantiate(_dungeonEnemyPrefab).GetComponent<DungeonEnemy>();
            dungeonEnemy.GenerateMovementSprites(CurrentResponse.eventData.enemyData[0].name);
            yield return new WaitUntil(dungeonEnemy.EnemySpritesProcessed);
            yield return StartCoroutine(dungeonEnemy.gameObject.GetComponent<DungeonEnemyMovement>().MoveToRaider(_raider.RaiderPathfinding.MovementPath, _currentDungeon));
            GameManager.Dungeon.DungeonEnemyFinishedWalking();
        }
    }
}
