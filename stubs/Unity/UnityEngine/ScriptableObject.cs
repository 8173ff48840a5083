// Stand-in for Unity: UnityEngine.ScriptableObject (CreateInstance runs Awake and OnEnable, as Unity does).
using System;
using System.Reflection;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            SerializedFields.FillValues(so);
            Message(so, "Awake");
            Message(so, "OnEnable");
            return so;
        }

        private static void Message(ScriptableObject so, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = so.GetType(); t != null && t != typeof(ScriptableObject); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, flags, null, Type.EmptyTypes, null);
                if (m == null) continue;
                try
                {
                    m.Invoke(so, null);
                }
                catch (TargetInvocationException e)
                {
                    PlayerLoop.Report(e.InnerException ?? e);
                }
                return;
            }
        }
    }
}
