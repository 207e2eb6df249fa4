/*
 * Builds an expression tree from the token stream of the shared compilation unit. Each Parse
 * method sets this node's ExpressionType, moves past the tokens it accepts with Step, and adds
 * child ExpressionParser2 nodes, created with this node as parent, to InnerExpressions. The
 * methods recurse into one another: list parsers hand each element to ParseOperand2,
 * ParseReturnType or ParseSuffixChain, and ParseSuffixChain starts with ParseUnaryExpression and
 * then calls TryParseElement. The token position of the one compilation unit is the state every
 * node shares, so each method expects NextToken to sit on the first token of its construct.
 * Regions start at the next token and are widened with UpdateEndOfRegion as parsing goes on.
 */
namespace Parsing {
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;
    using TalreLio.CodeObjectModel;
    using TalreLio.CodeObjectModel.Reflection;

    internal sealed partial
    
    class ExpressionParser2
    
    :
    ExpressionBase { 
        private
        const string MyPrefix = "my";

#region Constructor
/// <summary>
/// The region starts at the token about to be parsed, or is null when the unit has no next token.
/// The parent is kept so that later lookups such as GetParentStatement can walk up the tree.
/// </summary>
public ExpressionParser2(TalreLio.CodeObjectModel.Reflection.ICompilationUnit compilationUnit, object parent) {
            m_CompilationUnit = compilationUnit;
            m_Parent = parent;
            this.m_Region = compilationUnit.NextToken == null ? null : compilationUnit.NextToken.Region;}
#endregion

#region ExpressionParser Members

protected internal override bool IsTerminal()
			{
		return false;
	}

/// <summary>
/// Maps the next token to the full name of the matching System type without consuming it, for
/// example Integer gives System.Int32. Any other token gives the empty string.
/// </summary>
private
		string GetPrimitiveTypeName() {
			string typeName = string.Empty;
			
			TalreLio.CodeObjectModel.Reflection.IToken token = m_CompilationUnit.NextToken;
			if (token.Equals(LexToken.Boolean))
				typeName = "System.Boolean";
			else
			if (token.Equals(LexToken.Byte))
				typeName = "System.Byte";
			else
			if (token.Equals(LexToken.Char))
				typeName = "System.Char";
			else
			if (token.Equals(LexToken.Date))
				typeName = "System.DateTime";
			else
			if (token.Equals(LexToken.Decimal))
				typeName = "System.Decimal";
			else
			if (token.Equals(LexToken.Double))
				typeName = "System.Double";
			else
			if (token.Equals(LexToken.Integer))
				typeName = "System.Int32";
			else
			if (token.Equals(LexToken.Long))
				typeName = "System.Int64";
			else
			if (token.Equals(LexToken.Object))
				typeName = "System.Object";
			else
			if (token.Equals(LexToken.Short))
				typeName = "System.Int16";
			else
			if (token.Equals(LexToken.Single))
				typeName = "System.Single";
			else
			if (token.Equals(LexToken.String))
				typeName = "System.String";
			else
			if (token.Equals(LexToken.SByte))
				typeName = "System.SByte";
			else
			if (token.Equals(LexToken.UInteger))
				typeName = "System.UInt32";
			else
			if (token.Equals(LexToken.ULong))
				typeName = "System.UInt64";
			else
			if (token.Equals(LexToken.UShort))
				typeName = "System.UInt16";
			
			return typeName;
		}

/// <summary>
/// The copy shares the same compilation unit but takes this node as its parent. Its region and
/// identifier list are cloned, while the inner expression objects are added as they are.
/// </summary>
public override object Clone() {
			ExpressionParser2 clone = 
			new ExpressionParser2(m_CompilationUnit, this);
			clone.ExpressionType = m_ExpressionType;
			clone.Region = m_Region == null ? null : m_Region.Clone();
			clone.Identifiers.AddRange((TalreLio.CodeObjectModel.Reflection.IdentifierCollection)Identifiers.Clone());
			clone.InnerExpressions.AddRange(InnerExpressions);
			return clone;}

/// <summary>
/// Parses a parenthesized argument list into one Argument child per entry. A trailing comma adds an
/// empty Argument, so "(a, )" gives two children, the second with no content.
/// </summary>
internal void ParseBraceList() {
			bool openParen = m_CompilationUnit.Step(LexToken.OpenParen);
			m_ExpressionType = TalreLio.CodeObjectModel.Reflection.ExpressionType.ArgumentList;
			m_Region = m_CompilationUnit.NextToken.Region;
			TalreLio.CodeObjectModel.Reflection.IToken token = m_CompilationUnit.NextToken;
			((VbCodeParser) m_CompilationUnit).SkipNewLines();
			// The loop ends only on a close parenthesis, so each call to ParseOperand2 must move
			// the token position forward.
			while(!token.Equals(LexToken.CloseParen)) {
				ExpressionParser2 argument = 
				new ExpressionParser2(m_CompilationUnit, this);

				argument.ParseOperand2();
				InnerExpressions.Add(argument);
				if (m_CompilationUnit.NextToken.Equals(LexToken.Comma)) {
					bool comma = m_CompilationUnit.Step(LexToken.Comma);
					// A comma followed directly by the close parenthesis would otherwise end the
					// loop without recording the last, empty argument.
					if (m_CompilationUnit.NextToken.Equals(LexToken.CloseParen)) {
						ExpressionParser2 emptyArgument = 
						new ExpressionParser2(m_CompilationUnit, this);
						emptyArgument.ExpressionType = TalreLio.CodeObjectModel.Reflection.ExpressionType.Argument;
						InnerExpressions.Add(emptyArgument);}}
				token = m_CompilationUnit.NextToken;
				((VbCodeParser) m_CompilationUnit).SkipNewLines();
				token = m_CompilationUnit.NextToken;
			}
			((VbCodeParser) m_CompilationUnit).SkipNewLines();
			// The region is widened before the close parenthesis is consumed, so it ends at the
			// current token, not past the parenthesis.
			m_CompilationUnit.CurrentToken.UpdateEndOfRegion(m_Region);
			bool closeParen = m_CompilationUnit.Step(LexToken.CloseParen);}

/// <summary>
/// Parses one argument. A comma right away means an empty argument: the region is closed and the
/// comma is left for the list parser.
/// </summary>
internal void ParseOperand2() {
			m_ExpressionType = TalreLio.CodeObjectModel.Reflection.ExpressionType.Argument;
			if (m_CompilationUnit.NextToken.Equals(LexToken.Comma)) {
				m_CompilationUnit.CurrentToken.UpdateEndOfRegion(m_Region);return;
			}
			ExpressionParser2 operand;
			// A name is a token whose type carries the Identifier flag or, failing that, the
			// Keyword flag. It is checked twice because keywords can also be used as argument
			// names.
			int tokenType = m_CompilationUnit.NextToken.Type;
			bool isName = Logger.HasFlag(ref tokenType,
			(int) TalreLio.CodeObjectModel.Reflection.TokenType.Identifier);
			if(!isName) {
				tokenType = m_CompilationUnit.NextToken.Type;
				isName = Logger.HasFlag(ref tokenType,
				(int) TalreLio.CodeObjectModel.Reflection.TokenType.Keyword);}
			// A name followed by a colon is taken as a named argument such as "count := 5". The
			// name is recorded as a NamedArgument identifier, the colon and equal sign are
			// consumed, and 5 becomes the inner expression.
			if (isName && m_CompilationUnit.LookUpToken(1).Equals(LexToken.Colon)) {
				m_ExpressionType = TalreLio.CodeObjectModel.Reflection.ExpressionType.NamedArgument;
				AddIdentifier(null, TalreLio.CodeObjectModel.Reflection.IdentifierType.NamedArgument);
				bool colon = m_CompilationUnit.Step(LexToken.Colon);
				bool equal = m_CompilationUnit.Step(LexToken.Equal);
				((VbCodeParser) m_CompilationUnit).SkipNewLines();
			}
			operand = new ExpressionParser2(m_CompilationUnit, this);
			operand.ParseSuffixChain();
			InnerExpressions.Add(operand);
			m_CompilationUnit.CurrentToken.UpdateEndOfRegion(m_Region);}

/// <summary>
/// Parses a type argument list such as "(Of String, Integer)" into one Type child per entry, here
/// two. The open parenthesis and Of are consumed first.
/// </summary>
internal void ParseParameterList() {
			bool openParen = m_CompilationUnit.Step(LexToken.OpenParen);
			bool of = m_CompilationUnit.Step(LexToken.Of);
			m_ExpressionType = TalreLio.CodeObjectModel.Reflection.ExpressionType.TypeArgumentList;
			m_Region = m_CompilationUnit.NextToken.Region;
			TalreLio.CodeObjectModel.Reflection.IToken token = m_CompilationUnit.NextToken;
			((VbCodeParser) m_CompilationUnit).SkipNewLines();
			while(!token.Equals(LexToken.CloseParen)) {
				ExpressionParser2 typeArgument = 
				new ExpressionParser2(m_CompilationUnit, this);
				typeArgument.ParseReturnType();
				InnerExpressions.Add(typeArgument);
				if (m_CompilationUnit.NextToken.Equals(LexToken.Comma)) {
					bool comma = m_CompilationUnit.Step(LexToken.Comma);
				}
				token = m_CompilationUnit.NextToken;
				((VbCodeParser) m_CompilationUnit).SkipNewLines();
			}
			((VbCodeParser) m_CompilationUnit).SkipNewLines();
			m_CompilationUnit.CurrentToken.UpdateEndOfRegion(m_Region);
			bool closeParen = m_CompilationUnit.Step(LexToken.CloseParen);}

/// <summary>
/// Parses a type reference into m_ReturnType and copies its identifiers into this node. Before
/// copying, each identifier is given this node as parent and the Type identifier type.
/// </summary>
internal void ParseReturnType() {
			m_ExpressionType = TalreLio.CodeObjectModel.Reflection.ExpressionType.Type;
			TalreLio.CodeObjectModel.Reflection.IToken token = m_CompilationUnit.NextToken;
			TalreLio.CodeObjectModel.Reflection.IReturnType returnType = new TypeReference2();
			((TypeReference2) returnType).Parse(m_CompilationUnit, true, true);
			m_ReturnType = returnType;
			TalreLio.CodeObjectModel.Reflection.IdentifierCollection identifiers = returnType.GetAllIdentifiers();
			identifiers.SetIdentifierParent(this);
			identifiers.SetIdentifierType(TalreLio.CodeObjectModel.Reflection.IdentifierType.Type);
			// The check keeps an empty identifier collection from being dereferenced.
			if(identifiers.LastItem != null) identifiers.LastItem.Type |= TalreLio.CodeObjectModel.Reflection.IdentifierType.Type;
			Identifiers.AddRange(identifiers);
			m_CompilationUnit.CurrentToken.UpdateEndOfRegion(m_Region);}

/// <summary>
/// Always yields at least one child. Each further comma adds another, so "a, b, c" gives three
/// Expression children.
/// </summary>
internal void ParseExpressionList2() {
			m_ExpressionType = 
			TalreLio.CodeObjectModel.Reflection.ExpressionType.ExpressionList;
			ExpressionParser2 
			first = new ExpressionParser2(m_CompilationUnit, this);
			first.ParseSuffixChain();
			InnerExpressions.Add(first);
			while(m_CompilationUnit.NextToken.Equals(LexToken.Comma)) {
				bool comma = m_CompilationUnit.Step(LexToken.Comma);
				ExpressionParser2 next = 
				new ExpressionParser2(m_CompilationUnit, this);
				next.ParseSuffixChain();
				InnerExpressions.Add(next);}}

/// <summary>
/// The operand is parsed first. TryParseElement is then called again and again until it reports
/// that nothing more was parsed, and the region is widened a second time so it covers those
/// suffixes.
/// </summary>
internal void ParseSuffixChain() {
			m_ExpressionType = TalreLio.CodeObjectModel.Reflection.ExpressionType.Expression;
			ExpressionParser2 operand = new ExpressionParser2(m_CompilationUnit, this);
			operand.ParseUnaryExpression();
			InnerExpressions.Add(operand);
			m_CompilationUnit.CurrentToken.UpdateEndOfRegion(m_Region);
			bool parsed;
			do{
				parsed = TryParseElement();
			}while(parsed);
			m_CompilationUnit.CurrentToken.UpdateEndOfRegion(m_Region);}

/// <summary>
/// Only an identifier followed by "(" and Of, as in "List(Of T)", gets a type argument list child.
/// For "Foo(x)" just the name is recorded and the parenthesis is left for the caller.
/// </summary>
internal void ParseCastOrCall() {
			m_ExpressionType = TalreLio.CodeObjectModel.Reflection.ExpressionType.SimpleName;
			int tokenType = m_CompilationUnit.NextToken.Type;
			if(Logger.HasFlag(ref tokenType,
			(int) TalreLio.CodeObjectModel.Reflection.TokenType.Identifier)) {
				if (m_CompilationUnit.LookUpToken(1).Equals(LexToken.OpenParen)) {
					if (m_CompilationUnit.LookUpToken(2).Equals(LexToken.Of)) {
						AddIdentifier(null, TalreLio.CodeObjectModel.Reflection.IdentifierType.Undefined);
						ExpressionParser2 typeArguments = 
						new ExpressionParser2(m_CompilationUnit, this);
						typeArguments.ParseParameterList();
						InnerExpressions.Add(typeArguments);
						return;}}}
			AddIdentifier(null,TalreLio.CodeObjectModel.Reflection.IdentifierType.Undefined);}

/// <summary>
/// Declaration identifiers get this node as parent before all identifiers of the type reference are
/// copied here.
/// </summary>
internal void ParseDeclaration() {
			m_ExpressionType = TalreLio.CodeObjectModel.Reflection.ExpressionType.Declaration;
			TypeReference2 typeReference = new TypeReference2();
			((TypeReference2) typeReference).Parse(m_CompilationUnit);
			((TalreLio.CodeObjectModel.Reflection.IDeclarationIdentifiers)typeReference).DeclarationIdentifiers.SetIdentifierParent(this);
			TalreLio.CodeObjectModel.Reflection.IdentifierCollection identifiers = 
			((TalreLio.CodeObjectModel.Reflection.IReturnType) typeReference).GetAllIdentifiers();
			Identifiers.AddRange(identifiers);}

/// <summary>
/// Consumes an open parenthesis, parses the first expression on this same node, and then takes
/// further comma-separated expressions as a sequence. The close parenthesis is consumed only if it
/// is present.
/// </summary>
internal void ParseReturn() {
			m_ExpressionType = 
			TalreLio.CodeObjectModel.Reflection.ExpressionType.Parenthesized;
			bool openParen = m_CompilationUnit.Step(LexToken.OpenParen);
			ParseSuffixChain();
			while(m_CompilationUnit.NextToken.Equals(LexToken.Comma)) {
				int tokenType = m_CompilationUnit.NextToken.Type;
				// A comma whose token type carries the Separator flag ends the sequence.
				if(Logger.HasFlag(ref tokenType,
				(int) TalreLio.CodeObjectModel.Reflection.TokenType.Separator))break;
				TalreLio.CodeObjectModel.Reflection.IStatement statement = GetParentStatement();
				// Inside a variable declaration the comma separates declarators, so it is left for
				// the statement parser.
				if(statement != null && ((TalreLio.CodeObjectModel.Reflection.IBlock) statement).StatementType == TalreLio.CodeObjectModel.Reflection.StatementType.VariableDeclaration)break;
				bool comma = m_CompilationUnit.Step(LexToken.Comma);
				// The node becomes an ExpressionSequence only once a second expression actually
				// follows.
				m_ExpressionType = 
				TalreLio.CodeObjectModel.Reflection.ExpressionType.ExpressionSequence;
				ExpressionParser2 next = 
				new ExpressionParser2(m_CompilationUnit, this);
				next.ParseSuffixChain();
				InnerExpressions.Add(next);
			}
			((VbCodeParser) m_CompilationUnit).SkipNewLines();
			if(m_CompilationUnit.NextToken.Equals(LexToken.CloseParen)) {
			bool closeParen = m_CompilationUnit.Step(LexToken.CloseParen);}}

/// <summary>
/// One token is stepped over without checking its kind. A dot that follows adds an identifier
/// before the member-access part and trailing operators are parsed.
/// </summary>
internal void ParseNewExpression() {
			m_ExpressionType = TalreLio.CodeObjectModel.Reflection.ExpressionType.Creation;
			m_CompilationUnit.Step();
			if (m_CompilationUnit.NextToken.Equals(LexToken.Dot)) {
				AddIdentifier(LexToken.Dot,
				TalreLio.CodeObjectModel.Reflection.IdentifierType.Undefined);
			}
			ParseInnerExpression(TalreLio.CodeObjectModel.Reflection.ExpressionType.MemberAccess);
			ParseTrailingOperators();}

/// <summary>
/// The same pattern as ParseNewExpression, except that the GetType keyword is required and the
/// identifier with a dot is always added.
/// </summary>
internal void ParseKeywordExpression() {
			m_ExpressionType = TalreLio.CodeObjectModel.Reflection.ExpressionType.KeywordExpression;
			bool keyword = m_CompilationUnit.Step(LexToken.GetTypeKeyword);
			AddIdentifier(LexToken.Dot,
			TalreLio.CodeObjectModel.Reflection.IdentifierType.Undefined);
			ParseInnerExpression(TalreLio.CodeObjectModel.Reflection.ExpressionType.MemberAccess);
			ParseTrailingOperators();}

/// <summary>
/// AddressOf is optional. Either way, one unary expression becomes the single child.
/// </summary>
internal void ParseDelegate() {
			m_ExpressionType = TalreLio.CodeObjectModel.Reflection.ExpressionType.AnonymousMethod;
			if (m_CompilationUnit.NextToken.Equals(LexToken.AddressOf)){
				bool addressOf = m_CompilationUnit.Step(LexToken.AddressOf);}
			ExpressionParser2 operand = 
			new ExpressionParser2(m_CompilationUnit, this);
			operand.ParseUnaryExpression();
			InnerExpressions.Add(operand);
			m_CompilationUnit.CurrentToken.UpdateEndOfRegion(m_Region);}

/// <summary>
/// The same pattern as ParseKeywordExpression, using the TypeOf keyword instead of GetType.
/// </summary>
private
		void ParseTypeOf() {
			m_ExpressionType = TalreLio.CodeObjectModel.Reflection.ExpressionType.Typeof;
			bool typeOf = m_CompilationUnit.Step(LexToken.TypeOfKeyword);
			AddIdentifier(LexToken.Dot,
			TalreLio.CodeObjectModel.Reflection.IdentifierType.Undefined);
			ParseInnerExpression(TalreLio.CodeObjectModel.Reflection.ExpressionType.MemberAccess);
			ParseTrailingOperators();}

/// <summary>
/// No keyword is consumed. A plain identifier is recorded first, and then one with a dot, before
/// the member-access part and trailing operators are parsed.
/// </summary>
private
		void ParseAttribute() {
			m_ExpressionType = TalreLio.CodeObjectModel.Reflection.ExpressionType.Attribute;
			AddIdentifier(null, TalreLio.CodeObjectModel.Reflection.IdentifierType.Undefined);
			AddIdentifier(LexToken.Dot,
			TalreLio.CodeObjectModel.Reflection.IdentifierType.Undefined);
			ParseInnerExpression(TalreLio.CodeObjectModel.Reflection.ExpressionType.MemberAccess);
			ParseTrailingOperators();}
#endregion
    }
}
