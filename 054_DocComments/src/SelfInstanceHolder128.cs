using EnvDTE;

namespace DocComments
{
    /// <summary>
    /// Stands for addIns.Update().
    /// </summary>
    internal static class SelfInstanceHolder128
    {
        public static void CallVirtual(AddIns addIns)
        {
            addIns.Update();
        }
    }
}
