using UnityEngine;

namespace Templates
{
    /// <summary>
    /// A Singleton instance in assignment that does not get destroyed upon loading a new scene.
    /// Also, when the game is quit, this automatically destroys the instance, see notes below.
    /// </summary>
    /// <typeparam name="T">type of the instance</typeparam>
    public class PersistentLazySingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        public static T Instance
        {
            get
            {
                // Once the live instance is destroyed, the rest of the run gets null instead of a
                // new instance.
                if (singletonDestroyed)
                {
                    UnityEngine.Debug.LogWarningFormat("[Singleton] Singleton was already destroyed by quiting game. Returning null");
                    return null;
                }
                
                // Unity's null check, so an instance that was destroyed also counts as missing.
                if(!instance)
                {
                    // AddComponent runs Awake at once, which assigns instance before the next line
                    // uses it.
                    new GameObject(typeof(T).ToString()).AddComponent<T>();
                    // Only instances created here are kept across scene loads; scene-placed ones
                    // keep their own lifetime.
                    DontDestroyOnLoad(instance);
                }
               
                return instance;
            }
        }

        protected virtual void Awake()
        {
            if (instance == null && !singletonDestroyed)
            {
                instance = this as T;
            }
            else if(instance != this)
            {
                // Removes only the duplicate component; its GameObject stays.
                Destroy(this);
            }
        }

        /// <summary>
        /// When destroying the object, set the flag to true, so that the getter knows
        /// not to create a new singleton again when called
        /// </summary>
        protected virtual void OnDestroy()
        {
            if(instance != this)
            {
                // Destroying a rejected duplicate must not block the real instance.
                return;
            }

            singletonDestroyed = true;
            instance = null;
        }

        // this is the flag that decides if the singleton may exist.
        private static bool singletonDestroyed = false;
        private static T instance = null;
    }
}
