using System.Collections.Generic;
using Newtonsoft.Json;

namespace TelriVik.GameServices.Models
{
    /// <summary>
    /// Contains balance related information.
    /// </summary>
    [System.Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class Balance
    {
        /// <summary>
        /// Contains information about player earnings.
        /// </summary>
        [JsonProperty("deposited")]
        public Dictionary<string, string> DepositedCurrency { get; set; }

        /// <summary>
        /// Contaings information about player balance.
        /// </summary>
        [JsonProperty("balance")]
        public Dictionary<string, string> BalanceCurrency { get; set; }
    }
}
