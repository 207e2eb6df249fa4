using System.Reflection;

namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class NotSerializedFieldTest
    {
        public static bool Invoke(FieldInfo field)
        {
            return field.IsNotSerialized;
        }
    }
}
