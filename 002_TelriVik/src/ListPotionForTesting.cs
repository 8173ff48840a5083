/*
 * Asset holding a list of Potion assets, created through the Potions asset menu.
 */
using System.Collections.Generic;

using UnityEngine;

[CreateAssetMenu(fileName = "PotionsList", menuName = "Potions/PotionList",order = 1)]
public class ListPotionForTesting:ScriptableObject
{
public List<Potion> allPotions=new List<Potion>();
}
