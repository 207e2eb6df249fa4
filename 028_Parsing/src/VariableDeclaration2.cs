/*
 * Parses one Visual Basic variable declaration, such as the names after Dim or Const, into
 * variable objects that are attached to the enclosing routine and statement. The parser, member
 * and statement are passed to the constructor and shared by every variable parsed from the same
 * list. ParseVariables consumes the leading keywords, fills this object from the first name, then
 * creates one further instance per comma-separated name. ParseVariable reads each name, its
 * optional nullable mark, array bounds, As type or As New creation, and any initializer or In
 * expression.
 */
using System;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;
using System.Windows.Forms;
using System.IO;

namespace Parsing {
    /// <summary>
    /// Each instance is one declared variable; the first one in a list also drives parsing of the
    /// rest.
    /// </summary>
    internal sealed class VariableDeclaration2 : VariableBase {
        private ICompilationUnit parser;

        private IMember member;

        private IStatement statement;

        /// <summary>
        /// The region starts as a clone of the next token's region. When SqlService.UseDB is set,
        /// an empty member record is created; otherwise memberData is set to an empty string.
        /// </summary>
        public VariableDeclaration2(ICompilationUnit parser, IMember member, IStatement statement) {
            this.parser = parser;
            this.member = member;
            this.statement = statement;
            if (this.parser.NextToken.Region != (object)null) {
                base.region = this.parser.NextToken.Region.Clone();
            }
            if (SqlService.UseDB) {
                base.memberRecord = SqlService.CreateMemberRecord(string.Empty);
            } else {
                base.memberData = string.Empty;
            }
        }

        internal void ParseVariables() {
            this.ParseVariables(true);
        }

        /// <summary>
        /// When parseList is false, only one name is read and any following comma is left for the
        /// caller.
        /// </summary>
        internal void ParseVariables(bool parseList) {
            IToken token = this.parser.NextToken;
            // Leading Dim and Const keywords are skipped, so the region taken just after begins at
            // the first variable name.
            while (token.Type == 2 && (token.Equals(LexToken.Dim) || token.Equals(LexToken.Const))) {
                this.parser.Step();
                token = this.parser.NextToken;
            }
            base.region = this.parser.NextToken.Region != (object)null ? this.parser.NextToken.Region.Clone() : null;
            this.ParseVariable(this);
            TalreLio.CodeObjectModel.Reflection.VariableCollection variables = new TalreLio.CodeObjectModel.Reflection.VariableCollection();
            variables.Add(this);
            while (parseList && this.parser.NextToken.Equals(LexToken.Comma)) {
                this.parser.Step(LexToken.Comma);
                VariableDeclaration2 va = new VariableDeclaration2(this.parser, this.member, this.statement);
                this.ParseVariable(va);
                variables.Add(va);
            }
            // A type written on a later name is copied back to the earlier untyped names. For "Dim
            // a, b As Integer, c": at j = 1, b has a named type, so a gets b's type object and i
            // becomes 2; c comes after the last typed name and keeps its own type.
            if (variables != null) {
                TalreLio.CodeObjectModel.Reflection.IRoutine routine = this.member as TalreLio.CodeObjectModel.Reflection.IRoutine;
                int count = variables.Count;
                int i = 0;
                for (int j = 0; j < count; j++) {
                    if (variables[j].ReturnType != (object)null) {
                        if (variables[j].ReturnType.FullyQualifiedName != null) {
                            for (int k = i; k < j; k++) {
                                variables[k].ReturnType = variables[j].ReturnType;
                            }
                            i = j + 1;
                        }
                    }
                    // Variables are added to the member only when it is a routine, but always to
                    // the statement.
                    if (routine != (object)null) {
                        routine.Variables.Add(variables[j]);
                    }
                    ((IRoutine)this.statement).Variables.Add(variables[j]);
                }
            }
            // The statement region is extended to the last consumed token.
            this.parser.CurrentToken.UpdateEndOfRegion(this.statement.Region);
        }

