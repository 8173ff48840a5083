/*
 * Carries a list of unsocket results, each pairing a success flag with the returned item.
 */
using System.Collections.Generic;
using TelriVik.Data;
using Newtonsoft.Json;
using UnityEngine;

internal class RetrievedGemData
{
    public List<RetrievedGemItem> unsocketResults;

    public class RetrievedGemItem
    {
        public bool success;
        public LeanItem item;
    }
}
