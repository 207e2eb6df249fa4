/*
 * Holds the member rows with solution and date; with no declared constructor, the implicit public
 * one serves XmlSerializer.
 */
using System.Xml.Serialization;

namespace TalreLio.CodeItRight.CodeMetrics.Export
{
	[XmlRootAttribute("Members")]
	public sealed class MembersWrapper
	{
		[XmlAttributeAttribute("solution")]
		public string Solution;
			
		[XmlAttributeAttribute("date")]
		public string Date;

		[XmlElementAttribute("Member")]
		public MemberWrapper[] Members;
	}
}
