// Stand-in for Unity: UnityEngine.Device.Application (only what the game calls).
namespace UnityEngine.Device
{
    public static class Application
    {
        public static RuntimePlatform platform => UnityEngine.Application.platform;
    }
}
