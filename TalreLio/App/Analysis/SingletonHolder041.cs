namespace App.Analysis
{
    /// <summary>
    /// Key of the embedded data. Not part of this build: there is none.
    /// </summary>
    internal static class SingletonHolder041
    {
        internal static byte[] Call()
        {
            return null;
        }
    }
}
