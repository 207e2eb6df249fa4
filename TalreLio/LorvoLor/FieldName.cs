using TalreLio.GhostDoc;
using System.ComponentModel;

namespace TalreLio.LorvoLor
{
	/// <summary>
	/// The name of a field, split into words.
	/// </summary>
	public class FieldName : MemberName
	{
		private Words m_objWords;

		/// <summary>
		/// Verifies whether the field name matches the specified match condition, e.g. starts with, ends with, has specified name.
		/// </summary>
		/// <param name="fieldName"></param>
		/// <param name="matchCondition"></param>
		/// <returns><see langword="true"/> if the field name is matches the match condition, otherwise <see langword="false"/>.</returns>
		public static bool IsMatch(FieldName fieldName, MatchCondition matchCondition)
		{
			// Matching runs against FullName, not against ActualName, which the words come from.
			return matchCondition.Match(fieldName.FullName);
		}

		/// <summary>
		/// Gets the individual words of the field name.
		/// </summary>
		[Discoverable]
		[Description("The individual words of the name.")]
		public Words Words
		{
			get
			{
				return m_objWords;
			}
		}

		public FieldName(RuleConfiguration configuration, string fullFieldName) : base(configuration, fullFieldName)
		{
			// Words are built from ActualName, which may differ from the full name passed in.
			m_objWords = new Words(configuration, ActualName);
		}
	}
}
