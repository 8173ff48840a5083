/*
 * Game service that owns the popup shown when a guild run is not allowed. Initialisation registers
 * the service with ServiceLocator and hides the popup before the base initialisation runs.
 */
using TelriVik.Core;
using TelriVik.GameServices;
using UnityEngine;

public class PopUpService : GameService
{
    [SerializeField] private GameObject _notAllowedGuildRun;

    public override void InitializeService()
    {
        ServiceLocator.Register<PopUpService>(this);
        _isServiceInitialized = true;
        _notAllowedGuildRun.SetActive(false);

        base.InitializeService();
    }

    public void ShowNotAllowedGuildRun()
    {
        _notAllowedGuildRun.SetActive(true);
    }
}
