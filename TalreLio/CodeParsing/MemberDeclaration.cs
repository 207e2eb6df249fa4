/*
 * Parses one parameter-style declaration from the token stream of a compilation unit and stores
 * the results in the inherited ParameterBase fields. Parse works in a fixed order: optional
 * attributes, any run of modifier keywords, the name, an optional nullable marker, array
 * dimensions, an optional type clause and an optional initializer. Dimensions and the nullable
 * marker come before the type, so they are held back and applied to the return type once it
 * exists. The compilation unit must be set, through the two-argument constructor, before Parse is
 * called.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
    internal sealed class MemberDeclaration : ParameterBase
    {
        private const int IdentifierTokenType = 1;
        private const int KeywordTokenType = 2;

        private const int ByRefKeyword = 7;
        private const int ByValKeyword = 9;
        private const int OptionalKeyword = 88;
        private const int ParamArrayKeyword = 94;

        public MemberDeclaration()
        {
            // With UseDB set, the name lives in a database record created with an empty name;
            // otherwise the in-memory name starts empty.
            if (TalreLio.Core.Services.SqlService.UseDB)
            {
                RecordId = TalreLio.Core.Services.SqlService
                    .CreateMemberRecord(string.Empty);
            }
            else
            {
                FullyQualifiedNameValue = string.Empty;
            }
        }

        /// <summary>
        /// Chaining to the default constructor sets up name storage before the unit and owner are
        /// stored, and Parse reads both.
        /// </summary>
        public MemberDeclaration(ICompilationUnit compilationUnit, IMember owner) : this()
        {
            CompilationUnit2 = compilationUnit;
            OwnerMember = owner;
        }

        internal void Parse()
        {
            // The region starts at the first token and is extended to the last consumed token at
            // the end of Parse.
            RegionValue = CompilationUnit2.NextToken.Region;

            if (CompilationUnit2.NextToken.Equals(Token.OperatorCode18))
            {
                AttributeSectionsValue = CompilationUnit2.ParseAttributes(this);
            }

            ParameterModifier modifier =
                GetModifier(CompilationUnit2.NextToken);

            // Consecutive modifier keywords are OR-ed together, so ByRef followed by Optional
            // gives Ref | Optional; the loop stops at the first token that is not a modifier.
            while (modifier != ParameterModifier.None)
            {
                Modifier |= modifier;

                CompilationUnit2.Step();

                modifier =
                    GetModifier(CompilationUnit2.NextToken);
            }

            var name = string.Empty;
            var nameRegion = CompilationUnit2.NextToken.Region;

            // An identifier carries its name in Value; any other token falls back to its source
            // text.
            name = CompilationUnit2.NextToken.Type != IdentifierTokenType
                ? CompilationUnit2.NextToken.OriginalValue
                : (string)CompilationUnit2.NextToken.Value;

            FullyQualifiedName = name;
            IdentifierValue = IdentifierFactory.CreateIdentifier(
                FullyQualifiedName,
                nameRegion,
                this,
                IdentifierType.Type);
            IdentifierValue.Definition = this;
            CompilationUnit2.Step();

            bool isNullable = false;

            // The marker is only remembered here, because no return type exists yet to receive it.
            if (CompilationUnit2.NextToken.Equals(Token.SeparatorCode12))
            {
                isNullable = true;
                CompilationUnit2.Step(Token.SeparatorCode12);
            }

            // A scratch reference collects dimensions written after the name, which are copied
            // only if a type clause follows and are otherwise dropped.
            var arrayType = new TypeReference();
            arrayType.ParseArrayDimensions(CompilationUnit2);

            if (CompilationUnit2.NextToken.Equals(Token.KeywordCode5))
            {
                CompilationUnit2.Step(Token.KeywordCode5);
                ReturnTypeValue = new TypeReference();
                ((TypeReference)ReturnTypeValue).Parse(CompilationUnit2);

                if (arrayType.GetArrayDimensions() != null)
                {
                    ReturnTypeValue.SetArrayDimensions(
                        arrayType.GetArrayDimensions());
                }
            }

            // Line breaks after the operator are skipped, and the cast requires the compilation
            // unit to be a VisualBasicParser.
            if (CompilationUnit2.NextToken.Equals(Token.OperatorCode7))
            {
                CompilationUnit2.Step(Token.OperatorCode7);
                ((VisualBasicParser)CompilationUnit2).SkipEndOfLines();
                InitExpressionValue =
                    new ExpressionNode2(CompilationUnit2, OwnerMember);
                ((ExpressionNode2)InitExpressionValue).ParseExpression();
            }

            // Without a type clause, the nullable marker has no effect.
            if (isNullable && ReturnTypeValue != null)
            {
                ReturnTypeValue.IsNullable = true;
            }

            CompilationUnit2.CurrentToken.UpdateEndOfRegion(RegionValue);
        }

        private static ParameterModifier GetModifier(IToken token)
        {
            // Non-keyword tokens never count as modifiers, so the loop in Parse ends at an
            // identifier name.
            if (token.Type != KeywordTokenType)
            {
                return ParameterModifier.None;
            }

            int keyword = (int) token.Value;

            switch (keyword)
            {
                case ByValKeyword:
                    return ParameterModifier.In;
                case ByRefKeyword:
                    return ParameterModifier.Ref;
                case OptionalKeyword:
                    return ParameterModifier.Optional;
                case ParamArrayKeyword:
                    return ParameterModifier.Params;
                default:
                    return ParameterModifier.None;
            }
        }
    }
}
