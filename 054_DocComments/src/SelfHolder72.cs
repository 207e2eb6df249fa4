using System.Collections;

namespace DocComments
{
    /// <summary>
    /// Stands for enumerator.MoveNext().
    /// </summary>
    internal static class SelfHolder72
    {
        public static bool CallVirtual(IEnumerator enumerator)
        {
            return enumerator.MoveNext();
        }
    }
}
