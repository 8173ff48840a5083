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
        List<string> likedTalents = new List<string>();

        foreach (var tal in talents)
        {
            likedTalents.Add(tal.id);
        }

        return likedTalents;
    }
}
