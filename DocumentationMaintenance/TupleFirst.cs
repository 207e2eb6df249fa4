using System;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for tuple.Item1.
    /// </summary>
    internal static class TupleFirst
    {
        public static T1 Get<T1, T2>(Tuple<T1, T2> tuple)
        {
            return tuple.Item1;
        }
    }
}
