/*
 * Serializable record of a class type and its talent trees, with a shallow copy helper.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class CharacterClass
{
    public string type;
    public List<CharacterClassTree> trees = new List<CharacterClassTree>();

    public CharacterClass(string newType)
    {
        type = newType;
    }

    //Extras

    public CharacterClass CloneClassData()
    {
        // MemberwiseClone is shallow, so the copy shares the same trees list and tree objects with
        // the original.
        return (CharacterClass)this.MemberwiseClone();
    }

}
