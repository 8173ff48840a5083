using System.Reflection;

namespace TelriVik.Tests
{
    /// <summary>Sets a serialized field the way a scene file would hold it.</summary>
    internal static class Scene
    {
        public static void Set(object target, string field, object value)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f == null) continue;
                f.SetValue(target, value);
                return;
            }
            throw new System.MissingFieldException(target.GetType().Name, field);
        }
    }
}
