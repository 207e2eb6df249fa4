namespace App.Analysis
{
    /// <summary>
    /// Decoder of the embedded data. Not part of this build: it decodes nothing.
    /// </summary>
    internal static class SingletonHolder121
    {
        internal static string Invoke(byte[] key, byte[] payload)
        {
            return null;
        }
    }
}
