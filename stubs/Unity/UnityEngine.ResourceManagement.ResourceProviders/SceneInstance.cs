// Stand-in for Unity Addressables: UnityEngine.ResourceManagement.ResourceProviders.SceneInstance (the scene a load gave).
using UnityEngine.SceneManagement;

namespace UnityEngine.ResourceManagement.ResourceProviders
{
    public struct SceneInstance
    {
        internal SceneInstance(Scene scene) => Scene = scene;

        public Scene Scene { get; }
    }
}
