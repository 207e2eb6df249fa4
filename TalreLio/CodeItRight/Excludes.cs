using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.CodeItRight.Sdk.Core.Rules;

namespace TalreLio.CodeItRight
{
	/// <summary>
	/// List of all projects, files, rules and results excluded from analysis.
	/// </summary>
	[Serializable]
	public sealed class Excludes
	{
		/// <summary>
		/// The constructor leaves all four lists null, so readers must check each one before using
		/// it.
		/// </summary>
		public Excludes()
		{
		}

		/// <summary>
		/// List of all excluded projects.
		/// </summary>
		public List<ExcludedProject> Projects { get; set; }

		/// <summary>
		/// List of all excluded files.
		/// </summary>
		public List<ExcludedFile> Files { get; set; }

		/// <summary>
		/// List of all excluded rules.
		/// </summary>
		public List<ExcludedRule> Rules { get; set; }

		/// <summary>
		/// List of all excluded results/violations.
		/// </summary>
		public List<ExcludedViolation> Violations { get; set; }
	}
}
