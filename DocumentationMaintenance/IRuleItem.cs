using TalreLio.GhostDoc;

namespace DocumentationMaintenance
{
	/// <summary>
	/// This delegate is used to configure a rule. It receives the rule's configuration object.
	/// </summary>
	/// <param name="ruleConfiguration">the configuration object.</param>
	internal delegate void RuleConfigurationAction( RuleConfiguration ruleConfiguration );
}
