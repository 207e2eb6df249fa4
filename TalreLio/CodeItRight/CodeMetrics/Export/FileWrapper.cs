/*
 * One File element of the file-metrics report, with project and file name as attributes and five
 * line and type counts as child elements.
 */
using System.Xml.Serialization;
using TalreLio.CodeItRight.CodeMetrics.Export;

namespace TalreLio.CodeItRight.CodeMetrics.Export
{
	[XmlRootAttribute("File")]
	public sealed class FileWrapper
	{
		[XmlAttributeAttribute("project")]
		public string Project;
		
		[XmlAttributeAttribute("name")]
		public string Name;

		[XmlElementAttribute("TypesCount")]
		public int TypesCount;
		
		[XmlElementAttribute("CodeLinesCount")]
		public int CodeLinesCount;
			
		[XmlElementAttribute("LinesCount")]
		public int LinesCount;
		
		[XmlElementAttribute("EmptyLinesCount")]
		public int EmptyLinesCount;
		
		[XmlElementAttribute("CommentedLinesCount")]
		public int CommentedLinesCount;

		public FileWrapper()
		{
		}

		/// <summary>
		/// Needs an item whose File and Project wrappers are both non-null; the names come from the
		/// wrapped project file and project, and the counts are copied unchanged.
		/// </summary>
		public FileWrapper(CodeMetricsItem item)
		{
			Name = item.File.ProjectFile.Name;
			Project = item.Project.Project.Name;
			TypesCount = item.Types;
			CodeLinesCount = item.CodeLines;
			LinesCount = item.Lines;
			EmptyLinesCount = item.EmptyLines;
			CommentedLinesCount = item.CommentedLines;
		}
	}
}
