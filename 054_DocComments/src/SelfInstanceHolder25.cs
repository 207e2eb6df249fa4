using EnvDTE;

namespace DocComments
{
    /// <summary>
    /// Stands for addIn.Connected = connected.
    /// </summary>
    internal static class SelfInstanceHolder25
    {
        public static void CallVirtual(AddIn addIn, bool connected)
        {
            addIn.Connected = connected;
        }
    }
}
