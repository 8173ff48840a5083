using System.Collections.Generic;
using Newtonsoft.Json;

namespace TelriVik.GameServices.Models
{
    /// <summary>
    /// Contains data about stash storage.
    /// </summary>
    [System.Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class Stash
    {
        /// <summary>
        /// Contains currency type and amount.
        /// </summary>
        public class Currency
        {
            /// <summary>
            /// Currency type.
            /// </summary>
            public Enums.ECurrency currencyType;

            /// <summary>
            /// Amount of currency.
            /// </summary>
            public int amount;
        }
      
        /// <summary>
        /// Contains consumables type and amount.
        /// </summary>
        public class Consumables
        {
            /// <summary>
            /// Cosumable type
            /// </summary>
            public Enums.EConsumable consumableType;

            /// <summary>
            /// Amount of consumable type.
            /// </summary>
            public int amount;
        }
        
        /// <summary>
        /// Cosumables items.
        /// </summary>
        [JsonProperty("items")] 
        public string[] Items;
        
        /// <summary>
        /// Products coming from the stash.
        /// </summary>
        [JsonProperty( "products" )]
        public Dictionary<string, int> ProductsStash { get; set; }
        
        /// <summary>
        /// Bounded products.
        /// </summary>
        [JsonProperty( "boundProducts" )]
        public Dictionary<string, Dictionary<string, int>> BoundProducts { get; set; }
    }
}
