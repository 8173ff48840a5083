/*
 * Maps scene IDs to scene names from a serialized list and loads, adds or unloads scenes by ID.
 * ChangeToScene records the scene it leaves, closes sockets when going to the main menu, loads the
 * target and then raises OnSceneChange.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TelriVik.GameServices
{
    public class ScenesTransitionManager : Manager
    {
        [SerializeField] private List<ScenePair> _scenesPairs;

        private Dictionary<Enums.ESceneID, string> _scenesDictionary;

        public Enums.ESceneID PreviousScene { get; private set; }
        
        public event Action<Enums.ESceneID> OnSceneChange;

        public override void InitializeManager()
        {
            base.InitializeManager();
            // Create dictionary
            _scenesDictionary = new Dictionary<Enums.ESceneID, string>();
            // Add throws if two pairs share an ID, and every lookup below throws for an ID with no
            // pair.
            foreach (var scene in _scenesPairs)
            {
                _scenesDictionary.Add(scene.ID, scene.Name);
            }

            _managerInitialized = true;
        }

        public void ChangeToScene(Enums.ESceneID id)
        {
            // Recorded even when the early return below skips the load.
            PreviousScene = GetActiveScene();

            if (id == Enums.ESceneID.DungeonCompleted && SceneManager.GetActiveScene().name == _scenesDictionary[id])
            {
                return;
            }

            if (id == Enums.ESceneID.MainMenu) {
                GameManager.Instance.CloseSockets(null);
            }

            SceneManager.LoadScene(_scenesDictionary[id]);

            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
            
            // Raised right after the load is requested; the new scene finishes loading in a later
            // frame.
            OnSceneChange?.Invoke(id);
        }

        public void AddScene(Enums.ESceneID id)
        {
            SceneManager.LoadScene(_scenesDictionary[id], LoadSceneMode.Additive);
        }

        public void UnloadScene(Enums.ESceneID id)
        {
            SceneManager.UnloadSceneAsync(_scenesDictionary[id]);

        }
        
        public Enums.ESceneID GetActiveScene()
        {
            // Matches by scene name, so this returns None when the active scene is not in the
            // list; if two IDs share a name, the first one enumerated wins.
            foreach(var scene in _scenesDictionary)
            {
                if (scene.Value == SceneManager.GetActiveScene().name)
                {
                    return scene.Key;
                }
            }

            return Enums.ESceneID.None;
        }
    }

    [Serializable]
    public class ScenePair
    {
        [SerializeField] private Enums.ESceneID _sceneID;
        [SerializeField] private string _sceneName;

        public Enums.ESceneID ID => _sceneID;
        public string Name => _sceneName;
    }
}
