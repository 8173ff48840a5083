/*
 * Caches WaitForSeconds objects by duration in hundredths of a second so coroutines reuse them
 * instead of allocating on each yield; WaitForEndOfFrame is one shared instance.
 */
using System.Collections.Generic;
using UnityEngine;
public static class Wait
{
    static readonly int refLimit = 100;
    static Dictionary<int, WaitForSeconds> caches = new Dictionary<int, WaitForSeconds>();
    public static WaitForEndOfFrame WaitForEndOfFrame { get; } = new WaitForEndOfFrame();

    /// <summary>
    /// Keys 1 to 1000 cover 0.01 up to just over 10 seconds; 0.005 gives key 0 and a fresh object.
    /// 0.25 and 0.256 share key 25 and reuse whichever instance was made first.
    /// </summary>
    public static WaitForSeconds WaitForSeconds(float seconds)
    {
        var key = GetKey(seconds);

        if (key < 1 || key > 1000)
        {
            Debug.Log("<color=yellow><b> Seconds is out of range, returning an uncached WaitForSeconds</b></color>");
            return new WaitForSeconds(seconds);
        }
        else
        {
            if (!caches.ContainsKey(key))
            {
                caches.Add(key, new WaitForSeconds(seconds));
            }

            return caches[key];
        }
    }

    /// <summary>
    /// The cast truncates toward zero, so 0.019 seconds gives key 1.
    /// </summary>
    static int GetKey(float seconds)
    {
        return (int)(seconds * 100);
    }
}
