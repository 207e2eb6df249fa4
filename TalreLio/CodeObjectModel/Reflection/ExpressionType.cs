using System;

namespace TalreLio.CodeObjectModel.Reflection
{
	/// <summary>
	/// Kind of a parsed expression node; used when searching expressions by type.
	/// </summary>
	public enum ExpressionType
	{
        Unknown,

		TypeArgumentList,

        TypeArgument,

        GlobalAccess,

		AnonymousMethodInvocation,

        MemberInitializer,

        QueryFrom,

        ArgumentList,

		Argument,

        NamedArgument,

		Assignment,

		Primary,

		SimpleName,

		Parenthesized,

		MemberAccess,

		Invocation,

		ElementAccess,

		ExpressionList,

		ThisAccess,

		BaseAccess,

        DefaultValueAccess,

		Creation,

		ArrayCreation,

        ArrayInitializer,

        Unary,

		Typeof,

		Sizeof,

        Checked,

        Unchecked,

		Cast,

		Type,

        My,

        Relational,

        Literal,

        CastOrPrimary,

        Expression,

        Conditional,

        XmlLiteral,

        XMLMemberAccess,

        Query,

        Equality,

        NotEquality,

        /// <summary>
        /// Distinct from Literal, so an empty string literal can be matched on its own.
        /// </summary>
        EmptyStringLiteral,

	    Await,
        
	    Nameof,
        
	    NullConditional,

        InterpolatedString,
        
        Throw,
        
        TupleLiteral,
        AnonymousMethod,
        CompoundName,
        Variable,
        CollectionInitializer,
        Field,
        Decoration,
        ExpressionEvaluatorOper,
        Binary,
        AnonymousType,
        IdentifierList,
        Body,
        CompilationUnit,
        Namespace,
        Parameter,
        InnerExpression,
        Postfix,
        Addition,
        Substraction,
        LogicalAnd,
        LogicalOr,
        StringConcatenation,
        Operator,
        TypeName,
        TypeReference,

        /// <summary>
        /// The parameters of a lambda, as a query clause builds them.
        /// </summary>
        LambdaParameterList,
		ArrayInitialization,
		AsExpression,
		CheckedExpression,
		ConstStatement,
		DefaultExpression,
		Delegate,
		FieldInitializer,
		FixedStatement,
		FromClause,
		GenericName,
		GetXmlNamespace,
		IdentifierExpression,
		IndexerCall,
		IntoQueryExpression,
		IsExpression,
		IsTypeof,
		LockStatement,
		QueryCall,
		StaticStatement,
		Sum,
		ThrowStatement,
		Tuple,
		UncheckedStatement,
		MultiDimensionalArray,
		Parse,
		Set,

		// Kinds only the Usage rules name.
		HandlerInvokeExpression,
		PropertyInvokeExpression,
		EventReferenceExpression,
		DelegateCreationExpression,

		// The names some rules give three of the kinds above.
		MethodCallWithArguments = Invocation,
		InvokeConstructor = Creation,
		MemberReferenceExpression = MemberAccess,
		// The analyser's name for a constructor call.
		Constructor = Creation,

		// The names the security and ASP.NET rules give kinds above (the ASP.NET page parser's
		// control attribute assignment is Assignment(Expression(Primary(MemberAccess(...))), ...)).
		PathIdentifier = SimpleName,
		StatementExpression = Expression,
		InvocationLbraceOrLbracket = Expression,
		InvocationExpression = Primary,
		AssignExpression = Assignment,
		UnaryExpression = Unary,
		ConstantExpression = Literal,
		GetVariableOrObjectMemberValue = MemberAccess,
		GetMethod = SimpleName,

		// The names the Usage and Performance rules give kinds the Visual Basic parser and the
		// expression evaluator use: a call with its target and argument list, a simple name, the
		// member name of an access, an argument, an element access, the empty string literal, a
		// literal, == and !=.
		Method = Invocation,
		MethodInvokeExpression = Invocation,
		VariableReference = SimpleName,
		NamespaceOrTypeName = MemberAccess,
		BlockArg = Argument,
		AnonymousArgument = Argument,
		IndexerExpression = ElementAccess,
		ObjectInitializer = EmptyStringLiteral,
		PrimitiveExpression = Literal,
		Equal = Equality,
		NotEqual = NotEquality,
	}
}
