/*
 * Holds forge odds for each rarity, with item-level and failure ranges stored as int arrays.
 */
using TelriVik.GameConstants;
using Sirenix.OdinInspector;
using UnityEngine;

public class ForgeChances
{
    public int[] ilvlRange;
    public float commonChance;
    public float uncommonChance;
    public float rareChance;
    public float epicChance;
    public int[] failureRange;
}
