using System;
using System.Collections.Generic;
using System.Xml.Schema;
using System.Xml.Serialization;
using TalreLio.CodeItRight.Sdk.Core.Rules;

namespace TalreLio.CodeItRight
{
	/// <summary>
	/// Main class for storing analyzation results.
	/// </summary>
	[Serializable]
	public sealed class ViolationsReport
	{
		/// <summary>
		/// A public parameterless constructor is kept so that serializers can create the object.
		/// </summary>
		public ViolationsReport()
		{
		}

		/// <summary>
		/// List of violations/results.
		/// </summary>
		public List<IRule> Violations { get; set; }

		/// <summary>
		/// List of excluded projects and/or files and/or rules and/or results.
		/// </summary>
		public Excludes Excludes { get; set; }

		/// <summary>
		/// Number of critical errors in all violations/results.
		/// </summary>
		public int CriticalErrorCount { get; set; }

		/// <summary>
		/// Number of errors in all violations/results.
		/// </summary>
		public int ErrorCount { get; set; }

		/// <summary>
		/// Number of critical warnings in all violations/results.
		/// </summary>
		public int CriticalWarningCount { get; set; }

		/// <summary>
		/// Number warnings in all violations/results.
		/// </summary>
		public int WarningCount { get; set; }

		/// <summary>
		/// Number of information violations/results.
		/// </summary>
		public int InformationCount { get; set; }
	}
}
