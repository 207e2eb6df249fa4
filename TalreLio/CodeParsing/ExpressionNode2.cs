/*
 * Builds a tree of ExpressionNode2 nodes from the token stream of a shared compilation unit, by
 * recursive descent. Every node reads ahead with NextToken and LookUpToken, consumes tokens with
 * Step, sets its own ExpressionKind, and creates child nodes with itself as parent, which it adds
 * to InnerExpressions in source order. ParseExpression is the main entry: it runs
 * ParseBinaryExpression, then ParseUnaryExpression, then ParsePostfixOperators for one operand,
 * and then calls TryParseBinaryOperator until no operator follows. Other methods cover object and
 * array creation, casts, query clauses led by "From" or "Aggregate", XML literals tracked on a
 * stack, and interpolated strings. All nodes share one token cursor, the WithExpressions stack,
 * the analyzer state and the parser's XML literal flag, so each child must finish consuming its
 * tokens before its parent reads the next one.
 */
#region Using Directives

using System;
using System.Collections;
using System.Globalization;

using TalreLio.CodeObjectModel.Reflection;

#endregion

namespace CodeParsing
{
	/// <summary>
	/// Each instance is one node of the expression tree. Its SourceRegion starts at the first token
	/// it reads and is widened by UpdateEndOfRegion as tokens are consumed.
	/// </summary>
	internal sealed class ExpressionNode2 : ExpressionBase
	{
		/// <summary>
		/// Token.Type codes this class tests. Types 1 and 2 are both accepted as names, loops skip
		/// tokens of type 12, and type 13 stops loops that could otherwise run past the last token.
		/// </summary>
		private const int IdentifierTokenType = 1;
		private const int KeywordTokenType = 2;
		private const int OperatorTokenType = 4;
		private const int EndOfLineTokenType = 12;
		private const int EndOfFileTokenType = 13;
		/// <summary>
		/// Compared with the Value of an operator-type token. A match opens an XML literal in
		/// ParseUnaryExpression and is stepped over inside ParseXmlContent.
		/// </summary>
		private const int XmlStartOperatorValue = 15;

		/// <summary>
		/// The region is captured from the token about to be read, so a node created just before
		/// its parse method runs begins at its first token. It is null when no token remains.
		/// </summary>
		public ExpressionNode2(ICompilationUnit compilationUnit, object parent)
		{
			CompilationUnit = compilationUnit;
			ParentObject = parent;
			SourceRegion = (compilationUnit.NextToken == null) ? null : compilationUnit.NextToken.Region;
		}

		protected internal override bool IsCaseInsensitive()
		{
			return false;
		}

		/// <summary>
		/// Delegates to the parser, so CompilationUnit must be a VisualBasicParser; any other
		/// ICompilationUnit makes the cast throw InvalidCastException.
		/// </summary>
		private void SkipEndOfLines()
		{
			((VisualBasicParser)CompilationUnit).SkipEndOfLines();
		}

		/// <summary>
		/// Keywords count as names here, so a keyword can stand before SeparatorCode6 in a named
		/// argument or after SeparatorCode4 in a field initializer.
		/// </summary>
		private static bool IsNameToken(IToken token)
		{
			return token.Type == IdentifierTokenType || token.Type == KeywordTokenType;
		}

		/// <summary>
		/// Holds exactly the sixteen keywords that GetTypeFromToken maps to a type name. A keyword
		/// added to one of the two methods has to be added to the other.
		/// </summary>
		private static bool IsPredefinedConversionToken(IToken token)
		{
			return token.Equals(Token.KeywordCode13)
			    || token.Equals(Token.KeywordCode14)
			    || token.Equals(Token.KeywordCode15)
			    || token.Equals(Token.KeywordCode16)
			    || token.Equals(Token.KeywordCode18)
			    || token.Equals(Token.KeywordCode17)
			    || token.Equals(Token.KeywordCode20)
			    || token.Equals(Token.KeywordCode22)
			    || token.Equals(Token.KeywordCode23)
			    || token.Equals(Token.KeywordCode25)
			    || token.Equals(Token.KeywordCode26)
			    || token.Equals(Token.KeywordCode139)
			    || token.Equals(Token.KeywordCode140)
			    || token.Equals(Token.KeywordCode141)
			    || token.Equals(Token.KeywordCode142)
			    || token.Equals(Token.KeywordCode27);
		}

		/// <summary>
		/// Must run while the conversion keyword is still NextToken, which is why
		/// ParseCastExpression calls it before stepping. For example, KeywordCode20 yields
		/// "System.Int32". Any token outside the sixteen leaves the result as an empty string.
		/// </summary>
		private string GetTypeFromToken()
		{
			var type = string.Empty;

			var nextToken = this.CompilationUnit.NextToken;

			if (nextToken.Equals(Token.KeywordCode13))
			    type = "System.Boolean";

			else if (nextToken.Equals(Token.KeywordCode14))
			    type = "System.Byte";

			else if (nextToken.Equals(Token.KeywordCode15))
			    type = "System.Char";

			else if (nextToken.Equals(Token.KeywordCode16))
			    type = "System.DateTime";

			else if (nextToken.Equals(Token.KeywordCode18))
			    type = "System.Decimal";

			else if (nextToken.Equals(Token.KeywordCode17))
			    type = "System.Double";

			else if (nextToken.Equals(Token.KeywordCode20))
			    type = "System.Int32";

			else if (nextToken.Equals(Token.KeywordCode22))
			    type = "System.Int64";

			else if (nextToken.Equals(Token.KeywordCode23))
			    type = "System.Object";

			else if (nextToken.Equals(Token.KeywordCode25))
			    type = "System.Int16";

			else if (nextToken.Equals(Token.KeywordCode26))
			    type = "System.Single";

			else if (nextToken.Equals(Token.KeywordCode27))
			    type = "System.String";

			else if (nextToken.Equals(Token.KeywordCode139))
			    type = "System.SByte";

			else if (nextToken.Equals(Token.KeywordCode140))
			    type = "System.UInt32";

			else if (nextToken.Equals(Token.KeywordCode141))
			    type = "System.UInt64";

			else if (nextToken.Equals(Token.KeywordCode142))
			    type = "System.UInt16";

		    return type;
		}

		/// <summary>
		/// The clone is given this node as its parent, not this node's parent. Its region is cloned
		/// from SourceRegion. Identifiers pass through IdentifierCollection.Clone before AddRange,
		/// while the inner expressions are added straight from this node's collection.
		/// </summary>
		public override object Clone()
		{
			ExpressionNode2 expressionNode = new ExpressionNode2(CompilationUnit, this);
			expressionNode.ExpressionType = ExpressionKind;
			expressionNode.Region = SourceRegion == null ? null : SourceRegion.Clone();
			expressionNode.Identifiers.AddRange((IdentifierCollection)Identifiers.Clone());
			expressionNode.InnerExpressions.AddRange(InnerExpressions);
			return expressionNode;
		}

		/// <summary>
		/// Parses a parenthesized, comma-separated argument list into an ArgumentList node, one
		/// ParseInitializerElement child per slot. "(a, b)" gives two children, and "(, b)" gives
		/// an empty first child because ParseInitializerElement returns at once on the comma.
		/// </summary>
		internal void ParseArrayInitializer()
		{
			CompilationUnit.Step(Token.SeparatorCode2);
			ExpressionKind = ExpressionType.ArgumentList;
			SourceRegion = CompilationUnit.NextToken.Region;

			IToken token = CompilationUnit.NextToken;
			SkipEndOfLines();

			// The loop ends only when SeparatorCode3 is next. That closing token is stepped after
			// the loop, not inside it.
			while (!token.Equals(Token.SeparatorCode3))
			{
				ExpressionNode2 argument = new ExpressionNode2(CompilationUnit, this);
				argument.ParseInitializerElement();
				InnerExpressions.Add(argument);

				if (CompilationUnit.NextToken.Equals(Token.SeparatorCode5))
				{
					CompilationUnit.Step(Token.SeparatorCode5);
					// A comma directly before the closing SeparatorCode3 still counts as a slot,
					// so "(a, )" yields two children, the second an Argument node with nothing
					// inside.
					if (CompilationUnit.NextToken.Equals(Token.SeparatorCode3))
					{
						ExpressionNode2 emptyArgument = new ExpressionNode2(CompilationUnit, this);
						emptyArgument.ExpressionType = ExpressionType.Argument;
						InnerExpressions.Add(emptyArgument);
					}
				}

				// Line ends are skipped before the next token is re-read, so arguments split
				// across lines still reach the loop test with a real token.
				SkipEndOfLines();
				token = CompilationUnit.NextToken;
			}

			SkipEndOfLines();
			CompilationUnit.CurrentToken.UpdateEndOfRegion(SourceRegion);
			CompilationUnit.Step(Token.SeparatorCode3);
		}

		/// <summary>
		/// Produces one Argument or NamedArgument node. Apart from the empty case, it always holds
		/// exactly one child Expression for the value.
		/// </summary>
		internal void ParseInitializerElement()
		{
			ExpressionKind = ExpressionType.Argument;

			// An empty slot: the comma is left unconsumed so that ParseArrayInitializer can step
			// it.
			if (CompilationUnit.NextToken.Equals(Token.SeparatorCode5))
			{
				CompilationUnit.CurrentToken.UpdateEndOfRegion(SourceRegion);
				return;
			}

			// Two tokens of lookahead decide the named form. The name, SeparatorCode6 and
			// OperatorCode7 are consumed before the value is parsed, and the name is recorded as
			// an identifier of this node rather than as a child.
			if (IsNameToken(CompilationUnit.NextToken) && CompilationUnit.LookUpToken(1).Equals(Token.SeparatorCode6))
			{
				ExpressionKind = ExpressionType.NamedArgument;
				ParseIdentifier(null, IdentifierType.NamedArgument);
				CompilationUnit.Step(Token.SeparatorCode6);
				CompilationUnit.Step(Token.OperatorCode7);
				SkipEndOfLines();
			}

			ExpressionNode2 value = new ExpressionNode2(CompilationUnit, this);
			value.ParseExpression();
			InnerExpressions.Add(value);
			CompilationUnit.CurrentToken.UpdateEndOfRegion(SourceRegion);
		}

		/// <summary>
		/// Parses SeparatorCode2, KeywordCode136 and a list of types up to SeparatorCode3 into a
		/// TypeArgumentList node. Callers check both opening tokens with lookahead before calling,
		/// and each type becomes a ParseTypeExpression child.
		/// </summary>
		internal void ParseArgumentList()
		{
			CompilationUnit.Step(Token.SeparatorCode2);
			CompilationUnit.Step(Token.KeywordCode136);
			ExpressionKind = ExpressionType.TypeArgumentList;
			SourceRegion = CompilationUnit.NextToken.Region;

			IToken token = CompilationUnit.NextToken;
			SkipEndOfLines();

			while (!token.Equals(Token.SeparatorCode3))
			{
				ExpressionNode2 typeArgument = new ExpressionNode2(CompilationUnit, this);
				typeArgument.ParseTypeExpression();
				InnerExpressions.Add(typeArgument);

				// The comma between types is optional here. Without it, the loop parses the next
				// token as another type until SeparatorCode3 appears.
				if (CompilationUnit.NextToken.Equals(Token.SeparatorCode5))
				{
					CompilationUnit.Step(Token.SeparatorCode5);
				}

				token = CompilationUnit.NextToken;
				SkipEndOfLines();
			}

			SkipEndOfLines();
			CompilationUnit.CurrentToken.UpdateEndOfRegion(SourceRegion);
			CompilationUnit.Step(Token.SeparatorCode3);
		}

