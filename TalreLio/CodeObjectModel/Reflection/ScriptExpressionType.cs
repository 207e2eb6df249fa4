using System;

namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// Kind of a script (JavaScript) expression.
    /// </summary>
    public enum ScriptExpressionType
    {
        NotSpecified,
        Expression,
        InnerExpression,
        Identifier,
        MemberIdentifier,
        Reference,
        Number,
        String,
        Boolean,
        Object,
        New,
        Property,
        PropertyList,
        Range,
        ArrayInit,
        ArrayIndexer,
        ArrayIndexerData,
        BinaryOperator,
        UnaryOperator,
        Increment,
        ConditionalExpression,
        FunctionCall,
        FunctionParameter,
        FunctionParamsQueue
    }
}
