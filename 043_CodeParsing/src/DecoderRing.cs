using System.Xml;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: the XML text of a flag.
    /// </summary>
    internal static class DecoderRing
    {
        public static string Format(ref bool value)
        {
            return XmlConvert.ToString(value);
        }
    }
}
