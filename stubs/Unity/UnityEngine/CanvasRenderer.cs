// Stand-in for Unity: UnityEngine.CanvasRenderer (keeps the material, texture and mesh it is given; nothing is drawn).
namespace UnityEngine
{
    public sealed class CanvasRenderer : Component
    {
        private Material _material;
        private Texture _texture;
        private Mesh _mesh;

        public void SetMaterial(Material material, Texture texture)
        {
            _material = material;
            _texture = texture;
        }

        public void SetMesh(Mesh mesh) => _mesh = mesh;
    }
}
