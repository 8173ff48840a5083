/*
 * String constants naming the six stats. Because they are const, their values are compiled into
 * the code that uses them, so changing one requires rebuilding that code.
 */
namespace TelriVik.Data
{
    public static class EStat
    {
        public const string Strength = "Strength";
        public const string Wisdom = "Wisdom";
        public const string Agility = "Agility";
        public const string Charm = "Charm";
        public const string Intelligence = "Intelligence";
        public const string Luck = "Luck";
    }
}
