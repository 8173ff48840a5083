/*
 * Holds a single minimum item level, min_ilvl.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class LazInfo
{
    public int min_ilvl;
}
