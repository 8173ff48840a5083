/*
 * Frame indices per Direction value: Idle gives each direction's resting frame and Walk gives the
 * first of its four walk frames.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "CharacterInfo", menuName = "Character/CharacterInfo", order = 0)]
public class CharacterInfo : ScriptableObject
{
    public static readonly int[] Idle = {1, 5, 9, 13};
    public static readonly int[] Walk = {0, 4, 8, 12};
}
