/*
 * Builds the root of the member-metrics XML report, turning each MemberMetricsItem into a
 * MemberWrapper row under a MembersWrapper with the solution name and current time.
 */
using System;
using System.Xml.Serialization;
using TalreLio.CodeItRight.CodeMetrics.Export;

namespace TalreLio.CodeItRight.CodeMetrics.Export
{
	[XmlTypeAttribute("CodeItRightMemberMetricsReport", IncludeInSchema=false)]
	public sealed class MemberMetricsReportWrapper
	{
		[XmlAttributeAttribute("Version")]
		public string _version = "1.0";

		[XmlElementAttribute("MemberMetrics")]
		public MembersWrapper _members = new MembersWrapper();

		public MemberMetricsReportWrapper()
		{
		}

		public MemberMetricsReportWrapper(string solutionName, MemberMetricsCollection memberMetrics)
		{
			// With a null collection, the members element keeps null rows, solution and date.
			if (memberMetrics != null)
			{
				int count = memberMetrics.Count;
				// Slot i mirrors item i; an item without a member leaves a null slot.
				MemberWrapper[] membersList = new MemberWrapper[count];

				for (int i = 0; i < count; i++)
				{
					MemberMetricsItem item = memberMetrics[i];
					if (item.Member != null)
					{
						membersList[i] = new MemberWrapper(item);
					}
				}

				_members.Members = membersList;
				_members.Solution = solutionName;
				_members.Date = DateTime.Now.ToString("G");
			}
		}
	}
}
