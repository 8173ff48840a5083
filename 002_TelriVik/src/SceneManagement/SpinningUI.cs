using UnityEngine;

namespace SceneManagement
{
    public class SpinningUI : MonoBehaviour
    {
        /// <summary>
        /// Degrees per second, so 200 is one full turn in 1.8 seconds.
        /// </summary>
        public float rotateSpeed = 200;
        RectTransform rectComponent;
        // Start is called before the first frame update
        void Start()
        {
            rectComponent = GetComponent<RectTransform>();
        }

        // Update is called once per frame
        void Update()
        {
            // Scaled by deltaTime, so the spin follows Time.timeScale and stops when it is 0.
            rectComponent.Rotate(0f, 0f, rotateSpeed * Time.deltaTime);
        }
    }
}
