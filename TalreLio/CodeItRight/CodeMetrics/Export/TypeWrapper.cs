/*
 * One Type element of the type-metrics report: project, namespace and name as attributes and six
 * structure counts as elements.
 */
using System;
using System.Xml.Serialization;
using TalreLio.CodeItRight.CodeMetrics.Export;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.CodeMetrics.Export
{
	[XmlRootAttribute("Type")]
	public sealed class TypeWrapper
	{
		[XmlAttributeAttribute("project")]
		public string Project;
		
		[XmlAttributeAttribute("namespace")]
		public string Namespace;
			
		[XmlAttributeAttribute("name")]
		public string Name;
		
		[XmlElementAttribute("DepthOfInheritance")]
		public int DepthOfInheritance;
		
		[XmlElementAttribute("FieldsCount")]
		public int FieldsCount;
		
		[XmlElementAttribute("MethodsCount")]
		public int MethodsCount;
		
		[XmlElementAttribute("PropertiesCount")]
		public int PropertiesCount;
		
		[XmlElementAttribute("EventsCount")]
		public int EventsCount;

		[XmlElementAttribute("NestedTypesCount")]
		public int NestedTypesCount;

		public TypeWrapper()
		{
		}

		/// <summary>
		/// Counts and Namespace are copied from the item, while the name is the wrapped type's
		/// fully qualified name rather than the display text the item's type wrapper shows; the
		/// item's Project and Type wrappers must both be non-null.
		/// </summary>
		public TypeWrapper(TypeMetricsItem item)
		{
			DepthOfInheritance = item.DepthOfInheritance;
			EventsCount = item.EventsCount;
			FieldsCount = item.FieldsCount;
			MethodsCount = item.MethodsCount;
			// A null Namespace is left out of the output, since XmlSerializer writes no attribute
			// for a null string.
			Namespace = item.Namespace;
			NestedTypesCount = item.NestedTypesCount;
			Project = item.Project.Project.Name;
			PropertiesCount = item.PropertiesCount;
			Name = item.Type.Type.FullyQualifiedName;
		}
	}
}
