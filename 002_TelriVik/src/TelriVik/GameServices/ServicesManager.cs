/*
 * Starts each listed service that has InitializeOnAwake set, one after another, and raises
 * OnServicesInitialized once all of them report ready.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

namespace TelriVik.GameServices
{
    public class ServicesManager : Manager
    {
        public Action OnServicesInitialized;

        [SerializeField] private List<GameService> _gameServicesList;
        public List<GameService> GameServices => _gameServicesList;

        public override void InitializeManager()
        {
            base.InitializeManager();
            StartCoroutine(StartGameServices());
        }

        IEnumerator StartGameServices()
        {
            for (int i = 0; i < _gameServicesList.Count; i++)
            {
                if (_gameServicesList[i].InitializeOnAwake)
                {
                    _gameServicesList[i].InitializeService();
                    // Waits for this service to report ready before the next one starts; i does
                    // not change during the wait because the loop is suspended here.
                    yield return new WaitUntil(() => _gameServicesList[i].OnServiceInitialized());
                }
            }

            _managerInitialized = true;
            OnServicesInitialized?.Invoke();
        }
        public void ServicesLogConfirmation()
        {
            Debug.Log("All services intialized");
        }
    }
}
