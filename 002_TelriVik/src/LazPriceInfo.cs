/*
 * Holds a single price, stored as a string rather than a number.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class LazPriceInfo
{
    public string price;
}
