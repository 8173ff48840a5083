using UnityEngine;

namespace SceneManagement
{
    /// <summary>
    /// Only meant to be used in editor
    /// </summary>
    public class EditorColdStartup : MonoBehaviour
    {
    }
}
