/*
 * Builds the root of the type-metrics XML report from a TypeMetricsCollection, wrapping each item
 * in a TypeWrapper under a TypesWrapper stamped with the solution name and current time.
 */
using System;
using System.Xml.Serialization;
using TalreLio.CodeItRight.CodeMetrics.Export;

namespace TalreLio.CodeItRight.CodeMetrics.Export
{
	[XmlTypeAttribute("CodeItRightTypeMetricsReport", IncludeInSchema=false)]
	public sealed class TypeMetricsReportWrapper
	{
		[XmlAttributeAttribute("Version")]
		public string _version = "1.0";

		[XmlElementAttribute("TypeMetrics")]
		public TypesWrapper _types = new TypesWrapper();

		public TypeMetricsReportWrapper()
		{
		}

		public TypeMetricsReportWrapper(string solutionName, TypeMetricsCollection typeMetrics)
		{
			if (typeMetrics != null)
			{
				int count = typeMetrics.Count;
				// Index i matches item i; items whose Type is null leave a null entry.
				TypeWrapper[] typesList = new TypeWrapper[count];

				for (int i = 0; i < count; i++)
				{
					TypeMetricsItem item = typeMetrics[i];
					if (item.Type != null)
					{
						typesList[i] = new TypeWrapper(item);
					}
				}

				_types.Types = typesList;
				_types.Solution = solutionName;
				// Formatted with the current culture's 'G' pattern.
				_types.Date = DateTime.Now.ToString("G");
			}
		}
	}
}
