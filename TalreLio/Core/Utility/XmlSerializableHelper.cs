namespace TalreLio.Core.Utility
{
    using System.IO;
    using System.Xml.Serialization;

    /// <summary>
    /// Copies an XML-serializable object by writing it out and reading it back.
    /// </summary>
    public static class XmlSerializableHelper
    {
        public static object Clone(object value)
        {
            XmlSerializer serializer = new XmlSerializer(value.GetType());
            using (MemoryStream stream = new MemoryStream())
            {
                serializer.Serialize(stream, value);
                stream.Position = 0;
                return serializer.Deserialize(stream);
            }
        }
    }
}
