/*
 * Runs the end-of-dungeon chest. After a short delay it plays a drop animation, then loops an idle
 * animation and enables the chest button. Pressing the button plays the unlock animation and
 * reveals the loot 1.2 seconds later. If the dungeon-cleared manager reports no loot, the
 * animation is skipped and the loot elements are shown at once, centred horizontally. The chest
 * sounds are used by position: drop, then unlock, then an extra sound for uncommon loot.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Managers;
using TelriVik.GameServices;
using TelriVik.Core;
using TelriVik.GameConstants;
using Sentry;

public class Chest : MonoBehaviour
{
    [SerializeField] private ISpriteIteration simpleAnimation;
    [SerializeField] private DungeonClearedManager dungeonCleared;

    [Header("Loot")]
    [SerializeField] private GameObject[] lootElements;

    [Header("Chest_SFX")]
    [SerializeField] private AudioClip[] chestSounds;

    Button chestButton;
    MusicManager musicManager;
    private bool _canOpenChest;

    private void Awake()
    {
        simpleAnimation = GetComponent<ISpriteIteration>();
        chestButton = GetComponent<Button>();
        // The button stays disabled until the drop animation has finished and switched to idle.
        chestButton.enabled = false;
        musicManager = GameManager.MusicAudioManager;
        dungeonCleared.OpenChest(false);
    }

    void Start()
    {
        StopAllCoroutines();
        StartCoroutine(EnableChest(0.6f));
    }

    void Update()
    {
        ServiceLocator.Get<LoadingScreen>().IsIntroActive();
    }

    IEnumerator EnableChest(float seconds)
    {
        if (!dungeonCleared.ThereAreAnyLoot())
        {
            NoLoot();
            yield break;
        }
        yield return Wait.WaitForSeconds(seconds);
        simpleAnimation.PlayAnimation("Drop", ChangeChest);
        musicManager.PlaySFX(chestSounds[0]);
    }

    public void ChangeChest()
    {
        simpleAnimation.PlayAnimation("Idle", null, null, 1f, EOnEndAnimationAction.replay);
        _canOpenChest = true;
        chestButton.enabled = true;
    }

    public void OpenChest()
    {
        simpleAnimation.PlayAnimation("Unlock");
        Invoke(nameof(ShowLoot), 1.2f);
        musicManager.PlaySFX(chestSounds[1]);
        // Disabling the button stops a second press from scheduling ShowLoot again.
        chestButton.enabled = false;
    }

    private void NoLoot()
    {
        ShowStatsOfLoot();
        foreach (var loot in lootElements)
        {
            var position = loot.GetComponent<RectTransform>();
            // With no chest to open, each loot element moves to x = 0 and keeps its vertical
            // position.
            position.anchoredPosition = new Vector2(0, position.anchoredPosition.y);
        }
        
        dungeonCleared.OpenChest(true);
    }

    private void ShowStatsOfLoot(){
         foreach (var loot in lootElements)
        {
            loot.SetActive(true);
        }
    }

    private void ShowLoot()
    {
        dungeonCleared.OpenChest(true);
        ShowStatsOfLoot();
        if(dungeonCleared.GetItemRarity() == "uncommon")
        {
            musicManager.PlaySFX(chestSounds[2]);
        }
    }
}
