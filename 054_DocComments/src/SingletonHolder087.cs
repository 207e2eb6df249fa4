using System.Collections;
using EnvDTE;

namespace DocComments
{
    /// <summary>
    /// Stands for addIns.GetEnumerator().
    /// </summary>
    internal static class SingletonHolder087
    {
        public static IEnumerator CallVirtual(AddIns addIns)
        {
            return addIns.GetEnumerator();
        }
    }
}
