using System;

namespace TalreLio.CodeItRight.Rules.Interoperability
{
    /// <summary>
    /// Messages of the exceptions the rules' corrections throw; each is a format string of the
    /// arguments its thrower passes.
    /// </summary>
    internal static class CorrectExceptions
    {
        /// <summary>
        /// {0}: the display name of the member that is used outside its type.
        /// </summary>
        internal const string MemberUsedOutsideTypeException = "Can't make \"{0}\" protected because it is used outside its type.";
    }
}
