// Stand-in for Unity: UnityEngine.Resources (only UnloadUnusedAssets; there is nothing to unload).
namespace UnityEngine
{
    public static class Resources
    {
        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }
}
