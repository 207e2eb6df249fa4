using System.Globalization;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: the invariant culture.
    /// </summary>
    internal static class MessageEnvelope
    {
        public static CultureInfo Create()
        {
            return CultureInfo.InvariantCulture;
        }
    }
}
