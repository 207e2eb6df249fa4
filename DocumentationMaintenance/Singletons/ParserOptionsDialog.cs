/*
 * Declares a void callback type that receives one rule configuration.
 */
namespace Singletons
{
    internal delegate void RuleConfigurationHandler (TalreLio.GhostDoc.RuleConfiguration ruleConfiguration);
}
