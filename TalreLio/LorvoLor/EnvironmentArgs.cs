using TalreLio.GhostDoc;
using System;
using System.ComponentModel;

namespace TalreLio.LorvoLor
{
	/// <summary>
	/// Represents a class which provides information about the environment, e.g. date and machine.
	/// </summary>
	public class EnvironmentArgs : RuleArgs
	{
		/// <summary>
		/// Context that offers only environment details.
		/// </summary>
		private EnvironmentInfo m_objEnvironment;

		/// <summary>
		/// Gets information about the environment, e.g. user name, computer name, date and time.
		/// </summary>
		[Discoverable]
		[Description("Information about the current environment.")]
		public EnvironmentInfo Environment
		{
			get { return m_objEnvironment; }
		}
		
		public EnvironmentArgs(RuleConfiguration configuration,
			string existingDocumentationXml,
			string inheritedDocumentationXml) : base(configuration, existingDocumentationXml, inheritedDocumentationXml)
		{
			m_objEnvironment = new EnvironmentInfo();
		}
	}
}
