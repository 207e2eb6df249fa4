namespace TalreLio.Core.Utils
{
    /// <summary>
    /// Decoder of the strings the core keeps as byte arrays. Not part of this build: it decodes
    /// nothing and returns no text.
    /// </summary>
    public static class DragonFly
    {
        public static string GetString(byte[] key, byte[] data)
        {
            return null;
        }
    }
}
