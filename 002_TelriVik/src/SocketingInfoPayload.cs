/*
 * Groups three string-keyed integer maps: socket price, unsocket price and unsocket failure.
 */
using System.Collections.Generic;
using TelriVik.Data;
using Newtonsoft.Json;
using UnityEngine;

internal class SocketingInfoPayload
{
    public Dictionary<string, int> socketPrice;
    public Dictionary<string, int> unsocketPrice;
    public Dictionary<string, int> unsocketFailure;
}
