/*
 * Sits on each basic-ability button and forwards clicks to its AbilitiesMenuManager. ShowInfo
 * always passes through, while EquipAbility first stops guild raiders with the not-allowed
 * message.
 */
using TelriVik.GameServices;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AbilityMenuUI : MonoBehaviour
{
    [Tooltip("Current ability.")]
    public Abilities currentAbility;

    [Tooltip("Ability menu manager.")]
    public AbilitiesMenuManager abilitiesMenuManager;

    [Tooltip("List of learning points.")]
    public List<Image> points = new List<Image>();

    public Image abilitySprite;

    public void EquipAbility()
    {

        if (GameManager.PlayerRaiders.ActiveRaider.guildRaider)
        {
            GameManager.LogErrorManager.NotAllowedGuildMessage();
            return;
        }
        abilitiesMenuManager.EquipAbility(this);
    }

    public void ShowInfo()
    {
        abilitiesMenuManager.SelectAbilityShowInfo(this);
    }

}
