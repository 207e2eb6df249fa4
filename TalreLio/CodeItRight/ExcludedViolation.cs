using System;
using System.Xml.Serialization;
using TalreLio.CodeItRight.Sdk.Core.Rules;

namespace TalreLio.CodeItRight
{
	/// <summary>
	/// Contains serialized violation to exclude.
	/// </summary>
	[Serializable]
	public sealed class ExcludedViolation
	{
		/// <summary>
		/// The parameterless constructor lets serializers create an empty instance.
		/// </summary>
		public ExcludedViolation()
		{
		}

		/// <summary>
		/// Serialized violation to exclude.
		/// </summary>
		public IRule Violation { get; set; }
	}
}
