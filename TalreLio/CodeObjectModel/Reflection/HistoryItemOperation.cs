/*
 * Names the kinds of edit that the backup service records, and each member carries an ElementText
 * attribute with a readable caption. IBackupService.Backup takes one of these values on every
 * overload. The values are written out explicitly, so reordering the members does not change the
 * number stored for any of them.
 */
using System;

namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// Identifies the operation recorded by the backup service.
    /// </summary>
    [Serializable]
    public enum HistoryItemOperation
    {
        /// <summary>
        /// Zero is the default, so an uninitialized field or default(HistoryItemOperation) reads as
        /// Unknown.
        /// </summary>
        [ElementText("Unknown")]
        Unknown = 0,

        [ElementText("Extract Method")]
        ExtractMethod = 2,

        [ElementText("Extract Interface")]
        ExtractInterface = 3,

        [ElementText("Encapsulate Field")]
        EncapsulateField = 4,

        [ElementText("Promote local variable to parameter")]
        PromoteLocalVariableToParameter = 5,

        [ElementText("Remove Parameters")]
        RemoveParameters = 6,

        [ElementText("Rename")]
        Rename = 7,

        [ElementText("Reorder Parameters")]
        ReorderParameters = 8,

        [ElementText("Add Parameter")]
        AddParameter = 9,

        [ElementText("Method To Property")]
        MethodToProperty = 10,

        [ElementText("Property To Method")]
        PropertyToMethod = 11,

        [ElementText("Inline Variable")]
        InlineVariable = 12,

        [ElementText("Decompose Conditional")]
        DecomposeConditional = 13,

        [ElementText("Move Type")]
        MoveType = 14,

        [ElementText("Introduce Constant")]
        IntroduceConstant = 15,

        [ElementText("CodeIt.Right violations correct")]
        CorrectViolations = 16
    }
}
