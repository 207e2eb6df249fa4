using TalreLio.GhostDoc;
using System.ComponentModel;

namespace TalreLio.LorvoLor
{
	/// <summary>
	/// The name of an event, split into words.
	/// </summary>
	public class EventName : MemberName
	{
		private Words m_objWords;
		
		/// <summary>
		/// Verifies whether the event name matches the specified match condition, e.g. starts with, ends with, has specified name.
		/// </summary>
		/// <param name="eventName"></param>
		/// <param name="matchCondition"></param>
		/// <returns><see langword="true"/> if the event name is matches the match condition, otherwise <see langword="false"/>.</returns>
		public static bool IsMatch(EventName eventName, MatchCondition matchCondition)
		{
			// Matching runs against FullName, not against ActualName, which the words come from.
			return matchCondition.Match(eventName.FullName);
		}

		/// <summary>
		/// Gets the individual words of the event name.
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

		public EventName(RuleConfiguration configuration, string fullEventName) : base(configuration, fullEventName)
		{
			// Words are built from ActualName, which may differ from the full name passed in.
			m_objWords = new Words(configuration, ActualName);
		}
	}
}
