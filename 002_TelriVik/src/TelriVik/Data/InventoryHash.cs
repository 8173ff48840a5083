/*
 * Pairs an internal name with a level; the constructor stores both values exactly as given.
 */
using TelriVik;
using Newtonsoft.Json;

namespace TelriVik.Data
{
    public class InventoryHash
    {
        
        public string internalName;

        public int level;

        public InventoryHash(string internalName, int level)
        {
            this.internalName = internalName;

            this.level = level;
        }
    }
}
