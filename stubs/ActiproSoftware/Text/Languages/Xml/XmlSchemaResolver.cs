// Stand-in for the XML schema resolver of ActiproSoftware.Text.Languages.Xml (a code editor library; not served on NuGet
// for net48 here): the XML schemas an XML language completes against. The stand-in records the schema files; it
// completes nothing.
using System.Collections.Generic;

namespace ActiproSoftware.Text.Languages.Xml
{
    public class XmlSchemaResolver
    {
        private readonly List<string> schemaFiles = new List<string>();

        public string DefaultNamespace { get; set; }

        public void AddSchemaFromFile(string path)
        {
            schemaFiles.Add(path);
        }
    }
}
