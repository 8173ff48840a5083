using UnityEngine;

namespace SaveSystem
{
    /// <summary>
    /// Base of the data assets that can be saved and found again (GameSceneSO).
    /// </summary>
    public class SerializableScriptableObject : ScriptableObject
    {
    }
}
