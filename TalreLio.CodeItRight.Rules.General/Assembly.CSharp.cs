/*
 * Declares serializable enums for rule settings: a letter-case style, a binary-or-text comparison
 * mode, and an off/on switch.
 */
using System;

namespace TalreLio.CodeItRight.Rules.General
{
    [Serializable]
    public enum CaseOption
    {
        None,
        Camel,
        Pascal,
        Upper
    }

    [Serializable]
    public enum CompareAction
    {
        Binary,
        Text
    }

    [Serializable]
    public enum SwitchAction
    {
        Off,
        On
    }

}
