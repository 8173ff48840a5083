/*
 * Holds the player's stash and balance. Setting Balance copies the two health potion counts from
 * its currency map into the serialized potion list, which GetPotionByIdentifier searches by name.
 */
using TelriVik.GameServices.Models;
using UnityEngine;

namespace TelriVik.GameServices
{
    public class StashCurrencyDataManager : Manager
    {
        private Balance _balance;
        public Stash Stash { get; set; }
        public Balance Balance
        {
            get { return _balance;}
            // Requires a non-null value, since UpdateCurrencyText reads its BalanceCurrency.
            set
            {
                _balance = value;
                UpdateCurrencyText();
            }
        }
        [SerializeField] ListPotionForTesting allPotions;


        void UpdateCurrencyText()
        {
            for(int i = 0 ; i< allPotions.allPotions.Count ; i++)
            {
                if (allPotions.allPotions[i].name == "MINOR_HEALTH_POTION")
                {
                    // Values are strings parsed as integers, so "3" sets amount to 3. A missing
                    // key leaves the previous amount, and a non-numeric value makes int.Parse
                    // throw.
                    if (_balance.BalanceCurrency.TryGetValue("MINOR_HEALTH_POTION", out var health))
                    {
                        allPotions.allPotions[i].amount = int.Parse(health);
                    }
                }
                else if (allPotions.allPotions[i].name == "BASIC_HEALTH_POTION")
                {
                    if (_balance.BalanceCurrency.TryGetValue("BASIC_HEALTH_POTION", out var basic))
                    {
                        allPotions.allPotions[i].amount = int.Parse(basic);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first potion whose name equals identifier, or null when none does.
        /// </summary>
        public Potion GetPotionByIdentifier(string identifier)
        {
            foreach(Potion potion in allPotions.allPotions)
            {
                if(identifier == potion.name)
                {
                    return potion;
                }
            }

            return null;
        }
    }
}
