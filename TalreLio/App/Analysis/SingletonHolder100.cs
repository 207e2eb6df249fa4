namespace App.Analysis
{
    /// <summary>
    /// A framework call the registration tool makes through this holder.
    /// </summary>
    internal static class SingletonHolder100
    {
        internal static char Invoke(string value, int index)
        {
            return value[index];
        }
    }
}
