// Stand-in for Unity Addressables: UnityEngine.ResourceManagement.ResourceLocations.IResourceLocation (where an asset
// lives); the game reads a location through ToString(), which gives InternalId as in Unity.
namespace UnityEngine.ResourceManagement.ResourceLocations
{
    public interface IResourceLocation
    {
        string InternalId { get; }
        string PrimaryKey { get; }
    }

    internal sealed class ResourceLocation : IResourceLocation
    {
        public ResourceLocation(string internalId, string primaryKey)
        {
            InternalId = internalId;
            PrimaryKey = primaryKey;
        }

        public string InternalId { get; }
        public string PrimaryKey { get; }
        public override string ToString() => InternalId;
    }
}
