/*
 * Reads a variable declaration statement from the token stream held by Unit and builds one
 * VariableDeclaration per declarator. The constructor records where the declaration starts. Parse
 * skips leading modifier keywords and fills this object from the first declarator. Each declarator
 * after a SeparatorCode5 becomes a new VariableDeclaration that shares the same Unit, Owner and
 * StatementBody. Untyped declarators then borrow the type of the next typed one, and every
 * declarator is registered with the statement, and with the owner when the owner is a routine.
 * ParseDeclarator reads the name, a nullable marker, array dimensions, the type clause and an
 * initializer or query expression.
 */
using System;
using TalreLio.CodeObjectModel;
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing {
    internal sealed class VariableDeclaration : ExpressionDeclaration {
        /// <summary>
        /// Unit must already sit on the first token of the declaration, because that token's region
        /// is cloned as the start region when it has one.
        /// </summary>
        public VariableDeclaration(TalreLio.CodeObjectModel.Reflection.ICompilationUnit unit, TalreLio.CodeObjectModel.Reflection.IMember owner, TalreLio.CodeObjectModel.Reflection.IStatement statement) {
            Unit = unit;
            Owner = owner;
            StatementBody = statement;
            if ((object)Unit.NextToken.Region != null) {
                SourceRegion = Unit.NextToken.Region.Clone();
            }
            // With SqlService.UseDB set, a member record is created and StoredName is left
            // untouched; otherwise StoredName starts as an empty string.
            if (TalreLio.Core.Services.SqlService.UseDB) {
                MemberRecordId = TalreLio.Core.Services.SqlService.CreateMemberRecord(string.Empty);
                return;
            }
            StoredName = string.Empty;
        }
        internal void Parse() {
            Parse(true);
        }
        internal void Parse(bool allowMultiple) {
            TalreLio.CodeObjectModel.Reflection.IToken token = Unit.NextToken;
            int tokenType = token.Type;
            // Skips any run of type-2 tokens equal to KeywordCode111 or KeywordCode34, so the loop
            // stops at the first token that is neither.
            while ((tokenType == 2) && (token.Equals(Token.KeywordCode111)
                                                                     || token.Equals(Token.KeywordCode34))) {
                Unit.Step();
                token = Unit.NextToken;
                tokenType = token.Type;
            }
            TalreLio.CodeObjectModel.Reflection.VariableCollection variables;
            VariableDeclaration variable;
            TalreLio.CodeObjectModel.Reflection.IRoutine routine;
            int count, start, index, pending;
            // The region is taken again after the skipped keywords, so it starts at the first
            // declarator's name, or is null when that token has no region.
            SourceRegion = (object)Unit.NextToken.Region != null ? Unit.NextToken.Region.Clone() : null;
            ParseDeclarator(this);
            variables = new TalreLio.CodeObjectModel.Reflection.VariableCollection();
            variables.Add(this);
            // When allowMultiple is false, only one declarator is read even if a SeparatorCode5
            // follows; that token is left for the caller.
            while (allowMultiple && Unit.NextToken.Equals(Token.SeparatorCode5)) {
                Unit.Step(Token.SeparatorCode5);
                variable = new VariableDeclaration(Unit, Owner, StatementBody);
                ParseDeclarator(variable);
                variables.Add(variable);
            }
            if ((object)variables != null) {
                routine = Owner as TalreLio.CodeObjectModel.Reflection.IRoutine;
                count = variables.Count;
                start = 0;
                // Given declarators a, b, c where only c's type has a FullyQualifiedName, indexes
                // 0 and 1 leave start at 0, and index 2 assigns c's ReturnType instance to a and b
                // and moves start to 3. Declarators after the last typed one keep their own type.
                for (index = 0; index < count; index++) {
                    if ((object)((TalreLio.CodeObjectModel.Reflection.IReturnTypeContent)variables[index]).ReturnType != null) {
                        if (((TalreLio.CodeObjectModel.Reflection.IClassContent)((TalreLio.CodeObjectModel.Reflection.IReturnTypeContent)variables[index]).ReturnType).FullyQualifiedName != null) {
                            for (pending = start; pending < index; pending++) {
                                ((TalreLio.CodeObjectModel.Reflection.IReturnTypeContent)variables[pending]).ReturnType = ((TalreLio.CodeObjectModel.Reflection.IReturnTypeContent)variables[index]).ReturnType;
                            }
                            start = index + 1;
                        }
                    }
                    // Each declarator is added in source order, to the routine's Variables only
                    // when Owner is an IRoutine, and always to the statement's Variables.
                    if ((object)routine != null) {
                        routine.Variables.Add(variables[index]);
                    }
                    StatementBody.Variables.Add(variables[index]);
                }
            }
            // Extends the statement region to the last consumed token, so it covers every
            // declarator.
            Unit.CurrentToken.UpdateEndOfRegion(StatementBody.Region);
        }
        private void ParseDeclarator(TalreLio.CodeObjectModel.Reflection.IVariable variable) {
            ((TalreLio.CodeObjectModel.Reflection.IClassContent)variable).FullyQualifiedName = (string)(object)Unit.NextToken.Value;
            ((TalreLio.CodeObjectModel.Reflection.IDeclarationIdentifier)variable).DeclarationIdentifier = IdentifierFactory.CreateIdentifier(((TalreLio.CodeObjectModel.Reflection.IClassContent)variable).FullyQualifiedName, Unit.NextToken.Region, variable, (TalreLio.CodeObjectModel.Reflection.IdentifierType)IdentifierType.DeclarationVariable);
            ((TalreLio.CodeObjectModel.Reflection.IDeclarationIdentifier)variable).DeclarationIdentifier.Definition = (object)variable;
            // Consumes the name token whose value became FullyQualifiedName and whose identifier
            // points back at the variable.
            Unit.Step(1);
            // The nullable flag is held until the end because ReturnType is replaced by the
            // type-clause branches below.
            bool isNullable = false;
            if (Unit.NextToken.Equals(Token.SeparatorCode12)) {
                isNullable = true;
                Unit.Step(Token.SeparatorCode12);
            }
            // Array dimensions written after the name are parsed into a separate type reference
            // and merged later.
            TalreLio.CodeObjectModel.Reflection.IReturnType arrayType = new TypeReference();
            ((TypeReference)(object)arrayType).ParseArrayDimensions(Unit);
            if (Unit.NextToken.Equals(Token.KeywordCode5)) {
                Unit.Step(Token.KeywordCode5);
                bool isObjectCreation = false;
                // A KeywordCode79 after KeywordCode5 is parsed as an object creation, whose
                // argument list is kept on the returned type.
                if (Unit.NextToken.Equals(Token.KeywordCode79)) {
                    ExpressionNode2 creation = new ExpressionNode2(Unit, variable);
                    variable.ReturnType = creation.ParseObjectCreation();
                    variable.ReturnType.ArgumentListExpression = creation;
                    isObjectCreation = true;
                } else {
                    variable.ReturnType = new TypeReference();
                    ((TypeReference)(object)variable.ReturnType).Parse(Unit);
                }
                if ((object)((TalreLio.CodeObjectModel.Reflection.IReturnTypeContent)variable).ReturnType != null) {
                    if ((object)arrayType != null) {
                        // Dimensions given on the name move onto the declared type; the name's
                        // argument list is used only when the type has none of its own.
                        int[] dimensions = arrayType.GetArrayDimensions();
                        if (dimensions != null) {
                            variable.ReturnType.SetArrayDimensions(dimensions);
                        }
                        if ((object)((TalreLio.CodeObjectModel.Reflection.IReturnTypeContent)variable).ReturnType.ArgumentListExpression == null) {
                            variable.ReturnType.ArgumentListExpression = arrayType.ArgumentListExpression;
                        }
                    } else if (isObjectCreation) {
                        variable.ReturnType.SetArrayDimensions(null);
                    }
                    ((TalreLio.CodeObjectModel.Reflection.ICreationExpression)variable).CreationExpression = ((TalreLio.CodeObjectModel.Reflection.IReturnTypeContent)variable).ReturnType.ArgumentListExpression;
                    if ((object)((TalreLio.CodeObjectModel.Reflection.ICreationExpression)variable).CreationExpression != null) {
                        variable.CreationExpression.Parent = variable;
                    }
                }
            } else {
                // With no type clause, a fresh TypeReference is assigned, so ReturnType is never
                // left as a null from this branch.
                variable.ReturnType = new TypeReference();
            }
            ((VisualBasicParser)(object)Unit).SkipEndOfLines();
            // An initializer follows OperatorCode7, and line breaks are skipped both before and
            // after that operator.
            if (Unit.NextToken.Equals(Token.OperatorCode7)) {
                Unit.Step(Token.OperatorCode7);
                ((VisualBasicParser)(object)Unit).SkipEndOfLines();
                if (Unit.NextToken.Equals(Token.SeparatorCode0)) {
                    variable.InitExpression = new ExpressionNode2(Unit, variable);
                    ((ExpressionNode2)(object)variable.InitExpression).ParseExpression();
                    // For an initializer starting with SeparatorCode0, when the declared type has
                    // no name, dimensions from the name are copied onto the initializer's type,
                    // but only if at least one was given.
                    if ((object)((TalreLio.CodeObjectModel.Reflection.IReturnTypeContent)variable).ReturnType != null) {
                        if (((TalreLio.CodeObjectModel.Reflection.IClassContent)((TalreLio.CodeObjectModel.Reflection.IReturnTypeContent)variable).ReturnType).FullyQualifiedName == null && (object)arrayType != null) {
                            if (arrayType.ArrayCount > 0) {
                                if ((object)((TalreLio.CodeObjectModel.Reflection.IInitExpression)variable).InitExpression.ReturnType != null) {
                                    variable.InitExpression.ReturnType.SetArrayDimensions(arrayType.GetArrayDimensions());
                                }
                            }
                        }
                    }
                } else {
                    variable.InitExpression = new ExpressionNode2(Unit, variable);
                    ((ExpressionNode2)(object)variable.InitExpression).ParseExpression();
                }
                // Extends the initializer's region to the current token.
                Unit.CurrentToken.UpdateEndOfRegion(((TalreLio.CodeObjectModel.Reflection.IScope)((TalreLio.CodeObjectModel.Reflection.IInitExpression)variable).InitExpression).Region);
            } else if (Unit.NextToken.Equals(Token.KeywordCode61)) {
                Unit.Step(Token.KeywordCode61);
                ((VisualBasicParser)(object)Unit).SkipEndOfLines();
                variable.QueryExpression = new ExpressionNode2(Unit, variable);
                ((ExpressionNode2)(object)variable.QueryExpression).ParseExpression();
                Unit.CurrentToken.UpdateEndOfRegion(variable.QueryExpression.Region);
            }
            if (isNullable) {
                // The marker read after the name is applied to whichever ReturnType the branches
                // above produced.
                if ((object)((TalreLio.CodeObjectModel.Reflection.IReturnTypeContent)variable).ReturnType != null) {
                    variable.ReturnType.IsNullable = true;
                }
            }
            // Extends the declarator's own region to cover everything consumed, including any
            // initializer or query.
            Unit.CurrentToken.UpdateEndOfRegion(variable.Region);
        }
    }
}
