// Stand-in for Unity: UnityEngine.Shader (property name to id).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> Ids = new Dictionary<string, int>();

        private Shader() { }

        /// <summary>The same name always gives the same id, distinct names distinct ids.</summary>
        public static int PropertyToID(string name)
        {
            lock (Ids)
            {
                if (!Ids.TryGetValue(name, out int id))
                {
                    id = Ids.Count + 1;
                    Ids[name] = id;
                }
                return id;
            }
        }
    }
}
