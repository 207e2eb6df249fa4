namespace TalreLio.Core.Utils
{
    /// <summary>
    /// Key source of the DragonFly strings. Not part of this build: its key is empty.
    /// </summary>
    public sealed class Encoding32
    {
        private static readonly Encoding32 utf8 = new Encoding32();

        private Encoding32()
        {
        }

        public static Encoding32 UTF8
        {
            get { return utf8; }
        }

        public byte[] GetBytes()
        {
            return new byte[0];
        }
    }
}
