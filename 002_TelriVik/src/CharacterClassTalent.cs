/*
 * Serializable talent entry pairing an id with a rank; the empty constructor allows building one
 * without arguments.
 */
using System;

[Serializable]
public class CharacterClassTalent
{
    public string id;
    public int rank;

    public CharacterClassTalent(string newId, int newRank)
    {
        id = newId;
        rank = newRank;
    }

    public CharacterClassTalent()
    {
    }
}
