using UnityEngine;

namespace Templates
{
    /// <summary>
    /// This is a simple example of how a component script in unity would look like
    /// the script has to be attached to a game object as a component.
    /// </summary>
    public class TemplateComponent : MonoBehaviour
    {
        #region Fields

        #endregion

        #region Properties
        /// <summary>
        /// Private yet serialized, so the inspector can edit it while code goes through the
        /// property.
        /// </summary>
        [SerializeField] string _samplePublicText;
        /// <summary>
        /// No validation; values set from code overwrite what the inspector stored.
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




        // Start is called before the first frame update
        protected void Start()
        {

        }

        // Update is called once per frame
        protected void Update()
        {

        }


        #region DemoFunctions

        /// <summary>
        /// Empty stub; nothing is called when it is invoked.
        /// </summary>
        public void Target_OnCompleted(string message)
        {

        }

        /// <summary>
        /// Both sample methods return their input unchanged.
        /// </summary>
        public string SamplePublicMethod(string message)
        {
            return message;
        }

        string SamplePrivateMethod(string message)
        {
            return message;
        }
        #endregion
    }
}
