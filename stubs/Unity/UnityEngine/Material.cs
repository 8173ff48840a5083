// Stand-in for Unity: UnityEngine.Material — keeps the property values set on it, keyed by Shader.PropertyToID.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private readonly Dictionary<int, Color> _colors = new Dictionary<int, Color>();
        private readonly Dictionary<int, float> _floats = new Dictionary<int, float>();
        private readonly Dictionary<int, int> _ints = new Dictionary<int, int>();

        /// <summary>What a renderer without a material of its own draws with.</summary>
        internal static readonly Material Default = new Material { name = "Sprites-Default" };

        /// <summary>A blank placeholder with no properties set.</summary>
        private Material() { }

        public Material(Material source)
        {
            name = source.name;
            foreach (var p in source._colors) _colors[p.Key] = p.Value;
            foreach (var p in source._floats) _floats[p.Key] = p.Value;
            foreach (var p in source._ints) _ints[p.Key] = p.Value;
        }

        public void SetColor(int nameID, Color value) => _colors[nameID] = value;
        public void SetFloat(int nameID, float value) => _floats[nameID] = value;
        public void SetInt(string name, int value) => _ints[Shader.PropertyToID(name)] = value;
    }
}
