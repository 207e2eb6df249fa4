/*
 * Declares a parameterless delegate returning whether some condition holds.
 */
namespace DocumentationMaintenance
{
	internal delegate bool ConditionCheck();
}
