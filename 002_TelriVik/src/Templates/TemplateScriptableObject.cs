using UnityEngine;

namespace Templates
{
    /// <summary>
    /// This is a simple example of how a scriptable object script definition should look like
    /// Scriptable objects are non mono-behavior classes that can be used to store data assets
    /// in a unity project. You can create the scripable object instance using this path:
    /// Right click on project win -> Create -> [MyProject] -> TemplateScriptableObject
    /// </summary>
    [CreateAssetMenu(fileName = "TemplateScriptableObject", menuName = "[MyProject]/TemplateScriptableObject", order = 0)]
    public class TemplateScriptableObject : ScriptableObject
    {
        #region Fields


        #endregion

        #region Properties
        /// <summary>
        /// Serialized into the asset, so each created asset keeps its own value.
        /// </summary>
        [SerializeField] string _samplePublicText;

        /// <summary>
        /// Reads and writes the asset's field directly with no checks.
        /// </summary>
        public string SamplePublicText
        {
            get
            {
                return _samplePublicText;
            }
            set
            {
                _samplePublicText = value;
            }
        }
        #endregion
        /// <summary>
        /// Runs when the asset is loaded or created; empty here.
        /// </summary>
        protected void OnEnable()
        {

        }
    }
}
