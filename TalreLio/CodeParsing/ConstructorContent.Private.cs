/*
 * Parses a routine body from the token stream of a compilation unit. The constructor captures the
 * unit, enclosing member and return type, and ParseMethod then resolves the full name before
 * ParseSignature walks the parameters, generic constraints and either a terminating token or a
 * body. PrepareAnalysis builds a BlockParser: for an Operator10 followed by Operator12 it records
 * a single forwarded statement, otherwise it parses a whole block. Each step consumes tokens
 * through the shared CompilationUnitStore, so the calls must run in this order against the current
 * token position.
 */
#pragma warning disable 1591
using System;
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
    internal sealed class MethodDeclaration3 : RoutineBase
    {
        private IStatement returnStatement;

        public MethodDeclaration3 (ICompilationUnit cu, IMember parent, IStatement statement, IRegion startRegion, IReturnType returnType)
        {
            if (parent != null) {
                // parentType is the parent member's own parent; ParseSignature checks it to treat
                // interface members as having no body.
                parentType = parent.Parent;
            }
            RegionStore = startRegion;
            ReturnTypeStore = returnType;
            CompilationUnitStore = cu;
            EnclosingMember = parent;
            ProjectFileStore = cu.ProjectFile;
            RegionStore = CompilationUnitStore.NextToken.Region;
            returnStatement = statement;
        }

        internal void ParseMethod ()
        {
            ResolveMethodFullName(this);
            ParseSignature();
        }

        internal void ParseSignature ()
        {
            bool result = CompilationUnitStore.Step(Token2.Punctuation2);
            // The parameter span starts as a zero-width region at the token after Punctuation2,
            // collapsing end to start.
            parameterSpan = CompilationUnitStore.NextToken.Region;
            parameterSpan.EndLine = parameterSpan.StartLine;
            parameterSpan.EndColumn = parameterSpan.StartColumn;
            parameterSpan.EndOffset = parameterSpan.StartOffset;
            // Parameters are parsed only when the list is not immediately closed by the
            // Punctuation3 token stepped over below.
            if (!CompilationUnitStore.NextToken.Equals(Token2.Punctuation3)) {
                Parameters = CompilationUnitStore.ParameterList(this);
            }
            // The declaration region is a copy of RegionStore whose end is moved to the current
            // token, before Punctuation3 is consumed.
            DeclarationRegionStore = RegionStore.Clone();
            CompilationUnitStore.NextToken.UpdateEndOfRegion(DeclarationRegionStore);
            result = CompilationUnitStore.Step(Token2.Punctuation3);
            if (CompilationUnitStore.NextToken.Equals(Token2.ContextualWhere)) {
                CompilationUnitStore.ParseGenericConstraints(this);
            }
            // A Punctuation9 token or an interface parent means there is no body, so only the
            // region end is extended and the token consumed; otherwise the preprocessing state is
            // saved before the body is parsed.
            if (CompilationUnitStore.NextToken.Equals(Token2.Punctuation9) || (parentType is InterfaceDeclaration)) {
                CompilationUnitStore.NextToken.UpdateEndOfRegion(RegionStore);
                result = CompilationUnitStore.Step(Token2.Punctuation9);
            } else {
                SavePreprocessingState(CompilationUnitStore);
                PrepareAnalysis();
            }
        }

        internal override void PrepareAnalysis ()
        {
            BlockParser block = new BlockParser(this, CompilationUnitStore);
            // Operator10 followed by Operator12 selects the forwarded-call form; any other token
            // sequence is parsed as an ordinary block starting at RegionStore.
            if (CompilationUnitStore.NextToken.Equals(Token2.Operator10) && CompilationUnitStore.LookUpToken(1).Equals(Token2.Operator12)) {
                ParseThisOtherConstructor(block);
            } else {
                block.ParseBlock(RegionStore);
            }
            statementBlock = block;
        }

        private void ParseThisOtherConstructor (BlockParser block)
        {
            bool result = CompilationUnitStore.Step(Token2.Operator10);
            result = CompilationUnitStore.Step(Token2.Operator12);
            // The forwarded call becomes one ParsedStatement whose expression is parsed only when
            // the next token is not Punctuation9.
            ParsedStatement parsedStatement = new ParsedStatement(this, CompilationUnitStore, null);
            if (!CompilationUnitStore.NextToken.Equals(Token2.Punctuation9)) {
                ExpressionNode3 expression = new ExpressionNode3(CompilationUnitStore, parsedStatement);
                expression.ParseBlock();
                parsedStatement.Expressions.Add(expression);
            }
            // Both the statement and the routine regions end at the Punctuation9 token, which is
            // then consumed.
            CompilationUnitStore.NextToken.UpdateEndOfRegion(parsedStatement.Region);
            CompilationUnitStore.NextToken.UpdateEndOfRegion(RegionStore);
            result = CompilationUnitStore.Step(Token2.Punctuation9);
            block.Statements.Add(parsedStatement);
        }
    }
}
