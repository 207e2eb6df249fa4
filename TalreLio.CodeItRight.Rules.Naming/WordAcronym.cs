using System;

namespace TalreLio.CodeItRight.Rules.Naming
{
    /// <summary>
    /// The kind of acronym AcronymsShouldBeCasedCorrectly checks: long ones (three or more letters)
    /// are pascal cased, short ones (two letters) upper cased.
    /// </summary>
    [Serializable]
    public enum WordAcronym
    {
        LongName,
        ShortName
    }
}
