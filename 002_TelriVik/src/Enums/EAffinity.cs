/*
 * Holds affinities in one integer enum: None at 0, seven classes at 1 to 7, then weapon kinds at 8
 * to 28. The class values differ from CharacterClassType, so casting KNIGHT (4) gives Rogue.
 */
namespace Enums
{
    public enum EAffinity
    {
        None = 0,
        Warrior = 1,
        Knight = 2,
        Wizard = 3,
        Rogue = 4,
        Paladin = 5,
        Barbarian = 6,
        Druid = 7,
        Battleaxe = 8,
        Book = 9,
        Boomerang = 10,
        Bow = 11,
        Dagger = 12,
        Flail = 13,
        Gun = 14,
        Hatchet = 15,
        Katana = 16,
        Mace = 17,
        Mallet = 18,
        Orb = 19,
        Scythe = 20,
        Shuriken = 21,
        Sickle = 22,
        Spear = 23,
        Staff = 24,
        Sword = 25,
        Wand = 26,
        Whip = 27,
        New_Weap = 28,
    }
}
