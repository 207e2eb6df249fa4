using System.Collections;
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: comparing two regions.
    /// </summary>
    internal static class InstanceHolder56
    {
        public static int Compare(IRegion first, IRegion second)
        {
            return Comparer.Default.Compare(first, second);
        }
    }
}
