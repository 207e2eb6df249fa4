using System.Web.Script.Serialization;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for new JavaScriptSerializer().
    /// </summary>
    internal static class JsonSerializerFactory
    {
        public static JavaScriptSerializer Create()
        {
            return new JavaScriptSerializer();
        }
    }
}
