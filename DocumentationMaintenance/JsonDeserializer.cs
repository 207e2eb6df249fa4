using System;
using System.Web.Script.Serialization;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for serializer.Deserialize(input, targetType).
    /// </summary>
    internal static class JsonDeserializer
    {
        public static object Deserialize(JavaScriptSerializer serializer, string input, Type targetType)
        {
            return serializer.Deserialize(input, targetType);
        }
    }
}
