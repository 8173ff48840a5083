/*
 * Sample plain class with a string property backed by a field, an empty completion handler, and
 * two methods that return their argument unchanged.
 */
using UnityEngine;

namespace Templates
{
    /// <summary>
    /// This is a simple example of a class definition
    /// (non-monobehavior type)
    /// </summary>
    public class TemplateClass
    {
        string _samplePublicText;

        /// <summary>
        /// Reads and writes the backing field directly with no checks, so null is stored as given.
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


        #region DemoFunctions

        public void Target_OnCompleted(string message)
        {

        }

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