		/// <summary>
		/// Each type argument becomes a TypeName node whose identifiers come from
		/// TypeReference.Parse. All of them are reparented to this node and marked TypeReference.
		/// </summary>
		internal void ParseTypeExpression()
		{
			ExpressionKind = ExpressionType.TypeName;

			IReturnType returnType = new TypeReference();
			((TypeReference)returnType).Parse(CompilationUnit, true, true);
			ReturnTypeRef = returnType;

			IdentifierCollection ids = returnType.GetAllIdentifiers();
			ids.SetIdentifierParent(this);
			ids.SetIdentifierType(IdentifierType.TypeReference);
			// Only the final identifier also gets the TypeName flag. With three identifiers, the
			// first two are TypeReference and the third is TypeReference | TypeName. An empty
			// collection is left untouched.
			if (ids.LastItem != null)
				ids.LastItem.Type |= IdentifierType.TypeName;
			Identifiers.AddRange(ids);

			CompilationUnit.CurrentToken.UpdateEndOfRegion(SourceRegion);
		}

		/// <summary>
		/// At least one expression is always parsed. Each comma that follows adds one more
		/// Expression child, so "a, b, c" gives three.
		/// </summary>
		internal void ParseExpressionList()
		{
			ExpressionKind = ExpressionType.ExpressionList;

			ExpressionNode2 expression = new ExpressionNode2(CompilationUnit, this);
			expression.ParseExpression();
			InnerExpressions.Add(expression);

			while (CompilationUnit.NextToken.Equals(Token.SeparatorCode5))
			{
				CompilationUnit.Step(Token.SeparatorCode5);
				expression = new ExpressionNode2(CompilationUnit, this);
				expression.ParseExpression();
				InnerExpressions.Add(expression);
			}
		}

		/// <summary>
		/// The first operand is always a child of its own. Each TryParseBinaryOperator call then
		/// either appends a right operand or rewraps existing children. A plain operator token is
		/// consumed without being stored, so "a + b" ends as two Unary children.
		/// </summary>
		internal void ParseExpression()
		{
			ExpressionKind = ExpressionType.Expression;

			ExpressionNode2 operand = new ExpressionNode2(CompilationUnit, this);
			operand.ParseBinaryExpression();
			InnerExpressions.Add(operand);
			CompilationUnit.CurrentToken.UpdateEndOfRegion(SourceRegion);

			// The loop body is empty because TryParseBinaryOperator consumes its own tokens. It
			// returns false, leaving the token in place, when no operator follows.
			while (TryParseBinaryOperator())
			{
			}

			CompilationUnit.CurrentToken.UpdateEndOfRegion(SourceRegion);
		}

		/// <summary>
		/// Builds a SimpleName node. An identifier followed by SeparatorCode2 and KeywordCode136 is
		/// a generic name, and its type arguments go into one TypeArgumentList child. Otherwise
		/// only the identifier is recorded.
		/// </summary>
		internal void ParseTypeReference()
		{
			ExpressionKind = ExpressionType.SimpleName;

			if (CompilationUnit.NextToken.Type == IdentifierTokenType
			    && CompilationUnit.LookUpToken(1).Equals(Token.SeparatorCode2)
			    && CompilationUnit.LookUpToken(2).Equals(Token.KeywordCode136))
			{
				ParseIdentifier(null, IdentifierType.Undefined);
				ExpressionNode2 typeArguments = new ExpressionNode2(CompilationUnit, this);
				typeArguments.ParseArgumentList();
				InnerExpressions.Add(typeArguments);
				return;
			}

			ParseIdentifier(null, IdentifierType.Undefined);
		}

		/// <summary>
		/// Only DeclarationIdentifiers are reparented to this node, but every identifier of the
		/// parsed type is added to Identifiers.
		/// </summary>
		internal void ParseDeclarationExpression()
		{
			ExpressionKind = ExpressionType.TypeReference;

			IReturnType returnType = new TypeReference();
			((TypeReference)returnType).Parse(CompilationUnit);
			returnType.DeclarationIdentifiers.SetIdentifierParent(this);
			Identifiers.AddRange(returnType.GetAllIdentifiers());
		}

		/// <summary>
		/// The inner expression is parsed into this node itself, not into a child. A missing
		/// closing SeparatorCode3 is accepted without an error.
		/// </summary>
		internal void ParseParenthesizedExpression()
		{
			ExpressionKind = ExpressionType.Parenthesized;
			CompilationUnit.Step(Token.SeparatorCode2);
			ParseExpression();
			SkipEndOfLines();

			if (CompilationUnit.NextToken.Equals(Token.SeparatorCode3))
			{
				CompilationUnit.Step(Token.SeparatorCode3);
			}
		}

		/// <summary>
		/// Steps the leading keyword without checking it, because ParseUnaryExpression has already
		/// matched KeywordCode71 or KeywordCode77. A following member name is optional, and any
		/// postfix operators after it are then consumed.
		/// </summary>
		internal void ParseQualifiedName()
		{
			ExpressionKind = ExpressionType.ThisAccess;
			CompilationUnit.Step();

			if (CompilationUnit.NextToken.Equals(Token.SeparatorCode4))
			{
				ParseIdentifier(Token.SeparatorCode4, IdentifierType.Undefined);
			}

			WrapExpression(ExpressionType.Primary);
			ParsePostfixOperators();
		}

		/// <summary>
		/// Unlike ParseQualifiedName, the member after KeywordCode76 is required: ParseIdentifier
		/// steps SeparatorCode4 and records the next token as the name.
		/// </summary>
		internal void ParseSimpleName()
		{
			ExpressionKind = ExpressionType.BaseAccess;
			CompilationUnit.Step(Token.KeywordCode76);
			ParseIdentifier(Token.SeparatorCode4, IdentifierType.Undefined);
			WrapExpression(ExpressionType.Primary);
			ParsePostfixOperators();
		}

		/// <summary>
		/// Builds an Await node. Its operand is a single ParseBinaryExpression, so it covers prefix
		/// operators and one primary with its postfixes. A binary operator after it is left for the
		/// enclosing ParseExpression.
		/// </summary>
		internal void ParseTypeOfExpression()
		{
			ExpressionKind = ExpressionType.Await;

			if (CompilationUnit.NextToken.Equals(Token.AwaitIdentifier))
			{
				CompilationUnit.Step(Token.AwaitIdentifier);
			}

			ExpressionNode2 operand = new ExpressionNode2(CompilationUnit, this);
			operand.ParseBinaryExpression();
			InnerExpressions.Add(operand);
			CompilationUnit.CurrentToken.UpdateEndOfRegion(SourceRegion);
		}

		/// <summary>
		/// GlobalIdentifier must be followed by SeparatorCode4 and a name. The result is wrapped as
		/// Primary so that member accesses and calls can chain after it.
		/// </summary>
		private void ParseGlobalReference()
		{
			ExpressionKind = ExpressionType.GlobalAccess;
			CompilationUnit.Step(Token.GlobalIdentifier);
			ParseIdentifier(Token.SeparatorCode4, IdentifierType.Undefined);
			WrapExpression(ExpressionType.Primary);
			ParsePostfixOperators();
		}

		/// <summary>
		/// Parses a creation expression that follows KeywordCode79 or starts at SeparatorCode0. It
		/// handles an optional type, a parenthesized argument list or bound, an optional rank list,
		/// and one kind of initializer. The rank numbers are written onto ReturnTypeRef at the end.
		/// The return value is the parsed TypeReference, or the empty one created here when no type
		/// is written.
		/// </summary>
		internal IReturnType ParseObjectCreation()
		{
			ExpressionKind = ExpressionType.Creation;
			IReturnType returnType = new TypeReference();

			if (CompilationUnit.NextToken.Equals(Token.KeywordCode79))
			{
				CompilationUnit.Step(Token.KeywordCode79);
			}

			// No type is parsed when the next token already opens arguments, an initializer or a
			// KeywordCode129 initializer.
			if (!CompilationUnit.NextToken.Equals(Token.SeparatorCode2)
			    && !CompilationUnit.NextToken.Equals(Token.SeparatorCode0)
			    && !CompilationUnit.NextToken.Equals(Token.KeywordCode129))
			{
				returnType = new TypeReference();
				((TypeReference)returnType).Parse(CompilationUnit, false, true);
				ReturnTypeRef = returnType;
				returnType.DeclarationIdentifiers.SetIdentifierParent(this);
				Identifiers.AddRange(returnType.GetAllIdentifiers());
			}

			// dimensions collects rank numbers. rank counts commas in a trailing rank list, and
			// argumentCount is the number of arguments in the first parenthesized list.
			ArrayList dimensions = new ArrayList();
			int rank = 0;
			int argumentCount = 0;

			if (CompilationUnit.NextToken.Equals(Token.SeparatorCode2))
			{
				// The form SeparatorCode2, literal "0", KeywordCode120 declares a bound. The three
				// tokens are stepped, the upper bound becomes a child expression, and rank starts
				// at 1.
				if (CompilationUnit.LookUpToken(1).IsLiteral()
				    && CompilationUnit.LookUpToken(1).OriginalValue == "0"
				    && CompilationUnit.LookUpToken(2).Equals(Token.KeywordCode120))
				{
					CompilationUnit.Step(Token.SeparatorCode2);
					CompilationUnit.Step();
					CompilationUnit.Step(Token.KeywordCode120);

					ExpressionNode2 upperBound = new ExpressionNode2(CompilationUnit, this);
					upperBound.ParseExpression();
					InnerExpressions.Add(upperBound);
					rank = 1;

					SkipEndOfLines();
					CompilationUnit.Step(Token.SeparatorCode3);
				}
				else
				{
					ExpressionNode2 arguments = new ExpressionNode2(CompilationUnit, this);
					arguments.ParseArrayInitializer();
					InnerExpressions.Add(arguments);
					// argumentCount is the number of argument slots, not their values. "(3)" gives
					// 1 and "(2, 3)" gives 2.
					argumentCount = arguments.InnerExpressions != null ? arguments.InnerExpressions.Count : 1;
				}

				// A second parenthesized group adds one to rank for each comma. From 0, two commas
				// give rank 2, so dimensions becomes [2].
				if (CompilationUnit.NextToken.Equals(Token.SeparatorCode2))
				{
					CompilationUnit.Step(Token.SeparatorCode2);

					while (CompilationUnit.NextToken.Equals(Token.SeparatorCode5))
					{
						rank++;
						CompilationUnit.Step(Token.SeparatorCode5);
					}

					dimensions.Add(rank);
					SkipEndOfLines();
					CompilationUnit.Step(Token.SeparatorCode3);
				}
			}

			// "From" followed by SeparatorCode0, possibly after line ends, starts a collection
			// initializer. The Step between the skips consumes the "From" token itself.
			if (IsCollectionInitializerStart())
			{
				SkipEndOfLines();
				CompilationUnit.Step();
				SkipEndOfLines();

				ExpressionNode2 initializer = new ExpressionNode2(CompilationUnit, this);
				InnerExpressions.Add(initializer);
				initializer.ParseCollectionInitializer();
			}
			else if (CompilationUnit.NextToken.Equals(Token.KeywordCode129))
			{
				CompilationUnit.Step(Token.KeywordCode129);
				SkipEndOfLines();

				ExpressionNode2 initializer = new ExpressionNode2(CompilationUnit, this);
				InnerExpressions.Add(initializer);
				// This creation node is pushed so that a SeparatorCode4 member access inside the
				// initializer is resolved against it in ParseUnaryExpression. The pop is guarded
				// so that an already empty stack does not throw.
				CompilationUnit.WithExpressions.Push(this);
				initializer.ParseObjectInitializer();

				if (CompilationUnit.WithExpressions.Count > 0)
				{
					CompilationUnit.WithExpressions.Pop();
				}
			}
			else if (CompilationUnit.NextToken.Equals(Token.SeparatorCode0))
			{
				// A bare SeparatorCode0 after arguments but without a rank list uses the argument
				// count as the one dimension. After "(3)", dimensions becomes [1].
				if (argumentCount > 0 && dimensions.Count == 0)
				{
					dimensions.Add(argumentCount);
				}

				ExpressionKind = ExpressionType.ArrayCreation;
				ExpressionNode2 initializer = new ExpressionNode2(CompilationUnit, this);
				initializer.ParseObjectInitializer();
				InnerExpressions.Add(initializer);
			}

			// Without any rank information the array stays null, and SetArrayDimensions receives
			// null.
			int[] array = dimensions.Count > 0 ? new int[dimensions.Count] : null;

			for (int count = 0; count < dimensions.Count; count++)
			{
				array[count] = (int)dimensions[count];
			}

			// ReturnTypeRef may still be unset when no type was parsed, so a fresh TypeReference
			// is created to carry the dimensions.
			if (ReturnTypeRef == null)
			{
				ReturnTypeRef = new TypeReference();
			}

			ReturnTypeRef.SetArrayDimensions(array);
			return returnType;
		}

