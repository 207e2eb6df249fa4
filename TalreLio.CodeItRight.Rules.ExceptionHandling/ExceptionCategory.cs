/*
 * Declares a serializable enumeration of three named values with explicit numbers zero to two.
 */
using System;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Utils;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Rules.ExceptionHandling
{
    [Serializable]
    public enum ExceptionCategory
    {
        /// <summary>
        /// Zero is the value any unassigned field of this type holds by default.
        /// </summary>
        None = 0,
        General = 1,
        Reserved = 2,
    }
}
