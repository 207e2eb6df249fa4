using System;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for left == right.
    /// </summary>
    internal static class SingletonHolder082
    {
        public static bool AreTypesEqual(Type left, Type right)
        {
            return left == right;
        }
    }
}
