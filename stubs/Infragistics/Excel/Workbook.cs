// Stand-in for Infragistics.Excel.Workbook (Infragistics NetAdvantage, not served by any registry): worksheets saved as an Excel XML spreadsheet.
namespace Infragistics.Excel
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Xml;

    public class Workbook
    {
        private const string Ss = "urn:schemas-microsoft-com:office:spreadsheet";

        public List<Worksheet> Worksheets { get; } = new List<Worksheet>();

        internal Worksheet AddWorksheet(string name)
        {
            Worksheet sheet = new Worksheet(name);
            this.Worksheets.Add(sheet);
            return sheet;
        }

        /// <summary>Writes the worksheets to <paramref name="fileName"/>; numbers stay numbers, other values are written as text.</summary>
        public void Save(string fileName)
        {
            XmlWriterSettings settings = new XmlWriterSettings { Indent = true };
            using (XmlWriter writer = XmlWriter.Create(fileName, settings))
            {
                writer.WriteProcessingInstruction("mso-application", "progid=\"Excel.Sheet\"");
                writer.WriteStartElement("Workbook", Ss);
                writer.WriteAttributeString("xmlns", "ss", null, Ss);
                foreach (Worksheet sheet in this.Worksheets)
                {
                    writer.WriteStartElement("Worksheet", Ss);
                    writer.WriteAttributeString("Name", Ss, sheet.Name);
                    writer.WriteStartElement("Table", Ss);
                    foreach (List<object> row in sheet.Rows)
                    {
                        writer.WriteStartElement("Row", Ss);
                        foreach (object value in row)
                        {
                            bool number = value is int || value is long || value is double || value is decimal || value is float;
                            writer.WriteStartElement("Cell", Ss);
                            writer.WriteStartElement("Data", Ss);
                            writer.WriteAttributeString("Type", Ss, number ? "Number" : "String");
                            writer.WriteString(Convert.ToString(value, CultureInfo.InvariantCulture));
                            writer.WriteEndElement();
                            writer.WriteEndElement();
                        }

                        writer.WriteEndElement();
                    }

                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }
        }
    }
}
