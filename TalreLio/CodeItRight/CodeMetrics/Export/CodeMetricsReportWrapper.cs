/*
 * Builds the root object for the file-metrics XML report by copying the CodeMetricsCollection into
 * FileWrapper rows inside a FilesWrapper stamped with the solution name and the current time.
 */
using System;
using System.Xml.Serialization;
using TalreLio.CodeItRight.CodeMetrics.Export;

namespace TalreLio.CodeItRight.CodeMetrics.Export
{
	[XmlTypeAttribute("CodeItRightCodeMetricsReport", IncludeInSchema=false)]
	public sealed class CodeMetricsReportWrapper
	{
		[XmlAttributeAttribute("Version")]
		public string _version = "1.0";

		[XmlElementAttribute("CodeMetrics")]
		public FilesWrapper _files = new FilesWrapper();

		public CodeMetricsReportWrapper()
		{
		}

		public CodeMetricsReportWrapper(string solutionName, CodeMetricsCollection codeMetrics)
		{
			if (codeMetrics != null)
			{
				int count = codeMetrics.Count;
				// One slot per item, so slot i matches item i; items without a file leave their
				// slot null.
				FileWrapper[] filesList = new FileWrapper[count];

				for (int i = 0; i < count; i++)
				{
					CodeMetricsItem item = codeMetrics[i];
					if (item.File != null)
					{
						filesList[i] = new FileWrapper(item);
					}
				}

				_files.Files = filesList;
				_files.Solution = solutionName;
				// 'G' is the current culture's general date and long time pattern.
				_files.Date = DateTime.Now.ToString("G");
			}
		}
	}
}
