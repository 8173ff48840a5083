/*
 * Chooses parent transforms for combat slots from one of two placement lists, picked by whether
 * the count passed to SetUp is even or odd. CreateNewSlot either reuses a cached slot or
 * instantiates the prefab, and it keeps a cursor to the next placement to fill.
 * GetFirstAvailableSlotIndex scans for a placement whose slots are all empty. SetUp resets the
 * list choice and the cursor before a round of placing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CombatSlotPlacements : MonoBehaviour
{
    [SerializeField]
    public List<Transform> _evenPlacements, _oddPlacements;

    public List<CombatSlot> cachedSlotSelections;

    int _slotsToPlace;
    int _nextAvailableSlotIndex;
    
    public List<Transform> _currentPlacementList =>
            IsEven ? _evenPlacements : _oddPlacements;

    bool IsEven => _slotsToPlace % 2 == 0;

    public void SetUp(int slotsToPlace)
    {
        _nextAvailableSlotIndex = 0;
        _slotsToPlace = slotsToPlace;
    }

    public CombatSlot CreateNewSlot(GameObject combatSlotPrefab, bool shouldUseFirstAvailable = false)
    {
        Transform selectedTransform;
        // A cached slot is reused only when first-available placement is requested. It stays under
        // its current parent if that parent belongs to the active list; otherwise it moves to the
        // first available placement.
        if (cachedSlotSelections != null && cachedSlotSelections.Count > 0 && shouldUseFirstAvailable)
        {
            var combatSlot = cachedSlotSelections[0];
            cachedSlotSelections.RemoveAt(0);
            Debug.Assert(combatSlot != null, "combatSlot != null");

            selectedTransform = _currentPlacementList.Contains(combatSlot.transform.parent.transform) 
                                    ? combatSlot.transform.parent.transform : _currentPlacementList[GetFirstAvailableSlotIndex()];
            SetNextAvailableSlotIndex(_currentPlacementList.IndexOf(selectedTransform));
            combatSlot.transform.SetParent(selectedTransform, false);
            return combatSlot;

        }

        selectedTransform = _currentPlacementList[
             shouldUseFirstAvailable ? GetFirstAvailableSlotIndex() : _nextAvailableSlotIndex];
        // The cursor is updated from the chosen index, so a first-available pick only moves it
        // when that index matches or precedes it.
        SetNextAvailableSlotIndex(_currentPlacementList.IndexOf(selectedTransform));

        var go = Instantiate(combatSlotPrefab, selectedTransform);
        return go.GetComponent<CombatSlot>();
    }

    void SetNextAvailableSlotIndex (int changedSlotIndex)
    {
        // With the cursor at 2, a changed index of 2 advances it to 3, a changed index of 0 sets
        // it to 0, and a changed index of 4 leaves it at 2.
        int indexDifference = _nextAvailableSlotIndex - changedSlotIndex;
        if (indexDifference >= 0)
        {
            if (indexDifference == 0)
            {
                _nextAvailableSlotIndex++;
            }
            else
            {
                _nextAvailableSlotIndex = changedSlotIndex;
            }
        }
    }

    public int GetFirstAvailableSlotIndex()
    {
        for (int i = 0; i < _currentPlacementList.Count; i++)
        {
            bool isSpaceEmpty = true;
            // A placement counts as free when it has no children or every child CombatSlot is
            // empty.
            for (int j = 0; j < _currentPlacementList[i].childCount; j++)
            {
                CombatSlot combatSlot = _currentPlacementList[i].gameObject.transform.GetChild(j).GetComponent<CombatSlot>();
                if (!combatSlot.IsEmpty)
                {
                    isSpaceEmpty = false;
                }
                
            }

            if (isSpaceEmpty)
            {
                return i;
            }
        }

        // When no placement is free the first one is returned, so callers cannot tell this apart
        // from placement 0 being free.
        return 0;
    }


}
