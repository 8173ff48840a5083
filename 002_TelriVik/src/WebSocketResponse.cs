/*
 * Holds a status plus a list of strings. ToString prints each item followed by ", " inside
 * brackets, so data must be non-null.
 */
using System.Collections.Generic;
using TelriVik.GameConstants;
using Newtonsoft.Json;

public class WebSocketResponse
{
    public readonly string status;
    public readonly List<string> data;

    override public string ToString()
    {
        string log = " Status : " + status + " [";
        foreach (var item in data)
        {
            log += item + ", ";
        }
        log += "]";
        return log;
    }
}
