using System;

namespace TalreLio.CodeItRight.Rules.Usage
{
	/// <summary>
	/// The fix descriptions (Descriptions.Fix.Rule_n) a Usage rule offers for a field of a type
	/// that is not serializable.
	/// </summary>
	internal enum UsageRuleFixDescriptionOptions
	{
		AddAttributeToFieldAndTypes = 0,
		AddAttributeToFieldOnly = 1
	}
}
