/*
 * Parses one generic type parameter declaration: an optional In or Out variance marker, the
 * parameter name and an optional As clause with one constraint or a braced list. The parameter
 * gets its own type scope, registered in DeclaredTypes with System.Object as its base type, and
 * its qualified name is built from the declaring type or method. Type constraints are parsed with
 * TypeReference2.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;

namespace Parsing
{
    internal sealed class TypeParameterDeclaration3 : DeclarationBase, ITypeParameter, IClassBase, IDecoration, IComparable, IType, IClassContent
    {
        private const int IdentifierTokenType = 1;
        private const int NewLineTokenType = 12;

        public TypeParameterDeclaration3() : base()
        {
            // New type parameters start with the InOut modifier before anything is parsed.
            modifiers = MemberModifiers.InOut;
        }

        internal void Parse(ITypeParameters parent, ICompilationUnit unit, INamespaceDeclaration namespaceDeclaration)
        {
            this.parent = parent;

            // The scope is registered before parsing so it exists even if parsing stops partway.
            this.currentScope = new TypeDeclaration2(unit, this);
            DeclaredTypes.Add(this.currentScope);
            this.currentScope.NamespaceDeclaration = namespaceDeclaration;
            this.currentScope.Modifiers = MemberModifiers.InOut;
            this.currentScope.BaseTypes.Add(new TypeReference2("System.Object"));

            this.currentScope.Modifiers = MemberModifiers.InOut;

            // eat variant generic parameter
            if (unit.NextToken.Equals(LexToken.In))
            {
                unit.Step(LexToken.In);
            }
            else if (unit.NextToken.OriginalValue != null)
            {
                // The hash comparison is a quick filter before the exact ordinal check for "Out".
                if (unit.NextToken.OriginalValue.GetHashCode() == "Out".GetHashCode())
                {
                    if (String.CompareOrdinal(unit.NextToken.OriginalValue, "Out") == 0)
                    {
                        IToken currentToken = unit.LookUpToken(2);
                        if (currentToken != null)
                        {
                            // Out is consumed only when the token two ahead is As, a comma or a
                            // closing bracket, or a new line followed by a closing bracket, so it
                            // reads as a marker before a name; in "(Of Out)" it is kept and
                            // becomes the parameter's name.
                            if (currentToken.Equals(LexToken.As) || currentToken.Equals(LexToken.Comma) || currentToken.Equals(LexToken.RoundBracketClose))
                            {
                                unit.Step();
                            }
                            else
                            {
                                if (unit.LookUpToken(2).Type == NewLineTokenType)
                                {
                                    if (unit.LookUpToken(3).Equals(LexToken.RoundBracketClose))
                                    {
                                        unit.Step();
                                    }
                                }
                            }
                        }
                    }
                }
            }

            IRegion region = unit.NextToken.Region;
            ((IScope)this.currentScope).Region = region;

            string name = string.Empty;
            // A keyword used as the name has no usable Value, so its original source text is taken
            // instead.
            if (unit.NextToken.Type == IdentifierTokenType)
            {
                name = (string)unit.NextToken.Value;
            }
            else
            {
                name = unit.NextToken.OriginalValue;
            }

            // A parameter on a method is qualified by the method's name, one on a type by the
            // type's name; with neither parent the name stays unqualified.
            IType declaringType = this.parent as IType;
            if (declaringType == null)
            {
                IMethod declaringMethod = this.parent as IMethod;
                if (declaringMethod != null)
                {
                    declaringType = declaringMethod.Parent;
                    fullyQualifiedName = string.Concat(declaringMethod.FullyQualifiedName, ".", name);
                }
            }
            else
            {
                fullyQualifiedName = string.Concat(declaringType.FullyQualifiedName, ".", name);
            }

            ((IDeclarationIdentifier)this.currentScope).DeclarationIdentifier = IdentifierFactory2.CreateTypeIdentifier(name, region, this, IdentifierType.TypeParameter);
            unit.Step();

            if (unit.NextToken.Equals(LexToken.As))
            {
                unit.Step(LexToken.As);
                if (unit.NextToken.Equals(LexToken.CurlyBracketOpen))
                {
                    unit.Step(LexToken.CurlyBracketOpen);
                    // Constraints in braces are read until the closing brace; commas and new lines
                    // between them are optional.
                    while (!unit.NextToken.Equals(LexToken.CurlyBracketClose))
                    {
                        this.ParseConstraint(unit);
                        if (unit.NextToken.Equals(LexToken.Comma)) // eat ','
                        {
                            unit.Step(LexToken.Comma);
                        }
                        ((VbCodeParser)unit).SkipNewLines();
                    }

                    ((VbCodeParser)unit).SkipNewLines();
                    unit.Step(LexToken.CurlyBracketClose);
                }
                else
                {
                    this.ParseConstraint(unit);
                }
            }

            // The region is widened to the last token consumed so it covers the name and all
            // constraints.
            unit.CurrentToken.UpdateEndOfRegion(region);
        }

        private void ParseConstraint(ICompilationUnit unit)
        {
            IToken nextToken = unit.NextToken;
            // Class, Structure and New constraints are consumed but not added to Constraints; only
            // type constraints are stored.
            if (nextToken.Equals(LexToken.Class) || nextToken.Equals(LexToken.Structure) || nextToken.Equals(LexToken.New))
            {
                unit.Step();
                return;
            }

            IReturnType _constraint = new TypeReference2();
            ((TypeReference2)_constraint).Parse(unit);
            this.Constraints.Add(_constraint);
        }
    }
}
