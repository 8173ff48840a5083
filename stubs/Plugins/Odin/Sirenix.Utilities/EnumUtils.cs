// Stand-in for Odin (Sirenix.Utilities): EnumUtils, named by an alias in DungeonDataManager; no member is called.
namespace Sirenix.Utilities
{
    public static class EnumUtils { }
}
