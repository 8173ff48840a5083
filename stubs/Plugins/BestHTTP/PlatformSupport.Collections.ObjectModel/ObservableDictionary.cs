// Stand-in for BestHTTP's PlatformSupport.Collections.ObjectModel.ObservableDictionary: the game only builds one and
// adds to it (the socket query parameters); nothing observes it, so a plain dictionary does.
using System.Collections.Generic;

namespace PlatformSupport.Collections.ObjectModel
{
    public class ObservableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
    }
}
