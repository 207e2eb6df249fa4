/*
 * Holds the type rows with solution and date; each entry of Types is written as a repeated Type
 * element directly under this one.
 */
using System;
using System.Xml.Serialization;

namespace TalreLio.CodeItRight.CodeMetrics.Export
{
	[XmlRootAttribute("Types")]
	public sealed class TypesWrapper
	{
		[XmlAttributeAttribute("solution")]
		public string Solution;
			
		[XmlAttributeAttribute("date")]
		public string Date;

		[XmlElementAttribute("Type")]
		public TypeWrapper[] Types;

		public TypesWrapper()
		{
		}
	}
}
