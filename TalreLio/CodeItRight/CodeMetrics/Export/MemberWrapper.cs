/*
 * One Member element of the member-metrics report: project, namespace, type and member name as
 * attributes and four metric counts as elements.
 */
using System;
using System.Xml.Serialization;
using TalreLio.CodeItRight.CodeMetrics.Export;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.CodeMetrics.Export
{
	[XmlRootAttribute("Member")]
	public sealed class MemberWrapper
	{
		[XmlAttributeAttribute("project")]
		public string Project;
		
		[XmlAttributeAttribute("namespace")]
		public string Namespace;
			
		[XmlAttributeAttribute("type")]
		public string Type;
		
		[XmlAttributeAttribute("name")]
		public string Name;
		
		[XmlElementAttribute("CyclomaticComplexity")]
		public int CyclomaticComplexity;
		
		[XmlElementAttribute("LinesOfCode")]
		public int LinesOfCode;
		
		[XmlElementAttribute("StatementsCount")]
		public int StatementsCount;
		
		[XmlElementAttribute("LocalsCount")]
		public int LocalsCount;

		public MemberWrapper()
		{
		}

		/// <summary>
		/// The four names are read from the wrapped code-model member, not from the item's own
		/// Project, Namespace and Type, so the member, its project file, project, parent type and
		/// that type's namespace must all be non-null.
		/// </summary>
		public MemberWrapper(MemberMetricsItem item)
		{
			Name = item.Member.Member.Name;
			Project = item.Member.Member.ProjectFile.Project.Name;
			Namespace = item.Member.Member.Parent.Namespace.FullyQualifiedName;
			Type = item.Member.Member.Parent.FullyQualifiedName;
			// Metric values are copied unchanged from the item.
			CyclomaticComplexity = item.CyclomaticComplexity;
			LinesOfCode = item.LinesOfCode;
			StatementsCount = item.StatementsCount;
			LocalsCount = item.LocalsCount;
		}
	}
}
