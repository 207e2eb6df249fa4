using System;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for tuple.Item2.
    /// </summary>
    internal static class StaticHolder17
    {
        public static T2 Get<T1, T2>(Tuple<T1, T2> tuple)
        {
            return tuple.Item2;
        }
    }
}
