/*
 * Carries one trade between two token ids: item lists for each side, timestamps as strings and a
 * numeric status code. HasExpired compares the expiry string with the local clock, and ToString
 * gives a one-line summary.
 */
using System;
using System.Collections.Generic;
using TelriVik;
using TelriVik.Data;
using JetBrains.Annotations;

namespace TelriVik.Data
{
    public class Trade
    {
        [CanBeNull] public string completedAt;
        public string createdAt;
        /// <summary>
        /// -1 stands for no token id until one is assigned.
        /// </summary>
        public int proposer_token_id = -1;
        public int recipient_token_id = -1;
        public string expiresAt;
        public int status; //0 = Pending, 1 = Cancelled, 2 = Rejected, 3 = Unable to complete, 4 = Completed
        public string id;
        public List<Item> offered_items = new List<Item>();
        public List<Item> desired_items = new List<Item>();

        public bool HasExpired()
        {
            // The string is parsed with the current culture and compared with local time, so an
            // expiry exactly equal to now already counts as expired.
            return System.DateTime.Now >= DateTime.Parse(expiresAt);
        }

        public override string ToString()
        {
            return
                $"{id} @ {status} with {offered_items.Count} offered and {desired_items.Count} desired, expiring at {expiresAt}";
        }

        /// <summary>
        /// Members take values 0 to 4 in declared order, so casting status to this enum yields the
        /// matching name.
        /// </summary>
        public enum TradeStatus
        {
            Pending,
            Cancelled,
            Rejected,
            UnableToComplete,
            Completed
        }
    }
}
