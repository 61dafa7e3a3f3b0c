using System.Reflection;

namespace RenviLix
{
    /// <summary>Copies the values of same-named members from one object to another.</summary>
    public static class ClassDeepCopy
    {
        public static void SynchronizationProperties(object src, object dst)
        {
            foreach (PropertyInfo p in src.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                PropertyInfo d = dst.GetType().GetProperty(p.Name, BindingFlags.Public | BindingFlags.Instance);
                if (p.CanRead && d != null && d.CanWrite && p.GetIndexParameters().Length == 0 && d.PropertyType.IsAssignableFrom(p.PropertyType))
                    d.SetValue(dst, p.GetValue(src));
            }
        }

        public static void SynchronizationFields(object src, object dst)
        {
            foreach (FieldInfo f in src.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                FieldInfo d = dst.GetType().GetField(f.Name, BindingFlags.Public | BindingFlags.Instance);
                if (d != null && !d.IsInitOnly && d.FieldType.IsAssignableFrom(f.FieldType))
                    d.SetValue(dst, f.GetValue(src));
            }
        }
    }
}
