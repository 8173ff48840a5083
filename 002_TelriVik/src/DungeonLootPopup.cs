/*
 * Displays a list of loot items as cards parented under _cardsParent, reusing card instances
 * through two stacks: a pool of inactive cards and the cards currently shown. GenerateLootData
 * returns all shown cards to the pool, then takes one card per item, creating new ones only when
 * the pool is empty. Awake hides the popup and pre-creates one card.
 */
using System.Collections.Generic;
using TelriVik.Core;
using TelriVik.Data;
using TelriVik.GameServices;
using UnityEngine;

public class DungeonLootPopup : MonoBehaviour
{
    [SerializeField] private GameObject _dungeonLootCardPrefab;
    [SerializeField] private RectTransform _cardsParent;

    readonly Stack<DungeonLootCard> _cardsInPool = new();
    readonly Stack<DungeonLootCard> _cardsInUse = new();
    
    private List<Item> _previousItemList = new List<Item>();

    public void OpenPopUp()
    {
        gameObject.SetActive(true);
    }

    public void ClosePopUp()
    {
        // Resets the cards container's anchored position, undoing any scrolling before the popup
        // is hidden.
        _cardsParent.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        gameObject.SetActive(false);
    }

    void Awake()
    {
        gameObject.SetActive(false);
        WarmPool(1);
    }

    public void GenerateLootData(List<Item> dungeonLoot)
    {
        // Passing the same list object again skips the rebuild, even if its contents changed. A
        // null argument after a null call also returns here.
        if (ReferenceEquals(_previousItemList, dungeonLoot))
            return;

        _previousItemList = dungeonLoot;

        for (int i = _cardsInUse.Count; i > 0; i--)
        {
            ReturnDungeonLootCard(_cardsInUse.Pop());
        }

        // Cards are already returned at this point, so a null list leaves the popup empty.
        if (dungeonLoot == null)
        {
            ServiceLocator.Get<LoggerService>().LogError("Dungeon loot is null");
            return;
        }

        foreach (var lootDataItem in dungeonLoot)
        {
            _cardsInUse.Push(GetNewDungeonLootCard());
            _cardsInUse.Peek().SetUp(lootDataItem);
        }
    }

    void WarmPool(int amount)
    {
        for (int i = 0; i < amount; i++)
        {
            CreateNewDungeonLootCard();
        }
    }

    DungeonLootCard GetNewDungeonLootCard()
    {
        // An empty pool grows by one instance, which is popped straight away.
        if (_cardsInPool.Count == 0)
        {
            CreateNewDungeonLootCard();
        }

        var nextDungeonLootCard = _cardsInPool.Pop();
        nextDungeonLootCard.gameObject.SetActive(true);

        return nextDungeonLootCard;
    }

    void CreateNewDungeonLootCard()
    {
        var dungeonLootCardObj = Instantiate(_dungeonLootCardPrefab, _cardsParent.transform);
        _cardsInPool.Push(dungeonLootCardObj.GetComponent<DungeonLootCard>());
        _cardsInPool.Peek().gameObject.SetActive(false);
    }

    void ReturnDungeonLootCard(DungeonLootCard cardToReturn)
    {
        // Cleared before pooling so a reused card holds no data from its last item.
        cardToReturn.Clear();
        
        _cardsInPool.Push(cardToReturn);
        cardToReturn.gameObject.SetActive(false);
    }
}