        /// <summary>
        /// Consumes one name with its suffixes and sets the variable's type, creation expression
        /// and initializer from the tokens that follow.
        /// </summary>
        private void ParseVariable(IVariable variable) {
            variable.FullyQualifiedName = (string)this.parser.NextToken.Value;
            // The declaration identifier and the variable point to each other, so later lookups
            // can go from either one to the other.
            variable.DeclarationIdentifier = IdentifierFactory2.Create(variable.FullyQualifiedName, this.parser.NextToken.Region, variable, (IdentifierType)1);
            variable.DeclarationIdentifier.Definition = variable;
            this.parser.Step(1);
            // The nullable mark is only recorded here and applied at the end, after the type
            // object that receives it exists.
            bool isNullable = false;
            if (this.parser.NextToken.Equals(LexToken.QuestionMark)) {
                isNullable = true;
                this.parser.Step(LexToken.QuestionMark);
            }
            // Array bounds written on the name, as in "x(5) As Integer", are parsed into this
            // separate type and merged into the declared type below.
            IReturnType arrayType = new TypeReference2();
            ((TypeReference2)arrayType).ParseArrayDimensions(this.parser);
            if (this.parser.NextToken.Equals(LexToken.As)) {
                this.parser.Step(LexToken.As);
                bool isCreation = false;
                // For "As New", the creation expression parser yields the type, and its argument
                // list becomes the type's ArgumentListExpression.
                if (this.parser.NextToken.Equals(LexToken.New)) {
                    ExpressionParser2 creationExpression = new ExpressionParser2(this.parser, variable);
                    variable.ReturnType = creationExpression.ParseCreationType();
                    variable.ReturnType.ArgumentListExpression = creationExpression;
                    isCreation = true;
                } else {
                    variable.ReturnType = new TypeReference2();
                    ((TypeReference2)variable.ReturnType).Parse(this.parser);
                }
                if (variable.ReturnType != (object)null) {
                    if (arrayType != (object)null) {
                        // Bounds from the name are copied only when GetArrayDimensions returns
                        // some, and the name's argument list is used only when the type has none
                        // of its own.
                        int[] dim = arrayType.GetArrayDimensions();
                        if (dim != null) {
                            variable.ReturnType.SetArrayDimensions(dim);
                        }
                        if (variable.ReturnType.ArgumentListExpression == (object)null) {
                            variable.ReturnType.ArgumentListExpression = arrayType.ArgumentListExpression;
                        }
                    } else if (isCreation) {
                        variable.ReturnType.SetArrayDimensions(null);
                    }
                    // The creation expression is taken from the type's argument list and
                    // reparented to the variable.
                    variable.CreationExpression = variable.ReturnType.ArgumentListExpression;
                    if (variable.CreationExpression != (object)null) {
                        variable.CreationExpression.Parent = variable;
                    }
                }
            } else {
                variable.ReturnType = new TypeReference2();
            }
            ((VbCodeParser)this.parser).SkipNewLines();
            if (this.parser.NextToken.Equals(LexToken.Assign)) {
                this.parser.Step(LexToken.Assign);
                ((VbCodeParser)this.parser).SkipNewLines();
                // A brace initializer with no type name, as in "Dim a() = {1, 2}", takes the array
                // dimensions written on the name, but only when at least one was given.
                if (this.parser.NextToken.Equals(LexToken.OpenBrace)) {
                    variable.InitExpression = new ExpressionParser2(this.parser, variable);
                    ((ExpressionParser2)variable.InitExpression).ParseExpression();
                    if (variable.ReturnType != (object)null) {
                        if (variable.ReturnType.FullyQualifiedName == null && arrayType != (object)null) {
                            if (arrayType.ArrayCount > 0) {
                                if (variable.InitExpression.ReturnType != (object)null) {
                                    variable.InitExpression.ReturnType.SetArrayDimensions(arrayType.GetArrayDimensions());
                                }
                            }
                        }
                    }
                } else {
                    variable.InitExpression = new ExpressionParser2(this.parser, variable);
                    ((ExpressionParser2)variable.InitExpression).ParseExpression();
                }
                this.parser.CurrentToken.UpdateEndOfRegion(variable.InitExpression.Region);
            } else if (this.parser.NextToken.Equals(LexToken.In)) {
                this.parser.Step(LexToken.In);
                ((VbCodeParser)this.parser).SkipNewLines();
                variable.QueryExpression = new ExpressionParser2(this.parser, variable);
                ((ExpressionParser2)variable.QueryExpression).ParseExpression();
                this.parser.CurrentToken.UpdateEndOfRegion(variable.QueryExpression.Region);
            }
            if (isNullable) {
                if (variable.ReturnType != (object)null) {
                    variable.ReturnType.IsNullable = true;
                }
            }
            // The variable's region is extended to cover everything consumed, including any
            // initializer.
            this.parser.CurrentToken.UpdateEndOfRegion(variable.Region);
        }
    }
}
