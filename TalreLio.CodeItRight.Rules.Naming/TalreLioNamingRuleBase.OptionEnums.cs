/*
 * Enums that naming rules expose as configurable settings for letter case, next-character
 * capitalization, and whether an affix must be used or avoided.
 */
using System;

using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Utils;


namespace TalreLio.CodeItRight.Rules.Naming
{
    #region Option Enums
    [Serializable]
    public enum CaseOption
    {
        None,
        Camel,
        Pascal,
        Upper
    };

    [Serializable]
    public enum NextCharCapitalizationStyle
    {
        None,
        Lower,
        Upper
    };

    /// <summary>
    /// When the suffix rule has this set to None, it reports no violation.
    /// </summary>
    [Serializable]
    public enum UsageOption
    {
        None,
        Avoid,
        Use
    };
	#endregion
}
