/*
 * Holds the file rows of the report, tagged with solution and date; each array entry is written as
 * a repeated File element.
 */
using System.Xml.Serialization;

namespace TalreLio.CodeItRight.CodeMetrics.Export
{
	[XmlRootAttribute("Files")]
	public sealed class FilesWrapper
	{
		[XmlAttributeAttribute("solution")]
		public string Solution;

		[XmlAttributeAttribute("date")]
		public string Date;

		[XmlElementAttribute("File")]
		public FileWrapper[] Files;

		public FilesWrapper()
		{
		}
	}
}
