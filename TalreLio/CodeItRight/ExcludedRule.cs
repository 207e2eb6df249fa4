using System;
using System.Xml.Serialization;
using TalreLio.CodeItRight.Sdk.Core.Rules;

namespace TalreLio.CodeItRight
{
	/// <summary>
	/// Contains serialized rule to exclude.
	/// </summary>
	[Serializable]
	public sealed class ExcludedRule
	{
		/// <summary>
		/// The parameterless constructor lets serializers create an empty instance.
		/// </summary>
		public ExcludedRule()
		{
		}

		/// <summary>
		/// Serialized rule to exclude.
		/// </summary>
		public IRule Rule { get; set; }
	}
}
