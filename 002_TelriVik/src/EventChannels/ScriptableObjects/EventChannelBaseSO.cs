/*
 * Base class for channel assets that adds an editable multi-line description.
 */
using UnityEngine;

namespace EventChannels.ScriptableObjects
{
    public class EventChannelBaseSO : ScriptableObject
    {
        [TextArea] public string description;
    }
}
