/*
 * Defines a callback signature for methods that receive one rule configuration.
 */
namespace DocComments {
    internal delegate void RuleConfigurationHandler(TalreLio.GhostDoc.RuleConfiguration ruleConfiguration);
}
