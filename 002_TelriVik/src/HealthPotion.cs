/*
 * Potion asset that adds a HealthPoints amount, created from the Raiders menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Health Potion", menuName = "Raiders/HealthPotion", order = 0)]
public class HealthPotion : Potion
{
    public float HealthPoints;
}
