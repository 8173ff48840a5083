/*
 * Serializable talent tree holding a type name and the talent list passed in, which is stored by
 * reference and not copied.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class CharacterClassTree
{
    public string type;
    public List<CharacterClassTalent> talents;

    public CharacterClassTree(string newType, List<CharacterClassTalent> newTalents)
    {
        type = newType;
        talents = newTalents;
    }

    //Extra

    public List<string> GetAllTalentsUnlocked()
    {
        // Returns every listed talent's id in list order, whatever its rank. A null talents list
        // makes the foreach throw.
        List<string> unlockedTalentIds = new List<string>();

        foreach (var talent in talents)
        {
            unlockedTalentIds.Add(talent.id);
        }

        return unlockedTalentIds;
    }
}
