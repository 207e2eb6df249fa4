using System.Collections;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: the number of items of a list.
    /// </summary>
    internal static class WeightTable
    {
        public static int Invoke(ArrayList list)
        {
            return list.Count;
        }
    }
}
