/*
 * Represents one variable declarator inside a routine, from its name through an optional
 * initializer. The constructor adds it to the parent routine's Variables. It also starts with an
 * empty name and a placeholder identifier, and takes its region from the current token. It can
 * move the enclosing statement's start back to the declared type. ParseDeclarator must run
 * afterwards: it reads the name, binds the identifier back to this declaration, and then parses
 * either an initializer after Plus or a following expression after Comma. In both cases it extends
 * the regions to the parser's current token.
 */
using System;
using System.Collections;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace Parsing
{
    internal sealed class VariableDeclaration : VariableBase
    {
        #region Constructors

        /// <summary>
        /// Same as the full constructor with adjustRegion set to true.
        /// </summary>
        public VariableDeclaration(ICompilationUnit parser, IMember parent, IReturnType returnType, IStatement type)
            : this(parser, parent, returnType, type, true)
        {
        }

        public VariableDeclaration(ICompilationUnit parser, IMember parent, IReturnType returnType, IStatement type, bool adjustRegion)
        {
            this._parser = parser;
            this._parent = parent;
            this._returnType = returnType;
            this._type = type;


            // update Parent Declaration's Variables
            if (parent != null)
            {
                // Only parents that are routines collect their variables, and other member kinds
                // are left unchanged.
                IRoutine routine = parent as IRoutine;
                if (routine != null)
                    routine.Variables.Add(this);
            }

            // The empty name is kept in a member record when the database is in use and in _name
            // otherwise. ParseDeclarator later sets the real name through FullyQualifiedName.
            if (SqlService.UseDB)
                this._memberRecord = SqlService.CreateMemberRecord(string.Empty);
            else
                this._name = string.Empty;

            // With no region on the current token the region stays unset, and the statement
            // below then keeps its start.
            if (parser.NextToken.Region != null)
                this._region = parser.NextToken.Region.Clone();

            // Creates an empty placeholder so DeclarationIdentifier is never null, even when
            // ParseDeclarator takes the var path and does not replace it.
            DeclarationIdentifier = IdentifierFactory2.Create(
                string.Empty, this._region, this, IdentifierType.ClassName);

            parser.NextToken.UpdateEndOfRegion(this._region);

            // The statement should start at the declared type's first identifier when one exists.
            // For "List<int> x", for example, that is the region of "List". Otherwise it falls
            // back to a copy of this declaration's own region.
            IRegion endRegion = null;
            if (type != null && returnType != null &&
                returnType.DeclarationIdentifiers != null &&
                returnType.DeclarationIdentifiers.Count > 0)
                endRegion = returnType.DeclarationIdentifiers.FirstItem.Region;
            else
                endRegion = this._region != null ? this._region.Clone() : null;

            if (adjustRegion && type != null && endRegion != null)
            {
                // For, ForEach and VariableDeclaration statements keep their own start position.
                if (!type.StatementType.Equals(StatementType.For) &&
                    !type.StatementType.Equals(StatementType.ForEach) &&
                    !type.StatementType.Equals(StatementType.VariableDeclaration))
                {
                    type.Region.StartLine = endRegion.StartLine;
                    type.Region.StartColumn = endRegion.StartColumn;
                }
            }
        }

        #endregion

        #region Methods

        internal void ParseDeclarator()
        {
            // The name token is read unless the next token is Comma or Plus and the return type
            // matches both "ValueTuple" by Name and "System.ValueTuple" by full name.
            if (this._returnType == null || (!this._parser.NextToken.Equals(TokenKinds.Comma) &&
                !this._parser.NextToken.Equals(TokenKinds.Plus)
                || (!Token4.Matches(this._returnType.Name, "ValueTuple") ||
                !Token4.Matches(this._returnType.FullyQualifiedName, "System.ValueTuple"))))
            {
                // For "var" followed by an identifier, the tokens are parsed as an expression
                // owned by this declaration. No name is assigned, so the placeholder identifier
                // stays.
                if (this._returnType != null && Token4.Matches(this._returnType.Name, "var") &&
                    this._parser.NextToken.Equals(TokenKinds.Identifier))
                {
                    new ExpressionParser(this._parser, this).ParseConditionalExpression();
                }
                else
                {
                    // The current token's value becomes the variable's name and identifier, and
                    // the parser then steps past it.
                    string fullyQualifiedName = Queue.AsString(this._parser.NextToken.Value);
                    FullyQualifiedName = fullyQualifiedName;

                    this.DeclarationIdentifier = IdentifierFactory2.Create(fullyQualifiedName,
                        this._parser.NextToken.Region, this, IdentifierType.ClassName);

                    this._parser.Step(1);
                }
            }

            // NOTE : needed to establish bidirektional connection
            this.DeclarationIdentifier.Definition = this;

            // A Question token is consumed only when Plus follows it, and a lone Question is left
            // for the caller.
            if (this._parser.NextToken.Equals(TokenKinds.Question))
            {
                if (this._parser.LookUpToken(1).Equals(TokenKinds.Plus))
                    this._parser.Step(TokenKinds.Question);
            }

            if (this._parser.NextToken.Equals(TokenKinds.Plus))
            {
                this._parser.Step(TokenKinds.Plus);

                ExpressionParser expression = null;
                // The initializer depends on the token after Plus. A Keyword goes to
                // ArrayInitializer, "new" is followed by a type, an Arrow, an expression and a
                // Dot, and anything else is a plain expression. The first two take the parent
                // member as owner, and the plain expression takes this declaration.
                if (this._parser.NextToken.Equals(TokenKinds.Keyword))
                {
                    expression = new ExpressionParser(this._parser, this._parent);
                    this._initializer = expression;
                    this._parser.ArrayInitializer(expression, this);
                }
                else if (this._parser.NextToken.Equals(TokenKinds.KeyNew))
                {
                    this._parser.Step(TokenKinds.KeyNew);

                    // The parsed type is not kept; parsing it only advances the parser past it.
                    new ParsedReturnType().Parse(this._parser, false, true);

                    this._parser.Step(TokenKinds.Arrow);

                    expression = new ExpressionParser(this._parser, this._parent);
                    this._initializer = expression;
                    expression.ParseConditionalExpression();

                    this._parser.Step(TokenKinds.Dot);
                }
                else
                {
                    expression = new ExpressionParser(this._parser, this);
                    this._initializer = expression;
                    expression.ParseConditionalExpression();
                }

                if (expression != null)
                    this._parser.CurrentToken.UpdateEndOfRegion(expression.Region);

                this._parser.CurrentToken.UpdateEndOfRegion(this._region);
            }
            else if (this._parser.NextToken.Equals(TokenKinds.Comma))
            {
                // An expression after a comma is kept as the following expression, not as the
                // initializer.
                this._parser.Step(TokenKinds.Comma);

                ExpressionParser expression = new ExpressionParser(this._parser, this);
                this._followingExpression = expression;
                expression.ParseConditionalExpression();

                this._parser.CurrentToken.UpdateEndOfRegion(expression.Region);
                this._parser.CurrentToken.UpdateEndOfRegion(this._region);
            }
        }

        #endregion
    }
}
