/*
 * Clears the account's loaded raiders, then switches to the login scene.
 */
using TelriVik.GameServices;
using UnityEngine;

public class LogoutBehavior : MonoBehaviour
{
    public void DoLogout()
    {
        GameManager.PlayerRaiders.ClearAccountRaiders();
        GameManager.ScenesTransition.ChangeToScene(Enums.ESceneID.Login);
    }
}