		/// <summary>
		/// Looks ahead past any number of end-of-line tokens. For "From", line end, line end,
		/// SeparatorCode0, the offset rises from 1 to 3 and the method returns true. Nothing is
		/// consumed.
		/// </summary>
		private bool IsCollectionInitializerStart()
		{
			string value = CompilationUnit.NextToken.OriginalValue;
			if (IsSameName(value, "From"))
			{
				int offset = 1;
				while (CompilationUnit.LookUpToken(offset).Type == EndOfLineTokenType)
				{
					offset++;
				}

				if (CompilationUnit.LookUpToken(offset).Equals(Token.SeparatorCode0))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Steps KeywordCode123 and parses an expression into this node. A following KeywordCode65
		/// or KeywordCode135 introduces a type, whose identifiers are added to this node.
		/// </summary>
		internal void ParseTypeTest()
		{
			ExpressionKind = ExpressionType.Typeof;
			CompilationUnit.Step(Token.KeywordCode123);
			ParseExpression();

			if (CompilationUnit.NextToken.Equals(Token.KeywordCode65) || CompilationUnit.NextToken.Equals(Token.KeywordCode135))
			{
				CompilationUnit.Step(KeywordTokenType);

				IReturnType returnType = new TypeReference();
				((TypeReference)returnType).Parse(CompilationUnit);
				returnType.DeclarationIdentifiers.SetIdentifierParent(this);
				Identifiers.AddRange(returnType.GetAllIdentifiers());
			}
		}

		/// <summary>
		/// Steps an unchecked leading token, then SeparatorCode2, a type and SeparatorCode3. The
		/// type's identifiers become this node's identifiers, and there are no child expressions.
		/// </summary>
		internal void ParseAsCast()
		{
			ExpressionKind = ExpressionType.GetXmlNamespace;
			CompilationUnit.Step();
			CompilationUnit.Step(Token.SeparatorCode2);

			IReturnType returnType = new TypeReference();
			((TypeReference)returnType).Parse(CompilationUnit);
			returnType.DeclarationIdentifiers.SetIdentifierParent(this);
			Identifiers.AddRange(returnType.GetAllIdentifiers());

			SkipEndOfLines();
			CompilationUnit.Step(Token.SeparatorCode3);
		}

		/// <summary>
		/// Reached only when the token text is "nameof" and SeparatorCode2 follows. The operand is
		/// parsed as a type reference, not as an expression, so it leaves identifiers on this node
		/// rather than children.
		/// </summary>
		internal void ParseNameofExpression()
		{
			ExpressionKind = ExpressionType.Nameof;
			CompilationUnit.Step();
			CompilationUnit.Step(Token.SeparatorCode2);

			IReturnType returnType = new TypeReference();
			((TypeReference)returnType).Parse(CompilationUnit);
			returnType.DeclarationIdentifiers.SetIdentifierParent(this);
			Identifiers.AddRange(returnType.GetAllIdentifiers());

			SkipEndOfLines();
			CompilationUnit.Step(Token.SeparatorCode3);
		}

		/// <summary>
		/// Handles two cast forms. With KeywordCode35, KeywordCode149 or KeywordCode28, the form is
		/// keyword, SeparatorCode2, expression, SeparatorCode5, type, SeparatorCode3. With a
		/// predefined conversion keyword, the form is keyword, SeparatorCode2, expression,
		/// SeparatorCode3.
		/// </summary>
		internal void ParseCastExpression()
		{
			ExpressionKind = ExpressionType.Cast;
			IToken token = CompilationUnit.NextToken;

			if (token.Equals(Token.KeywordCode35) || token.Equals(Token.KeywordCode149) || token.Equals(Token.KeywordCode28))
			{
				CompilationUnit.Step();
				CompilationUnit.Step(Token.SeparatorCode2);

				ExpressionNode2 operand = new ExpressionNode2(CompilationUnit, this);
				operand.ParseExpression();
				InnerExpressions.Add(operand);

				CompilationUnit.Step(Token.SeparatorCode5);

				IReturnType targetType = new TypeReference();
				((TypeReference)targetType).Parse(CompilationUnit);
				ReturnTypeRef = targetType;
				// For the three-part form, ValueObject holds the text of the target type's
				// declaration identifiers. For a conversion keyword, it holds the mapped name,
				// such as "System.Int32".
				ValueObject = targetType.DeclarationIdentifiers.ToString();
				targetType.DeclarationIdentifiers.SetIdentifierParent(this);
				Identifiers.AddRange(targetType.GetAllIdentifiers());

				SkipEndOfLines();
				CompilationUnit.Step(Token.SeparatorCode3);
				return;
			}

			if (IsPredefinedConversionToken(token))
			{
				ValueObject = GetTypeFromToken();
				CompilationUnit.Step();
				CompilationUnit.Step(Token.SeparatorCode2);

				ExpressionNode2 operand = new ExpressionNode2(CompilationUnit, this);
				operand.ParseExpression();
				InnerExpressions.Add(operand);

				SkipEndOfLines();
				CompilationUnit.Step(Token.SeparatorCode3);
				return;
			}

			// ParseUnaryExpression calls this only after IsCastKeyword, which tests the same token
			// set, so on that path this throw is not reached.
			throw new ParserException("error: cast keyword expected", CompilationUnit);
		}

		private bool IsCastKeyword()
		{
			IToken token = CompilationUnit.NextToken;
			return token.Equals(Token.KeywordCode35)
			    || token.Equals(Token.KeywordCode149)
			    || token.Equals(Token.KeywordCode28)
			    || IsPredefinedConversionToken(token);
		}

		/// <summary>
		/// Called with SeparatorCode4 as the next token. If the token after it is OperatorCode18,
		/// "@" or another SeparatorCode4, the access goes to ParseVerbatimIdentifier. Otherwise one
		/// member name is read and postfix parsing continues, so each further ".name" recurses
		/// through here.
		/// </summary>
		internal void ParseMemberReference()
		{
			if (CompilationUnit.LookUpToken(1).Equals(Token.OperatorCode18)
			    || CompilationUnit.LookUpToken(1).OriginalValue == "@"
			    || CompilationUnit.LookUpToken(1).Equals(Token.SeparatorCode4))
			{
				ParseVerbatimIdentifier();
				return;
			}

			WrapExpression(ExpressionType.MemberAccess);
			ParseIdentifier(Token.SeparatorCode4, IdentifierType.Undefined);
			CompilationUnit.CurrentToken.UpdateEndOfRegion(SourceRegion);
			WrapExpression(ExpressionType.Primary);
			ParsePostfixOperators();
		}

		/// <summary>
		/// Steps every SeparatorCode4 in a row, with line ends between them, and an optional "@". A
		/// name in OperatorCode18 … OperatorCode17 brackets is skipped and not recorded; otherwise
		/// the single following name is recorded as an identifier.
		/// </summary>
		internal void ParseVerbatimIdentifier()
		{
			WrapExpression(ExpressionType.XMLMemberAccess);

			while (CompilationUnit.NextToken.Equals(Token.SeparatorCode4) && CompilationUnit.NextToken.Type != EndOfFileTokenType)
			{
				CompilationUnit.Step(Token.SeparatorCode4);
				SkipEndOfLines();
			}

			if (CompilationUnit.NextToken.OriginalValue == "@")
			{
				CompilationUnit.Step();
				SkipEndOfLines();
			}

			if (CompilationUnit.NextToken.Equals(Token.OperatorCode18))
			{
				CompilationUnit.StepToTokens(new object[] { Token.OperatorCode17 });
				CompilationUnit.Step(Token.OperatorCode17);
			}
			else
			{
				ParseIdentifier(null, IdentifierType.Undefined);
			}

			CompilationUnit.CurrentToken.UpdateEndOfRegion(SourceRegion);
			WrapExpression(ExpressionType.Primary);
			ParsePostfixOperators();
		}

		/// <summary>
		/// Parses an interpolated string into an InterpolatedString node. The analyzer state is
		/// pushed before DollarChar and the following token are stepped. Each OpenBraceChar …
		/// CloseBraceChar hole yields expression children, and the state is popped again when no
		/// OpenBraceChar follows.
		/// </summary>
		internal void ParseLambdaBody()
		{
			ExpressionKind = ExpressionType.InterpolatedString;
			((TokenAnalyzerBase)CompilationUnit.Analyzer).PushState();
			CompilationUnit.Step(Token.DollarChar);
			CompilationUnit.Step();

			if (CompilationUnit.NextToken.Equals(Token.OpenBraceChar))
			{
				while (CompilationUnit.NextToken.Equals(Token.OpenBraceChar))
				{
					CompilationUnit.Step(Token.OpenBraceChar);

					while (!CompilationUnit.NextToken.Equals(Token.CloseBraceChar))
					{
						ExpressionNode2 part = new ExpressionNode2(CompilationUnit, this);
						part.ParseExpression();
						InnerExpressions.Add(part);

						// After a hole expression, SeparatorCode6 steps exactly one more token
						// without storing it, while SeparatorCode5 adds a second expression. A
						// hole with an expression, SeparatorCode5, another expression, then
						// SeparatorCode6 and one token gives two children.
						if (CompilationUnit.NextToken.Equals(Token.SeparatorCode6))
						{
							CompilationUnit.Step(Token.SeparatorCode6);
							CompilationUnit.Step();
						}
						else if (CompilationUnit.NextToken.Equals(Token.SeparatorCode5))
						{
							CompilationUnit.Step(Token.SeparatorCode5);
							ExpressionNode2 alignment = new ExpressionNode2(CompilationUnit, this);
							alignment.ParseExpression();
							InnerExpressions.Add(alignment);
						}
					}

					CompilationUnit.Step(Token.CloseBraceChar);
				}
			}
			else
			{
				((TokenAnalyzerBase)CompilationUnit.Analyzer).PopState();
			}

			CompilationUnit.CurrentToken.UpdateEndOfRegion(SourceRegion);
		}

		/// <summary>
		/// Wraps the node built so far as an Invocation and adds its parenthesized arguments as one
		/// ArgumentList child. It then wraps as Primary again so that calls and member accesses can
		/// chain, as in f(x)(y).
		/// </summary>
		internal void ParseParenthesizedOperand()
		{
			WrapExpression(ExpressionType.Invocation);

			ExpressionNode2 arguments = new ExpressionNode2(CompilationUnit, this);
			arguments.ParseArrayInitializer();
			InnerExpressions.Add(arguments);

			CompilationUnit.CurrentToken.UpdateEndOfRegion(SourceRegion);
			WrapExpression(ExpressionType.Primary);
			ParsePostfixOperators();
		}

		/// <summary>
		/// Consumes one postfix form and hands off to the matching handler, each of which ends by
		/// calling back here. A chain such as a.b(c).d is therefore consumed by this recursion. A
		/// token that starts no postfix form is left in place.
		/// </summary>
		internal void ParsePostfixOperators()
		{
			// The question-mark token is consumed when a member access, a call or a
			// Token.SeparatorCode9 follows it.
			if (CompilationUnit.NextToken.Equals(Token.SeparatorCode12)
			    && (CompilationUnit.LookUpToken(1).Equals(Token.SeparatorCode4) || CompilationUnit.LookUpToken(1).Equals(Token.SeparatorCode2)
			    || CompilationUnit.LookUpToken(1).Equals(Token.SeparatorCode9)))
			{
				CompilationUnit.Step(Token.SeparatorCode12);
			}

			if (CompilationUnit.NextToken.Equals(Token.SeparatorCode4))
			{
				ParseMemberReference();
				return;
			}

			// SeparatorCode2 followed by KeywordCode136 is a type-argument list, not a call, so it
			// is tested before the plain SeparatorCode2 branch below.
			if (CompilationUnit.NextToken.Equals(Token.SeparatorCode2) && CompilationUnit.LookUpToken(1).Equals(Token.KeywordCode136))
			{
				ExpressionNode2 typeArguments = new ExpressionNode2(CompilationUnit, this);
				typeArguments.ParseArgumentList();
				InnerExpressions.Add(typeArguments);
				ParsePostfixOperators();
				return;
			}

			if (CompilationUnit.NextToken.Equals(Token.SeparatorCode2))
			{
				ParseParenthesizedOperand();
			}
		}

		/// <summary>
		/// Chooses the primary form from the next token. The order of the tests matters: query
		/// starts and "nameof" are checked before the general identifier branch, which would
		/// otherwise take "From" or "nameof" as plain names. Every branch except the throw ends in
		/// ParsePostfixOperators.
		/// </summary>
		internal void ParseUnaryExpression()
		{
			ExpressionKind = ExpressionType.Primary;
			IToken token = CompilationUnit.NextToken;

			// An async or "Iterator" token counts as a lambda start only when KeywordCode52 or
			// KeywordCode116 comes next. Otherwise the identifier branch below may take it as a
			// name.
			bool isLambdaStart = (token.Equals(Token.AsyncIdentifier) || IsSameName(token.OriginalValue, "Iterator"))
			    && (CompilationUnit.LookUpToken(1).Equals(Token.KeywordCode52) || CompilationUnit.LookUpToken(1).Equals(Token.KeywordCode116));

			if (IsQueryExpressionStart())
			{
				ExpressionNode2 query = new ExpressionNode2(CompilationUnit, this);
				query.ParseQueryExpression();
				InnerExpressions.Add(query);
			}
			else if (IsSameName(token.OriginalValue, "nameof") && CompilationUnit.LookUpToken(1).Equals(Token.SeparatorCode2))
			{
				ExpressionNode2 nameOf = new ExpressionNode2(CompilationUnit, this);
				nameOf.ParseNameofExpression();
				InnerExpressions.Add(nameOf);
			}
			else if (token.Type == IdentifierTokenType
			    && !token.Equals(Token.GlobalIdentifier)
			    && !isLambdaStart
			    && !token.Equals(Token.AwaitIdentifier)
			    && !token.Equals(Token.YieldIdentifier))
			{
				ExpressionNode2 name = new ExpressionNode2(CompilationUnit, this);
				name.ParseTypeReference();
				InnerExpressions.Add(name);
			}
			else if (token.IsLiteral() && token.OriginalValue == "0"
			    && CompilationUnit.CurrentToken.Equals(Token.SeparatorCode2)
			    && CompilationUnit.LookUpToken(1).Equals(Token.KeywordCode120))
			{
				CompilationUnit.Step();
				CompilationUnit.Step();
				ExpressionNode2 upperBound = new ExpressionNode2(CompilationUnit, this);
				upperBound.ParseExpression();
				InnerExpressions.Add(upperBound);
			}
			else if (token.IsLiteral())
			{
				// The literal node is registered while its token is still NextToken, and that
				// token is stepped only afterwards.
				ExpressionNode2 literal = new ExpressionNode2(CompilationUnit, this);
				literal.ExpressionType = ExpressionType.Literal;
				InnerExpressions.Add(literal);
				RegisterLiteral(token, literal);
				CompilationUnit.Step();
			}
			else if (token.Equals(Token.KeywordCode79))
			{
				ExpressionNode2 creation = new ExpressionNode2(CompilationUnit, this);
				creation.ParseObjectCreation();
				InnerExpressions.Add(creation);
			}
			else if (IsCastKeyword())
			{
				ExpressionNode2 cast = new ExpressionNode2(CompilationUnit, this);
				cast.ParseCastExpression();
				InnerExpressions.Add(cast);
			}
			else if (token.Equals(Token.SeparatorCode4))
			{
				// Inside an initializer opened by ParseObjectCreation, a leading member access
				// copies its kind and identifiers from the top of WithExpressions. A Creation
				// target is used itself; any other target is replaced by its first inner
				// expression, whose children are also copied. The access is then parsed into this
				// node rather than into a child.
				if (CompilationUnit.WithExpressions.Count > 0)
				{
					IExpression withExpression = CompilationUnit.WithExpressions.Peek() as IExpression;
					if (withExpression != null)
					{
						IExpression target = withExpression;
						if (withExpression.ExpressionType != ExpressionType.Creation
						    && withExpression.InnerExpressions != null
						    && withExpression.InnerExpressions.Count > 0)
						{
							target = withExpression.InnerExpressions[0] as IExpression;
						}

						if (target != null)
						{
							ExpressionKind = target.ExpressionType;
							Identifiers.AddRange(target.Identifiers);
							if (withExpression.ExpressionType != ExpressionType.Creation)
							{
								InnerExpressions.AddRange(target.InnerExpressions);
							}
						}
					}
					ParseMemberReference();
				}
				else
				{
					ExpressionNode2 member = new ExpressionNode2(CompilationUnit, this);
					member.ParseMemberReference();
					InnerExpressions.Add(member);
				}
			}
			else if (token.Equals(Token.SeparatorCode2))
			{
				ExpressionNode2 parenthesized = new ExpressionNode2(CompilationUnit, this);
				parenthesized.ParseParenthesizedExpression();
				InnerExpressions.Add(parenthesized);
			}
			else if (token.Equals(Token.KeywordCode54))
			{
				ExpressionNode2 getType = new ExpressionNode2(CompilationUnit, this);
				getType.ParseArrayCreation();
				InnerExpressions.Add(getType);
			}
			else if (token.Equals(Token.KeywordCode71) || token.Equals(Token.KeywordCode77))
			{
				ParseQualifiedName();
			}
			else if (token.Equals(Token.KeywordCode76))
			{
				ParseSimpleName();
			}
			else if (token.Equals(Token.GlobalIdentifier))
			{
				ParseGlobalReference();
			}
			else if (token.Equals(Token.KeywordCode1))
			{
				ParseAwaitExpression();
			}
			else if (token.Equals(Token.KeywordCode123))
			{
				ExpressionNode2 typeTest = new ExpressionNode2(CompilationUnit, this);
				typeTest.ParseTypeTest();
				InnerExpressions.Add(typeTest);
			}
			else if (CompilationUnit.IsPredefinedType(token))
			{
				ExpressionNode2 typeName = new ExpressionNode2(CompilationUnit, this);
				typeName.ParseTypeReference();
				InnerExpressions.Add(typeName);

				// After a predefined type name, a SeparatorCode12 is consumed only when a member
				// access follows it.
				if (CompilationUnit.NextToken.Equals(Token.SeparatorCode12) && CompilationUnit.LookUpToken(1).Equals(Token.SeparatorCode4))
				{
					CompilationUnit.Step(Token.SeparatorCode12);
				}
			}
			else if (token.Equals(Token.SeparatorCode0))
			{
				ExpressionNode2 creation = new ExpressionNode2(CompilationUnit, this);
				creation.ParseObjectCreation();
				InnerExpressions.Add(creation);
			}
			else if (token.Equals(Token.SeparatorCode9))
			{
				ParseIdentifier(Token.SeparatorCode9, IdentifierType.DictionaryKey);
			}
			else if (token.Equals(Token.AwaitIdentifier))
			{
				ExpressionNode2 awaitExpression = new ExpressionNode2(CompilationUnit, this);
				awaitExpression.ParseTypeOfExpression();
				InnerExpressions.Add(awaitExpression);
			}
			else if (isLambdaStart)
			{
				ExpressionNode2 lambda = new ExpressionNode2(CompilationUnit, this);
				lambda.ParseAnonymousMethod();
				InnerExpressions.Add(lambda);
			}
			else if (token.Equals(Token.KeywordCode52) || token.Equals(Token.KeywordCode116))
			{
				ExpressionNode2 lambda = new ExpressionNode2(CompilationUnit, this);
				lambda.ParseAnonymousMethod();
				InnerExpressions.Add(lambda);
			}
			else if (token.Equals(Token.KeywordCode58))
			{
				ExpressionNode2 conditional = new ExpressionNode2(CompilationUnit, this);
				conditional.ParseTupleExpression();
				InnerExpressions.Add(conditional);
			}
			else if (token.Equals(Token.OperatorCode18) || token.Equals(Token.OperatorCode31))
			{
				ExpressionNode2 xml = new ExpressionNode2(CompilationUnit, this);
				xml.ParseXmlContent();
				InnerExpressions.Add(xml);
			}
			else if (CompilationUnit.NextToken.Type == OperatorTokenType
			    && CompilationUnit.NextToken.Value != null
			    && CompilationUnit.NextToken.Value.Equals(XmlStartOperatorValue))
			{
				ExpressionNode2 xml = new ExpressionNode2(CompilationUnit, this);
				xml.ParseXmlContent();
				InnerExpressions.Add(xml);
			}
			else if (token.Equals(Token.DollarChar))
			{
				ExpressionNode2 interpolated = new ExpressionNode2(CompilationUnit, this);
				interpolated.ParseLambdaBody();
				InnerExpressions.Add(interpolated);
			}
			else
			{
				throw new ParserException("error: expression part expected", CompilationUnit);
			}

			ParsePostfixOperators();
			CompilationUnit.CurrentToken.UpdateEndOfRegion(SourceRegion);
		}

		/// <summary>
		/// Each prefix operator (OperatorCode0, KeywordCode81, OperatorCode1) adds one nested Unary
		/// level. Two prefix operators in a row give Unary, Unary, Unary, then the Primary node.
		/// The operator tokens themselves are not stored.
		/// </summary>
		internal void ParseBinaryExpression()
		{
			ExpressionKind = ExpressionType.Unary;

			if (IsUnaryOperatorToken())
			{
				CompilationUnit.Step();
				ExpressionNode2 operand = new ExpressionNode2(CompilationUnit, this);
				operand.ParseBinaryExpression();
				InnerExpressions.Add(operand);
			}
			else
			{
				ExpressionNode2 primary = new ExpressionNode2(CompilationUnit, this);
				primary.ParseUnaryExpression();
				InnerExpressions.Add(primary);
			}

			CompilationUnit.CurrentToken.UpdateEndOfRegion(SourceRegion);
		}

		/// <summary>
		/// Walks the tree depth first, adding each node's own identifiers before those of its
		/// children. The result lists the identifiers in source order of the nodes.
		/// </summary>
		internal static void CollectIdentifiers(IExpression expression, IdentifierCollection identifiers)
		{
			identifiers.AddRange(expression.Identifiers);
			ExpressionCollection innerExpressions = expression.InnerExpressions;
			for (int count = innerExpressions.Count, index = 0; index < count; index++)
			{
				CollectIdentifiers(innerExpressions[index], identifiers);
			}
		}

		/// <summary>
		/// OperatorCode7 is not an assignment when the enclosing statement is an If, ElseIf, While
		/// or Do. In that case TryParseBinaryOperator falls through to IsBinaryOperatorToken, which
		/// also lists OperatorCode7, and builds an Equality node. The other seven operator tokens
		/// are always assignments.
		/// </summary>
		private bool IsAssignmentOperatorToken()
		{
			IToken token = CompilationUnit.NextToken;

			if (token.Equals(Token.OperatorCode7))
			{
				IStatement statement = GetEnclosingStatement();
				if (statement != null)
				{
					StatementType statementType = statement.StatementType;
					if (statementType == StatementType.If
					    || statementType == StatementType.ElseIf
					    || statementType == StatementType.While
					    || statementType == StatementType.Do
					    || statementType == StatementType.Do)
					{
						return false;
					}
				}
			}

			return token.Equals(Token.OperatorCode7)
			    || token.Equals(Token.OperatorCode8)
			    || token.Equals(Token.OperatorCode9)
			    || token.Equals(Token.OperatorCode10)
			    || token.Equals(Token.OperatorCode11)
			    || token.Equals(Token.OperatorCode12)
			    || token.Equals(Token.OperatorCode13)
			    || token.Equals(Token.OperatorCode14);
		}

		/// <summary>
		/// OperatorCode0 and OperatorCode1 also appear in IsUnaryOperatorToken. After an operand
		/// they are binary; at the start of one, ParseBinaryExpression takes them as prefixes.
		/// </summary>
		internal bool IsBinaryOperatorToken()
		{
			IToken token = CompilationUnit.NextToken;
			return token.Equals(Token.OperatorCode0)
			    || token.Equals(Token.OperatorCode1)
			    || token.Equals(Token.OperatorCode2)
			    || token.Equals(Token.OperatorCode3)
			    || token.Equals(Token.OperatorCode5)
			    || token.Equals(Token.KeywordCode72)
			    || token.Equals(Token.OperatorCode6)
			    || token.Equals(Token.OperatorCode7)
			    || token.Equals(Token.OperatorCode16)
			    || token.Equals(Token.OperatorCode18)
			    || token.Equals(Token.OperatorCode17)
			    || token.Equals(Token.OperatorCode19)
			    || token.Equals(Token.OperatorCode20)
			    || token.Equals(Token.KeywordCode68)
			    || token.Equals(Token.OperatorCode33)
			    || token.Equals(Token.KeywordCode3)
			    || token.Equals(Token.KeywordCode89)
			    || token.Equals(Token.KeywordCode132)
			    || token.Equals(Token.KeywordCode4)
			    || token.Equals(Token.KeywordCode90)
			    || token.Equals(Token.OperatorCode31)
			    || token.Equals(Token.OperatorCode32)
			    || token.Equals(Token.AwaitIdentifier);
		}

		internal bool IsUnaryOperatorToken()
		{
			IToken token = CompilationUnit.NextToken;
			return token.Equals(Token.OperatorCode0)
			    || token.Equals(Token.KeywordCode81)
			    || token.Equals(Token.OperatorCode1);
		}

		/// <summary>
		/// Consumes at most one operator and its right side, and returns true if it consumed
		/// anything. ParseExpression calls it repeatedly, so operators are handled left to right
		/// without precedence levels except where a node is rewrapped.
		/// </summary>
		internal bool TryParseBinaryOperator()
		{
			IToken token = CompilationUnit.NextToken;

			// A SeparatorCode14 ends an embedded XML expression, so it must not be taken as an
			// operator here.
			if (CompilationUnit.NextToken.Equals(Token.SeparatorCode14))
			{
				return false;
			}

			// The whole node so far becomes the left side of an Assignment. The right side is a
			// full ParseExpression, so with a = b = c the second assignment ends up inside the
			// value of the first.
			if (IsAssignmentOperatorToken())
			{
				CompilationUnit.Step();
				SkipEndOfLines();
				WrapExpression(ExpressionType.Assignment);

				ExpressionNode2 value = new ExpressionNode2(CompilationUnit, this);
				value.ParseExpression();
				InnerExpressions.Add(value);
			}
			else if (IsBinaryOperatorToken())
			{
				// Every KeywordCode3 or KeywordCode89 adds one to ComplexityScore. An operand
				// chain with two of them adds 2.
				if (token.Equals(Token.KeywordCode3) || token.Equals(Token.KeywordCode89))
				{
					ComplexityScore++;
				}

				// Only the last child is wrapped, and it is re-read because WrapExpression may
				// place a different node in that slot. The right operand is a single
				// ParseBinaryExpression. Inside an If, a = b + c therefore gives children
				// [Equality(a, b), c].
				if (CompilationUnit.NextToken.Equals(Token.OperatorCode7))
				{
					CompilationUnit.Step();
					SkipEndOfLines();

					IExpression left = InnerExpressions[InnerExpressions.Count - 1];
					WrapExpression(left, ExpressionType.Equality);
					left = InnerExpressions[InnerExpressions.Count - 1];

					ExpressionNode2 right = new ExpressionNode2(CompilationUnit, left);
					right.ParseBinaryExpression();
					left.InnerExpressions.Add(right);
					CompilationUnit.CurrentToken.UpdateEndOfRegion(left.Region);
				}
				else if (CompilationUnit.NextToken.Equals(Token.OperatorCode16))
				{
					CompilationUnit.Step();
					SkipEndOfLines();

					IExpression left = InnerExpressions[InnerExpressions.Count - 1];
					WrapExpression(left, ExpressionType.Relational);
					left = InnerExpressions[InnerExpressions.Count - 1];

					ExpressionNode2 right = new ExpressionNode2(CompilationUnit, left);
					right.ParseBinaryExpression();
					left.InnerExpressions.Add(right);
					CompilationUnit.CurrentToken.UpdateEndOfRegion(left.Region);
				}
				else
				{
					// OperatorCode31 or OperatorCode32 directly followed by OperatorCode7 is
					// consumed as a single operator of two tokens.
					if ((CompilationUnit.NextToken.Equals(Token.OperatorCode31) || CompilationUnit.NextToken.Equals(Token.OperatorCode32))
					    && CompilationUnit.LookUpToken(1).Equals(Token.OperatorCode7))
					{
						CompilationUnit.Step();
						CompilationUnit.Step(Token.OperatorCode7);
					}
					else
					{
						CompilationUnit.Step();
					}

					SkipEndOfLines();

					ExpressionNode2 right = new ExpressionNode2(CompilationUnit, this);
					right.ParseBinaryExpression();
					InnerExpressions.Add(right);
				}
			}
			else if (token.Equals(Token.KeywordCode65))
			{
				ExpressionNode2 asOperator = new ExpressionNode2(CompilationUnit, this);
				asOperator.ParseAsOperator();
				InnerExpressions.Add(asOperator);
			}
			else if (token.Equals(Token.KeywordCode135))
			{
				ExpressionNode2 isOperator = new ExpressionNode2(CompilationUnit, this);
				isOperator.ParseIsOperator();
				InnerExpressions.Add(isOperator);
			}
			else if (token.Equals(Token.SeparatorCode9))
			{
				ParseIdentifier(Token.SeparatorCode9, IdentifierType.DictionaryKey);
			}
			else
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Steps KeywordCode1 and parses the operand by running ParseUnaryExpression again on this
		/// same node.
		/// </summary>
		internal void ParseAwaitExpression()
		{
			CompilationUnit.Step(Token.KeywordCode1);
			ParseUnaryExpression();
		}

		internal void ParseAnonymousMethod()
		{
			ParseAnonymousMethodBody();
		}

		/// <summary>
		/// Steps an optional "Iterator" or async modifier, then parses the body with
		/// AnonymousMethodParser. The loop climbs past enclosing anonymous methods to the nearest
		/// member that is not one, and the direct parent is passed separately when it is an
		/// anonymous method.
		/// </summary>
		internal void ParseAnonymousMethodBody()
		{
			ExpressionKind = ExpressionType.AnonymousMethod;

			if (IsSameName(CompilationUnit.NextToken.OriginalValue, "Iterator"))
			{
				CompilationUnit.Step();
			}
			else if (CompilationUnit.NextToken.Equals(Token.AsyncIdentifier))
			{
				CompilationUnit.Step(Token.AsyncIdentifier);
			}

			IMember parentMember = ParentMember;
			IMember member = parentMember;
			while (member is IAnonymousMethod)
			{
				member = ((IAnonymousMethod)member).ParentMember;
			}

			AnonymousMethodRef = new AnonymousMethodParser(CompilationUnit, member, GetEnclosingStatement(), this, parentMember as IAnonymousMethod);
			((AnonymousMethodParser)AnonymousMethodRef).ParseMethodBody();

			// The index is the member's count before adding, so the first anonymous method gets 0
			// and the next gets 1. Registration follows ParseMethodBody, so any anonymous method
			// that registers with the same member while the body is parsed gets a lower index.
			if (member != null && member.AnonymousMethods != null)
			{
				AnonymousMethodRef.Index = member.AnonymousMethods.Count;
				member.AnonymousMethods.Add(AnonymousMethodRef);
			}
		}

		/// <summary>
		/// Consumes one XML literal. The stack holds the constructs still open, and the loop ends
		/// when the stack is empty or input runs out. The parser's XML literal mode is switched off
		/// in the finally block even when parsing throws.
		/// </summary>
		internal void ParseXmlContent()
		{
			ExpressionKind = ExpressionType.XmlLiteral;
			Stack elements = new Stack();

			try
			{
				((VisualBasicParser)CompilationUnit).SetXmlLiteralContext(true);

				while (true)
				{
					// SeparatorCode12 with OperatorCode17 closes one construct. Line ends are then
					// skipped, and the literal ends unless another OperatorCode18 follows.
					if (CompilationUnit.NextToken.Equals(Token.SeparatorCode12) && CompilationUnit.LookUpToken(1).Equals(Token.OperatorCode17))
					{
						CompilationUnit.Step(Token.SeparatorCode12);
						CompilationUnit.Step(Token.OperatorCode17);
						if (elements.Count > 0)
						{
							elements.Pop();
						}

						while (CompilationUnit.NextToken.Type != EndOfFileTokenType && CompilationUnit.NextToken.Type == EndOfLineTokenType)
						{
							CompilationUnit.Step(EndOfLineTokenType);
						}

						if (!CompilationUnit.NextToken.Equals(Token.OperatorCode18))
						{
							break;
						}
					}

					// OperatorCode31 pushes two entries and OperatorCode32 pops two, so a matched
					// pair of them leaves the depth where it was.
					if (CompilationUnit.NextToken.Equals(Token.OperatorCode31))
					{
						CompilationUnit.Step(Token.OperatorCode31);
						elements.Push(Token.OperatorCode18);
						elements.Push(Token.OperatorCode18);
					}

					if (CompilationUnit.NextToken.Equals(Token.OperatorCode18) && CompilationUnit.LookUpToken(1).Equals(Token.SeparatorCode12))
					{
						CompilationUnit.Step(Token.OperatorCode18);
						CompilationUnit.Step(Token.SeparatorCode12);
						elements.Push(Token.SeparatorCode12);
					}
					else if (CompilationUnit.NextToken.Type == OperatorTokenType
					    && CompilationUnit.NextToken.Value != null
					    && CompilationUnit.NextToken.Value.Equals(XmlStartOperatorValue))
					{
						CompilationUnit.Step();
					}
					else if (CompilationUnit.NextToken.Equals(Token.OperatorCode18)
					    && CompilationUnit.LookUpToken(1).Equals(Token.SeparatorCode9)
					    && CompilationUnit.LookUpToken(2).OriginalValue == "CDATA")
					{
						CompilationUnit.Step(Token.OperatorCode18);
						CompilationUnit.Step(Token.SeparatorCode9);
						CompilationUnit.Step();
					}
					else if (CompilationUnit.NextToken.Equals(Token.OperatorCode18) && CompilationUnit.LookUpToken(1).Equals(Token.SeparatorCode9))
					{
						CompilationUnit.Step(Token.OperatorCode18);
						CompilationUnit.Step(Token.SeparatorCode9);
						elements.Push(Token.SeparatorCode9);
					}
					else if (CompilationUnit.NextToken.Equals(Token.SeparatorCode13))
					{
						CompilationUnit.Step(Token.SeparatorCode13);
						// The "%" entry is popped again when Token.SeparatorCode14 is
						// reached. The embedded expression is parsed as an ordinary child node, so
						// TryParseBinaryOperator has to stop at that end token.
						elements.Push("%");

						ExpressionNode2 embedded = new ExpressionNode2(CompilationUnit, this);
						embedded.ParseExpression();
						InnerExpressions.Add(embedded);
					}
					else if (CompilationUnit.NextToken.Equals(Token.OperatorCode18) && CompilationUnit.LookUpToken(1).Equals(Token.OperatorCode3))
					{
						CompilationUnit.Step(Token.OperatorCode18);
						CompilationUnit.Step(Token.OperatorCode3);

						if (CompilationUnit.NextToken.Equals(Token.OperatorCode17))
						{
							CompilationUnit.Step(Token.OperatorCode17);
						}
						else
						{
							CompilationUnit.StepToTokens(new object[] { Token.OperatorCode17 });
							if (CompilationUnit.NextToken.Equals(Token.OperatorCode17))
							{
								CompilationUnit.Step(Token.OperatorCode17);
							}
						}

						if (elements.Count > 0)
						{
							elements.Pop();
						}
					}
					else if (CompilationUnit.NextToken.Equals(Token.OperatorCode18))
					{
						CompilationUnit.Step(Token.OperatorCode18);
						elements.Push(Token.OperatorCode18);
					}
					else if (CompilationUnit.NextToken.Equals(Token.SeparatorCode14))
					{
						CompilationUnit.Step(Token.SeparatorCode14);
						if (elements.Count > 0)
						{
							elements.Pop();
						}
					}
					else if (CompilationUnit.NextToken.Type == EndOfLineTokenType && CompilationUnit.LookUpToken(1).Equals(Token.SeparatorCode14))
					{
						CompilationUnit.Step(EndOfLineTokenType);
						CompilationUnit.Step(Token.SeparatorCode14);
						if (elements.Count > 0)
						{
							elements.Pop();
						}
					}
					else if (CompilationUnit.NextToken.Equals(Token.OperatorCode3) && CompilationUnit.LookUpToken(1).Equals(Token.OperatorCode17))
					{
						CompilationUnit.Step(Token.OperatorCode3);
						CompilationUnit.Step(Token.OperatorCode17);
						if (elements.Count > 0)
						{
							elements.Pop();
						}
					}
					else if (CompilationUnit.NextToken.Equals(Token.OperatorCode32))
					{
						CompilationUnit.Step(Token.OperatorCode32);
						if (elements.Count > 0)
						{
							elements.Pop();
						}
						if (elements.Count > 0)
						{
							elements.Pop();
						}
					}
					else if (CompilationUnit.NextToken.Equals(Token.OperatorCode17) && elements.Peek() != (object)Token.OperatorCode18)
					{
						CompilationUnit.Step(Token.OperatorCode17);
						if (elements.Count > 0)
						{
							elements.Pop();
						}
					}
					else if (CompilationUnit.NextToken.Equals(Token.OperatorCode17) && elements.Peek() == (object)Token.OperatorCode18)
					{
						((VisualBasicParser)CompilationUnit).ResetAnalyzer();
						CompilationUnit.TokenList.SetStartToken(CompilationUnit.LookUpToken(1));
					}
					else
					{
						CompilationUnit.Step();
					}

					if (elements.Count <= 0 || CompilationUnit.NextToken.Type == EndOfFileTokenType)
					{
						break;
					}
				}
			}
			finally
			{
				((VisualBasicParser)CompilationUnit).SetXmlLiteralContext(false);
			}
		}

		/// <summary>
		/// Steps KeywordCode54 and SeparatorCode2, reads a type, then steps SeparatorCode3. The
		/// type's identifiers go on this node, which is given the Typeof kind.
		/// </summary>
		internal void ParseArrayCreation()
		{
			ExpressionKind = ExpressionType.Typeof;
			CompilationUnit.Step(Token.KeywordCode54);
			CompilationUnit.Step(Token.SeparatorCode2);

			IReturnType returnType = new TypeReference();
			((TypeReference)returnType).Parse(CompilationUnit);
			returnType.DeclarationIdentifiers.SetIdentifierParent(this);
			Identifiers.AddRange(returnType.GetAllIdentifiers());

			SkipEndOfLines();
			CompilationUnit.Step(Token.SeparatorCode3);
		}

		/// <summary>
		/// The operand after KeywordCode65 is a full expression, so it absorbs every operator that
		/// follows. A trailing SeparatorCode12 is consumed when present.
		/// </summary>
		internal void ParseAsOperator()
		{
			CompilationUnit.Step(Token.KeywordCode65);

			ExpressionNode2 operand = new ExpressionNode2(CompilationUnit, this);
			operand.ParseExpression();
			InnerExpressions.Add(operand);

			if (CompilationUnit.NextToken.Equals(Token.SeparatorCode12))
			{
				CompilationUnit.Step(Token.SeparatorCode12);
			}
		}

		internal void ParseIsOperator()
		{
			CompilationUnit.Step(Token.KeywordCode135);

			ExpressionNode2 operand = new ExpressionNode2(CompilationUnit, this);
			operand.ParseExpression();
			InnerExpressions.Add(operand);

			if (CompilationUnit.NextToken.Equals(Token.SeparatorCode12))
			{
				CompilationUnit.Step(Token.SeparatorCode12);
			}
		}

		/// <summary>
		/// Parses SeparatorCode0 … SeparatorCode1 with items separated by commas. An empty pair
		/// adds no children. A nested SeparatorCode0 in first position is parsed into this same
		/// node, so its items join this node's children. A later item starting with SeparatorCode0
		/// reaches ParseObjectCreation through ParseQueryItem as a child.
		/// </summary>
		internal void ParseObjectInitializer()
		{
			ExpressionKind = ExpressionType.CollectionInitializer;
			CompilationUnit.Step(Token.SeparatorCode0);
			SkipEndOfLines();

			if (!CompilationUnit.NextToken.Equals(Token.SeparatorCode1))
			{
				if (CompilationUnit.NextToken.Equals(Token.SeparatorCode0))
				{
					ParseObjectInitializer();
				}
				else
				{
					ParseQueryItem();
				}

				while (CompilationUnit.NextToken.Equals(Token.SeparatorCode5))
				{
					CompilationUnit.Step(Token.SeparatorCode5);
					SkipEndOfLines();
					ParseQueryItem();
				}
			}

			SkipEndOfLines();
			CompilationUnit.Step(Token.SeparatorCode1);
		}

		/// <summary>
		/// Each item is a plain expression child. Unlike ParseObjectInitializer, line ends are
		/// skipped only before the closing SeparatorCode1.
		/// </summary>
		internal void ParseCollectionInitializer()
		{
			ExpressionKind = ExpressionType.CollectionInitializer;
			CompilationUnit.Step(Token.SeparatorCode0);

			if (!CompilationUnit.NextToken.Equals(Token.SeparatorCode1))
			{
				ParseInitializerItem();

				while (CompilationUnit.NextToken.Equals(Token.SeparatorCode5))
				{
					CompilationUnit.Step(Token.SeparatorCode5);
					ParseInitializerItem();
				}
			}

			SkipEndOfLines();
			CompilationUnit.Step(Token.SeparatorCode1);
		}

		internal void ParseInitializerItem()
		{
			ExpressionNode2 item = new ExpressionNode2(CompilationUnit, this);
			item.ParseExpression();
			InnerExpressions.Add(item);
		}

		/// <summary>
		/// Two lookahead patterns make a FieldInitializer child: a "key" token followed by
		/// SeparatorCode4, a name and OperatorCode7, or the same without "key". A SeparatorCode4
		/// and name followed by anything else is parsed as an ordinary expression.
		/// </summary>
		internal void ParseQueryItem()
		{
			if (CompilationUnit.NextToken.Value != null
			    && IsSameName(CompilationUnit.NextToken.Value.ToString(), "key")
			    && CompilationUnit.LookUpToken(1).Equals(Token.SeparatorCode4)
			    && IsNameToken(CompilationUnit.LookUpToken(2))
			    && CompilationUnit.LookUpToken(3).Equals(Token.OperatorCode7))
			{
				ExpressionNode2 keyField = new ExpressionNode2(CompilationUnit, this);
				keyField.ParseQueryStart();
				InnerExpressions.Add(keyField);
				return;
			}

			if (CompilationUnit.NextToken.Equals(Token.SeparatorCode4)
			    && IsNameToken(CompilationUnit.LookUpToken(1))
			    && CompilationUnit.LookUpToken(2).Equals(Token.OperatorCode7))
			{
				ExpressionNode2 field = new ExpressionNode2(CompilationUnit, this);
				field.ParseQueryStart();
				InnerExpressions.Add(field);
				return;
			}

			ExpressionNode2 item = new ExpressionNode2(CompilationUnit, this);
			item.ParseExpression();
			InnerExpressions.Add(item);
		}

		/// <summary>
		/// The field name is recorded as an AnonymousTypeMember identifier after ParseIdentifier
		/// steps SeparatorCode4. OperatorCode7 is required before the value, which becomes the only
		/// child.
		/// </summary>
		internal void ParseQueryStart()
		{
			ExpressionKind = ExpressionType.FieldInitializer;

			if (CompilationUnit.NextToken.Value != null && IsSameName(CompilationUnit.NextToken.Value.ToString(), "key"))
			{
				CompilationUnit.Step();
			}

			ParseIdentifier(Token.SeparatorCode4, IdentifierType.AnonymousTypeMember);
			CompilationUnit.Step(Token.OperatorCode7);
			SkipEndOfLines();

			ExpressionNode2 value = new ExpressionNode2(CompilationUnit, this);
			value.ParseExpression();
			InnerExpressions.Add(value);
		}

		/// <summary>
		/// When a leading token is given, it is stepped first. The name is then taken from
		/// NextToken before IdentifierOrKeyword runs, so the identifier carries that token's
		/// region. For an identifier token the text comes from its Value.
		/// </summary>
		private void ParseIdentifier(IToken token, IdentifierType identifierType)
		{
			if (token != null)
			{
				CompilationUnit.Step(token);
			}

			IToken current = CompilationUnit.NextToken;
			IIdentifier identifier = null;

			if (current.Type == IdentifierTokenType)
			{
				identifier = IdentifierFactory.CreateIdentifier(current.Value.ToString(), current.Region, this, identifierType);
			}
			else if (current.Type == KeywordTokenType)
			{
				// Keywords used as names are recorded under the keyword's text.
				identifier = IdentifierFactory.CreateIdentifier(
					KeywordNames.GetKeywordText((int)current.Value),
					current.Region, this, identifierType);
			}

			Identifiers.Add(identifier);
			CompilationUnit.IdentifierOrKeyword();
		}

		/// <summary>
		/// Opens with one or more "From" clauses separated by commas, or with one "Aggregate"
		/// clause. Further clauses follow while IsQueryClauseStart holds, and each clause node is a
		/// child of this Query node.
		/// </summary>
		private void ParseQueryExpression()
		{
			ExpressionType = ExpressionType.Query;
			SkipEndOfLines();

			IToken token = CompilationUnit.NextToken;
			string value = token.OriginalValue;

			if (IsSameName(value, "From"))
			{
				ExpressionNode2 fromClause = new ExpressionNode2(CompilationUnit, this);
				fromClause.ParseFromClause();
				InnerExpressions.Add(fromClause);
				SkipEndOfLines();

				while (CompilationUnit.NextToken.Equals(Token.SeparatorCode5) && CompilationUnit.NextToken.Type != EndOfFileTokenType)
				{
					CompilationUnit.Step(Token.SeparatorCode5);
					fromClause = new ExpressionNode2(CompilationUnit, this);
					fromClause.ParseFromClause();
					InnerExpressions.Add(fromClause);
				}
			}
			else if (IsSameName(value, "Aggregate"))
			{
				ExpressionNode2 aggregateClause = new ExpressionNode2(CompilationUnit, this);
				aggregateClause.ParseAggregateClause();
				InnerExpressions.Add(aggregateClause);
			}

			while (IsQueryClauseStart() && CompilationUnit.NextToken.Type != EndOfFileTokenType)
			{
				ParseQueryOperator();
			}
		}

		/// <summary>
		/// Dispatches on the text of the next token. Distinct and Take/Skip are parsed into this
		/// query node directly rather than into a child, so a Take count appears as a direct child
		/// of the query. A token that matches no branch is left unconsumed.
		/// </summary>
		private void ParseQueryOperator()
		{
			SkipEndOfLines();

			IToken token = CompilationUnit.NextToken;
			string value = token.OriginalValue;

			if (IsSameName(value, "From"))
			{
				ExpressionNode2 fromClause = new ExpressionNode2(CompilationUnit, this);
				fromClause.ParseFromClause();
				InnerExpressions.Add(fromClause);

				while (CompilationUnit.NextToken.Equals(Token.SeparatorCode5) && CompilationUnit.NextToken.Type != EndOfFileTokenType)
				{
					CompilationUnit.Step(Token.SeparatorCode5);
					fromClause = new ExpressionNode2(CompilationUnit, this);
					fromClause.ParseFromClause();
					InnerExpressions.Add(fromClause);
				}
			}
			else if (IsSameName(value, "Aggregate"))
			{
				ExpressionNode2 aggregateClause = new ExpressionNode2(CompilationUnit, this);
				aggregateClause.ParseAggregateClause();
				InnerExpressions.Add(aggregateClause);
			}
			else if (token.Equals(Token.KeywordCode105))
			{
				ExpressionNode2 letClause = new ExpressionNode2(CompilationUnit, this);
				letClause.ParseLetClause();
				InnerExpressions.Add(letClause);
			}
			else if (IsSameName(value, "Distinct"))
			{
				ParseDistinctClause();
			}
			else if (IsSameName(value, "Where"))
			{
				ExpressionNode2 whereClause = new ExpressionNode2(CompilationUnit, this);
				whereClause.ParseWhereClause();
				InnerExpressions.Add(whereClause);
			}
			else if (IsSameName(value, "Order") && IsSameName(CompilationUnit.LookUpToken(1).OriginalValue, "By"))
			{
				ExpressionNode2 orderByClause = new ExpressionNode2(CompilationUnit, this);
				orderByClause.ParseOrderByClause();
				InnerExpressions.Add(orderByClause);
			}
			else if (IsSameName(value, "Take") || IsSameName(value, "Skip"))
			{
				ParsePartitionClause();
			}
			else if (token.Equals(Token.KeywordCode66))
			{
				ExpressionNode2 selectClause = new ExpressionNode2(CompilationUnit, this);
				selectClause.ParseGroupClause();
				InnerExpressions.Add(selectClause);
			}
			else if (IsSameName(value, "Group"))
			{
				if (IsSameName(CompilationUnit.LookUpToken(1).OriginalValue, "Join"))
				{
					ExpressionNode2 groupJoinClause = new ExpressionNode2(CompilationUnit, this);
					groupJoinClause.ParseGroupJoinClause();
					InnerExpressions.Add(groupJoinClause);
					return;
				}

				ExpressionNode2 groupByClause = new ExpressionNode2(CompilationUnit, this);
				groupByClause.ParseGroupByClause();
				InnerExpressions.Add(groupByClause);
			}
			else if (IsSameName(value, "Join"))
			{
				ExpressionNode2 joinClause = new ExpressionNode2(CompilationUnit, this);
				joinClause.ParseJoinClause();
				InnerExpressions.Add(joinClause);
			}
		}

		private void ParseRangeVariableList()
		{
			ParseRangeVariable();

			while (CompilationUnit.NextToken.Equals(Token.SeparatorCode5) && CompilationUnit.NextToken.Type != EndOfFileTokenType)
			{
				CompilationUnit.Step(Token.SeparatorCode5);
				ParseRangeVariable();
			}
		}

		/// <summary>
		/// An identifier followed by KeywordCode5 or OperatorCode7 declares a range variable
		/// through CreateVariableBlock, and the declared variable is not kept here. Any other start
		/// is parsed as an expression child.
		/// </summary>
		internal void ParseRangeVariable()
		{
			if (CompilationUnit.NextToken.Type == IdentifierTokenType
			    && (CompilationUnit.LookUpToken(1).Equals(Token.KeywordCode5) || CompilationUnit.LookUpToken(1).Equals(Token.OperatorCode7)))
			{
				IVariable variable = null;
				CreateVariableBlock(null, out variable, false);
				return;
			}

			ExpressionNode2 expression = new ExpressionNode2(CompilationUnit, this);
			expression.ParseExpression();
			InnerExpressions.Add(expression);
		}

		/// <summary>
		/// The "From" word is optional because later clauses after a comma start directly at the
		/// variable. ValueObject holds the declared range variable and ReturnTypeRef holds its
		/// type.
		/// </summary>
		internal void ParseFromClause()
		{
			ExpressionType = ExpressionType.FromClause;
			SkipEndOfLines();

			string value = CompilationUnit.NextToken.OriginalValue;
			if (IsSameName(value, "From"))
			{
				CompilationUnit.Step();
				SkipEndOfLines();
			}

			IVariable variable = null;
			CreateVariableBlock(out variable);
			ValueObject = variable;
			ReturnTypeRef = variable.ReturnType;
		}

		/// <summary>
		/// Steps the leading word unchecked and declares the range variable, then parses nested
		/// clauses. One more token is stepped without a check before the final range variable list.
		/// </summary>
		internal void ParseAggregateClause()
		{
			SkipEndOfLines();
			CompilationUnit.Step();
			SkipEndOfLines();

			IVariable variable = null;
			CreateVariableBlock(out variable);

			while (IsQueryClauseStart() && CompilationUnit.NextToken.Type != EndOfFileTokenType)
			{
				ParseQueryOperator();
			}

			CompilationUnit.Step();
			SkipEndOfLines();
			ParseRangeVariableList();
		}

		internal void ParseLetClause()
		{
			SkipEndOfLines();
			CompilationUnit.Step(Token.KeywordCode105);
			SkipEndOfLines();
			ParseRangeVariableList();
		}

		/// <summary>
		/// Only the word is consumed, and no node or flag records it.
		/// </summary>
		private void ParseDistinctClause()
		{
			SkipEndOfLines();
			CompilationUnit.Step();
			SkipEndOfLines();
		}

		internal void ParseWhereClause()
		{
			SkipEndOfLines();
			CompilationUnit.Step();
			SkipEndOfLines();

			ExpressionNode2 condition = new ExpressionNode2(CompilationUnit, this);
			condition.ParseExpression();
			InnerExpressions.Add(condition);
		}

		/// <summary>
		/// Steps two tokens that ParseQueryOperator has already matched as "Order" and "By", then
		/// reads one or more orderings.
		/// </summary>
		internal void ParseOrderByClause()
		{
			SkipEndOfLines();
			CompilationUnit.Step();
			CompilationUnit.Step();
			SkipEndOfLines();
			ParseOrderingList();
		}

		private void ParseOrderingList()
		{
			ParseOrdering();

			while (CompilationUnit.NextToken.Equals(Token.SeparatorCode5) && CompilationUnit.NextToken.Type != EndOfFileTokenType)
			{
				CompilationUnit.Step(Token.SeparatorCode5);
				ParseOrdering();
			}
		}

		/// <summary>
		/// The key expression is a child, but an "Ascending" or "Descending" word is consumed
		/// without being recorded.
		/// </summary>
		private void ParseOrdering()
		{
			ExpressionNode2 key = new ExpressionNode2(CompilationUnit, this);
			key.ParseExpression();
			InnerExpressions.Add(key);
			SkipEndOfLines();

			string value = CompilationUnit.NextToken.OriginalValue;
			if (IsSameName(value, "Ascending"))
			{
				CompilationUnit.Step();
				SkipEndOfLines();
				return;
			}

			if (IsSameName(value, "Descending"))
			{
				CompilationUnit.Step();
				SkipEndOfLines();
			}
		}

		/// <summary>
		/// Both words behave the same: the word and an optional KeywordCode128 are stepped, and the
		/// count expression becomes a child of this node.
		/// </summary>
		private void ParsePartitionClause()
		{
			SkipEndOfLines();

			string value = CompilationUnit.NextToken.OriginalValue;
			if (IsSameName(value, "Take"))
			{
				CompilationUnit.Step();
				SkipEndOfLines();
				if (CompilationUnit.NextToken.Equals(Token.KeywordCode128))
				{
					CompilationUnit.Step(Token.KeywordCode128);
					SkipEndOfLines();
				}
			}
			else if (IsSameName(value, "Skip"))
			{
				CompilationUnit.Step();
				SkipEndOfLines();
				if (CompilationUnit.NextToken.Equals(Token.KeywordCode128))
				{
					CompilationUnit.Step(Token.KeywordCode128);
					SkipEndOfLines();
				}
			}

			ExpressionNode2 count = new ExpressionNode2(CompilationUnit, this);
			count.ParseExpression();
			InnerExpressions.Add(count);
		}

		internal void ParseGroupClause()
		{
			SkipEndOfLines();
			CompilationUnit.Step(Token.KeywordCode66);
			SkipEndOfLines();
			ParseRangeVariableList();
		}

		/// <summary>
		/// Three parts: elements unless the next word is "By", keys unless the next word is "Into",
		/// then the aggregation list. The separating words are stepped without checking their text.
		/// </summary>
		internal void ParseGroupByClause()
		{
			SkipEndOfLines();
			CompilationUnit.Step();
			SkipEndOfLines();

			if (!IsSameName(CompilationUnit.NextToken.OriginalValue, "By"))
			{
				ParseRangeVariableList();
			}

			SkipEndOfLines();
			CompilationUnit.Step();
			SkipEndOfLines();

			if (!IsSameName(CompilationUnit.NextToken.OriginalValue, "Into"))
			{
				ParseRangeVariableList();
			}

			SkipEndOfLines();
			CompilationUnit.Step();
			SkipEndOfLines();
			ParseRangeVariableList();
		}

		/// <summary>
		/// Nested "Join" clauses are parsed recursively into this same node. Then one unchecked
		/// token is stepped before the join conditions.
		/// </summary>
		internal void ParseJoinClause()
		{
			SkipEndOfLines();
			CompilationUnit.Step();
			SkipEndOfLines();

			IVariable variable = null;
			CreateVariableBlock(out variable);
			SkipEndOfLines();

			while (IsSameName(CompilationUnit.NextToken.OriginalValue, "Join") && CompilationUnit.NextToken.Type != EndOfFileTokenType)
			{
				ParseJoinClause();
			}

			SkipEndOfLines();
			CompilationUnit.Step();
			SkipEndOfLines();
			ParseJoinConditions();
		}

		private void ParseJoinConditions()
		{
			ParseJoinCondition();
			SkipEndOfLines();

			while (CompilationUnit.NextToken.Equals(Token.KeywordCode3) && CompilationUnit.NextToken.Type != EndOfFileTokenType)
			{
				SkipEndOfLines();
				ParseJoinCondition();
				SkipEndOfLines();
			}
		}

		/// <summary>
		/// Each condition adds two children, left then right, with one unchecked token stepped
		/// between them.
		/// </summary>
		private void ParseJoinCondition()
		{
			ExpressionNode2 left = new ExpressionNode2(CompilationUnit, this);
			left.ParseExpression();
			InnerExpressions.Add(left);

			SkipEndOfLines();
			CompilationUnit.Step();
			SkipEndOfLines();

			ExpressionNode2 right = new ExpressionNode2(CompilationUnit, this);
			right.ParseExpression();
			InnerExpressions.Add(right);
		}

		/// <summary>
		/// Steps "Group", lets ParseJoinClause on this node handle the "Join" part, then steps one
		/// unchecked token before the range variable list.
		/// </summary>
		internal void ParseGroupJoinClause()
		{
			SkipEndOfLines();
			CompilationUnit.Step();
			SkipEndOfLines();
			ParseJoinClause();
			CompilationUnit.Step();
			SkipEndOfLines();
			ParseRangeVariableList();
		}

		/// <summary>
		/// Allows one leading line end. For line end, "From", x, KeywordCode5, the token becomes
		/// "From" and the offset becomes 2, so IsRangeVariableDeclaration finds x at 2 and
		/// KeywordCode5 at 3 and the method returns true. A name spelled "From" without a
		/// declaration after it is not taken as a query.
		/// </summary>
		private bool IsQueryExpressionStart()
		{
			IToken token = CompilationUnit.NextToken;
			int offset = 1;

			if (CompilationUnit.NextToken.Type == EndOfLineTokenType)
			{
				token = CompilationUnit.LookUpToken(1);
				offset = 2;
			}

			string value = token.OriginalValue;

			if (IsSameName(value, "From") && IsRangeVariableDeclaration(offset))
			{
				return true;
			}

			if (IsSameName(value, "Aggregate") && IsRangeVariableDeclaration(offset))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Uses the same leading line-end rule as IsQueryExpressionStart. "From", "Aggregate" and
		/// "Join" need a range variable declaration after them, "Order" needs "By", and the other
		/// words match on their own.
		/// </summary>
		private bool IsQueryClauseStart()
		{
			IToken token = CompilationUnit.NextToken;
			int offset = 1;

			if (CompilationUnit.NextToken.Type == EndOfLineTokenType)
			{
				token = CompilationUnit.LookUpToken(1);
				offset = 2;
			}

			string value = token.OriginalValue;

			if (IsSameName(value, "From") && IsRangeVariableDeclaration(offset))
			{
				return true;
			}

			if (IsSameName(value, "Aggregate") && IsRangeVariableDeclaration(offset))
			{
				return true;
			}

			if (token.Equals(Token.KeywordCode105))
			{
				return true;
			}

			if (IsSameName(value, "Distinct"))
			{
				return true;
			}

			if (IsSameName(value, "Where"))
			{
				return true;
			}

			if (IsSameName(value, "Order") && IsSameName(CompilationUnit.LookUpToken(offset).OriginalValue, "By"))
			{
				return true;
			}

			if (IsSameName(value, "Take") || IsSameName(value, "Skip"))
			{
				return true;
			}

			if (token.Equals(Token.KeywordCode66))
			{
				return true;
			}

			if (IsSameName(value, "Group"))
			{
				return true;
			}

			if (IsSameName(value, "Join") && IsRangeVariableDeclaration(offset))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Skips line ends starting at the offset, then requires an identifier followed by
		/// KeywordCode5 or KeywordCode61. Nothing is consumed.
		/// </summary>
		private bool IsRangeVariableDeclaration(int offset)
		{
			while (CompilationUnit.LookUpToken(offset).Type == EndOfLineTokenType)
			{
				offset++;
			}

			if (CompilationUnit.LookUpToken(offset).Type == IdentifierTokenType)
			{
				if (CompilationUnit.LookUpToken(offset + 1).Equals(Token.KeywordCode5)
				    || CompilationUnit.LookUpToken(offset + 1).Equals(Token.KeywordCode61))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Parses KeywordCode58, SeparatorCode2, a condition, a true part and an optional false
		/// part, up to SeparatorCode3. This gives two or three children, and every occurrence adds
		/// one to ComplexityScore.
		/// </summary>
		internal void ParseTupleExpression()
		{
			ExpressionKind = ExpressionType.Conditional;
			CompilationUnit.Step(Token.KeywordCode58);
			CompilationUnit.Step(Token.SeparatorCode2);

			ExpressionNode2 condition = new ExpressionNode2(CompilationUnit, this);
			condition.ParseExpression();
			InnerExpressions.Add(condition);

			CompilationUnit.Step(Token.SeparatorCode5);

			ExpressionNode2 truePart = new ExpressionNode2(CompilationUnit, this);
			truePart.ParseExpression();
			InnerExpressions.Add(truePart);

			if (CompilationUnit.NextToken.Equals(Token.SeparatorCode5))
			{
				CompilationUnit.Step(Token.SeparatorCode5);
				ExpressionNode2 falsePart = new ExpressionNode2(CompilationUnit, this);
				falsePart.ParseExpression();
				InnerExpressions.Add(falsePart);
			}

			ComplexityScore++;
			SkipEndOfLines();
			CompilationUnit.Step(Token.SeparatorCode3);
		}
	}
}
