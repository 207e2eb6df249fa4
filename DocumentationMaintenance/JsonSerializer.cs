using System.Web.Script.Serialization;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for serializer.Serialize(value).
    /// </summary>
    internal static class JsonSerializer
    {
        public static string Serialize(JavaScriptSerializer serializer, object value)
        {
            return serializer.Serialize(value);
        }
    }
}
