using System.Collections;

namespace DocComments
{
    /// <summary>
    /// Stands for enumerator.Current.
    /// </summary>
    internal static class Holder099
    {
        public static object CallVirtual(IEnumerator enumerator)
        {
            return enumerator.Current;
        }
    }
}
