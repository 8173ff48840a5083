using TelriVik;
using TelriVik.Data;
using Newtonsoft.Json;

namespace TelriVik.Data
{
    /// <summary>
    /// Stats is held by reference; later changes to the passed object show here.
    /// </summary>
    public class SoldItemsHash
    {

        public string internalName;

        public int level;

        public Stats stats;

        public SoldItemsHash(string internalName, int level, Stats stats)
        {
            this.internalName = internalName;

            this.level = level;

            this.stats = stats;
        }
    }
}
