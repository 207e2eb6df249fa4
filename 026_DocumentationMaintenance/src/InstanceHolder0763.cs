using System;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for Type.IsAssignableFrom(c): whether an object of the second type is one of the first.
    /// </summary>
    internal static class InstanceHolder0763
    {
        public static bool IsAssignableFrom(Type type, Type c)
        {
            return type.IsAssignableFrom(c);
        }

        public static bool IsTypeOf(Type type, Type c)
        {
            return type.IsAssignableFrom(c);
        }

        public static bool Invoke(Type type, Type c)
        {
            return type.IsAssignableFrom(c);
        }

        public static bool TypeEquals(Type type, Type c)
        {
            return type.IsAssignableFrom(c);
        }

        public static bool IsMatch(Type type, Type c)
        {
            return type.IsAssignableFrom(c);
        }
    }
}
