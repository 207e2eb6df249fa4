/*
 * Lists the kinds of built-in rule profile, with None as zero.
 */
namespace TalreLio.CodeItRight.RulesEngine
{
    public enum BuiltInProfileType
    {
        None = 0x0,
        Default = 0x1,
        InstantReview = 0x2,
    }
}
