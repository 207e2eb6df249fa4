using System;

namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// Node kind of a preprocessor condition.
    /// </summary>
    public enum PreprocessingExpressionType
    {
        None,
        Identifier,
        NotExpression,
        AndExpression,
        OrExpression,
        EqualityExpression,
        ParenthesizedExpression
    }
}
