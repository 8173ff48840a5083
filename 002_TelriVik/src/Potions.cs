/*
 * Holds two asset types. Consumable has an identifier, a name, an image and a description. Potion
 * has an amount, a consumable type, display text and a completion callback. Only Consumable can be
 * made from the asset menu; Potion assets come from subclasses such as HealthPotion.
 */
using System;
using TelriVik.Data;
using Enums;
using UnityEngine;

[CreateAssetMenu(fileName = "Consumable", menuName = "Consumables/Consumable", order = 1)]
public class Consumable: ScriptableObject
{
    public string identifier;
    public string name;
    public string image;
    public string description;
}

public class Potion : ScriptableObject
{
    /// <summary>
    /// A plain Action field, so Unity does not serialize it and it must be assigned at runtime.
    /// </summary>
    public Action OnExcuteComplete;
    public int amount;
    public string image;
    public string name;
    public EConsumable consumableType;
    public string description;
}
