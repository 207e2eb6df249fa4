/*
 * Parses enum and interface declarations from the token stream held in Unit, recording each as a
 * type with its base types, members and source regions. Each class is driven by calling
 * ParseHeader and then ParseBody, and the order matters because the header sets
 * FullyQualifiedName, which the enum body uses to build member names. ParseHeader reads optional
 * attributes, modifiers, the declaration keyword and the name. ParseBody registers the declaration
 * and reads any underlying-type or inheritance clauses, then parses members until the closing
 * token pair. Every parsed member is added both to the type's own collections and to
 * Unit.TypeMembersTable.
 */
using System;
using System.Collections.Generic;

using TalreLio.CodeObjectModel;
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
    #region Interfaces

    internal sealed class EnumDeclaration : EnumDeclaration3
    {
        /// <summary>
        /// Used when the body has no KeywordCode5 clause; ParseBody may replace it, and each enum
        /// member is built with whatever value this field holds when that member is parsed.
        /// </summary>
        private IReturnType underlyingType = new TypeReference("System.Int32");

        public EnumDeclaration(IRegion region, INamespaceDeclaration namespaceDeclaration, 
            IType declaringType, ICompilationUnit declaringCompilationUnit, AttributeSectionCollection attributes, MemberModifiers modifiers, 
            IRegion modifiersRegion) : base(region, namespaceDeclaration, declaringType, declaringCompilationUnit, attributes, modifiers, modifiersRegion) 
        {
            // System.Enum goes into two separate collections, the declaration's BaseTypes and this
            // object's BaseTypeList, so both start with it.
            CurrentDeclaration.BaseTypes.Add(new TypeReference("System.Enum"));
            BaseTypeList.Add(new TypeReference("System.Enum"));
        }

        public override ClassType ClassType { get { return ClassType.Enum; } }

        internal void ParseHeader()
        {
            // The region comes from the next token only when none was passed in, so a region set
            // by the caller is kept.
            if (((IScope)CurrentDeclaration).Region == null)
                ((IScope)CurrentDeclaration).Region = Unit.NextToken.Region;
            // Attributes are read only when OperatorCode18 comes next, and they are appended to
            // any passed to the constructor.
            if (Unit.NextToken.Equals(Token.OperatorCode18))
            {
                Attributes.AddRange(Unit.ParseAttributes(this));
            }
            MemberModifiers modifiers = MemberModifiers.Unknown;
            if (CurrentDeclaration.ModifiersRegion == null)
                CurrentDeclaration.ModifiersRegion = Unit.NextToken.Region;
            // ParseModifier returns flags that go into this.Modifiers, while the flags it writes
            // through the ref argument go into the declaration's Modifiers below; the two targets
            // can receive different values.
            this.Modifiers |= Unit.ParseModifier(ref modifiers, CurrentDeclaration.ModifiersRegion);
            ITypeDeclaration typeDeclaration = CurrentDeclaration;
            typeDeclaration.Modifiers |= modifiers;
            bool found = Unit.Step(Token.KeywordCode43);
            string id = string.Empty;
            int identifierTokenType = Unit.NextToken.Type;
            // For a token of type 1 the name is taken from Value as a string; for any other type
            // the token's OriginalValue text is used.
            if (identifierTokenType == 1)
            {
                id = (string)Unit.NextToken.Value;
            }
            else
            {
                id = Unit.NextToken.OriginalValue;
            }
            // Enum members later build their names from this, so with a full name of N.Color and a
            // member Red the member is named N.Color.Red.
            FullyQualifiedName = Unit.PrepareTypeFullName(this, id);

            // The name token is still NextToken at this point, so its region is used for the
            // identifier before Step consumes it.
            CurrentDeclaration.DeclarationIdentifier = IdentifierFactory.CreateIdentifier(id, Unit.NextToken.Region, this, IdentifierType.DeclarationExpression);
            Unit.Step();
        }

        internal void ParseBody()
        {
            // The declaration is registered before any member is parsed.
            Declarations.Add(CurrentDeclaration);
            // This optional clause records its region in integralRegion and parses a fresh
            // TypeReference, so only members that come after it get the new underlying type.
            if (Unit.NextToken.Equals(Token.KeywordCode5))
            {
                bool versuchen = Unit.Step(Token.KeywordCode5);
                integralRegion = Unit.NextToken.Region;
                underlyingType = new TypeReference();
                ((TypeReference)underlyingType).Parse(Unit, false, true);
            }
            // The header line is closed here, after the optional clause, and not in ParseHeader.
            Unit.MatchStatementTerminator();

            int tokenType = Unit.NextToken.Type;
            // The loop stops at a token of type 13, or when KeywordCode41 is followed by
            // KeywordCode43; a KeywordCode41 followed by any other token is parsed as a member.
            while (tokenType != 13 && (!Unit.NextToken.Equals(Token.KeywordCode41) || !Unit.LookUpToken(1).Equals(Token.KeywordCode43)))
            {
                ParseClassMemberDeclaration();
                tokenType = Unit.NextToken.Type;
            }
            bool bueber = Unit.Step(Token.KeywordCode41);
            bool boebeu = Unit.Step(Token.KeywordCode43);

            // After the closing pair has been consumed, the declaration's region is stretched to
            // end at that last token.
            Unit.CurrentToken.UpdateEndOfRegion(CurrentDeclaration.Region);
            Unit.MatchStatementTerminator();
        }

        private void ParseClassMemberDeclaration()
        {
            AttributeSectionCollection attributes = null;
            if (Unit.NextToken.Equals(Token.OperatorCode18))
                attributes = Unit.ParseAttributes(this);

            IRegion enumMemberRegion = Unit.NextToken.Region;
            // Unlike the header, the member name comes from Value.ToString(), whatever the token
            // type.
            string name = Unit.NextToken.Value.ToString();
            IEnumMember member = new EnumMemberParser(Unit, enumMemberRegion, this, attributes,
                FullyQualifiedName + "." + name, name, underlyingType);
            // The member is listed on the type and in the unit-wide table before its initializer
            // is parsed.
            memberList.Add(member);
            Unit.TypeMembersTable.Add(member);
            Unit.IdentifierOrKeyword();
            // An initializer starts with OperatorCode7; line ends after that token are skipped so
            // the expression may start on the next line, which needs Unit to be a
            // VisualBasicParser for the cast.
            if (Unit.NextToken.Equals(Token.OperatorCode7))
            {
                bool cousell = Unit.Step(Token.OperatorCode7);
                ((VisualBasicParser)Unit).SkipEndOfLines();
                ExpressionNode2 initExpr = new ExpressionNode2(Unit, member);
                initExpr.ParseExpression();
                // The expression is attached only after it has been fully parsed, with the member
                // as its owner.
                member.InitExpression = initExpr;
            }
            // The member's region is extended to the last token consumed, and that token does not
            // include the statement terminator.
            Unit.CurrentToken.UpdateEndOfRegion(member.Region);
            Unit.MatchStatementTerminator();
        }
    }

    /// <summary>
    /// Interface counterpart of the enum parser; the constructor seeds System.Object as the base in
    /// both collections, and ParseHeader must run before ParseBody.
    /// </summary>
    internal sealed class InterfaceDeclaration3 : InterfaceDeclaration2
    {
        public InterfaceDeclaration3(IRegion region, INamespaceDeclaration namespaceDeclaration, 
            IType declaringType, ICompilationUnit declaringCompilationUnit, AttributeSectionCollection attributes, MemberModifiers modifiers, 
            IRegion modifiersRegion) : base(region, namespaceDeclaration, declaringType, declaringCompilationUnit, attributes, modifiers, modifiersRegion) 
        {
            CurrentDeclaration.BaseTypes.Add(new TypeReference("System.Object"));
            BaseTypeList.Add(new TypeReference("System.Object"));
        }

        public override ClassType ClassType { get { return ClassType.Interface; } }

        internal void ParseHeader()
        {
            if (((IScope)CurrentDeclaration).Region == null)
                ((IScope)CurrentDeclaration).Region = Unit.NextToken.Region;
            if (Unit.NextToken.Equals(Token.OperatorCode18))
            {
                Attributes.AddRange(Unit.ParseAttributes(this));
            }
            MemberModifiers modifiers = MemberModifiers.Unknown;
            if (CurrentDeclaration.ModifiersRegion == null)
                CurrentDeclaration.ModifiersRegion = Unit.NextToken.Region;
            // As in the enum header, the returned flags and the ref flags go into two different
            // Modifiers targets.
            this.Modifiers |= Unit.ParseModifier(ref modifiers, CurrentDeclaration.ModifiersRegion);
            ITypeDeclaration typeDeclaration = CurrentDeclaration;
            typeDeclaration.Modifiers |= modifiers;
            bool found = Unit.Step(Token.KeywordCode64);
            string id = string.Empty;
            int identifierTokenType = Unit.NextToken.Type;
            if (identifierTokenType == 1)
            {
                id = (string)Unit.NextToken.Value;
            }
            else
            {
                id = Unit.NextToken.OriginalValue;
            }
            FullyQualifiedName = Unit.PrepareTypeFullName(this, id);

            CurrentDeclaration.DeclarationIdentifier = IdentifierFactory.CreateIdentifier(id, Unit.NextToken.Region, this, IdentifierType.DeclarationExpression);
            Unit.Step();
            // Type parameters are parsed only when SeparatorCode2 is followed by KeywordCode136;
            // LookUpToken only peeks, so a lone SeparatorCode2 is left unconsumed here.
            if (Unit.NextToken.Equals(Token.SeparatorCode2))
            {
                if (Unit.LookUpToken(1).Equals(Token.KeywordCode136))
                {
                    Unit.ParseTypeParameters(this, CurrentDeclaration.NamespaceDeclaration);
                }
            }
            Unit.MatchStatementTerminator();
        }

        internal void ParseBody()
        {
            Declarations.Add(CurrentDeclaration);
            // Each line starting with KeywordCode62 is an inheritance clause, so several such
            // lines are read one after another before any members.
            while (Unit.NextToken.Equals(Token.KeywordCode62))
            {
                int inheritsTokenType = Unit.NextToken.Type;
                // A token of type 13 ends the loop, which is the same end test the member loop
                // uses.
                if (inheritsTokenType == 13)
                    break;
                ParseInheritance();
                Unit.MatchStatementTerminator();
            }

            int tokenType = Unit.NextToken.Type;
            // This is the same end test as the enum loop, but the closing pair is KeywordCode41
            // followed by KeywordCode64.
            while (tokenType != 13 && (!Unit.NextToken.Equals(Token.KeywordCode41) || !Unit.LookUpToken(1).Equals(Token.KeywordCode64)))
            {
                ParseClassMemberDeclaration();
                tokenType = Unit.NextToken.Type;
            }
            bool geuet = Unit.Step(Token.KeywordCode41);
            bool bwfe = Unit.Step(Token.KeywordCode64);

            Unit.CurrentToken.UpdateEndOfRegion(CurrentDeclaration.Region);
            Unit.MatchStatementTerminator();
        }

        private void ParseClassMemberDeclaration()
        {
            // The region is taken before the attributes, so the member's region covers its
            // attributes too.
            IRegion region = Unit.NextToken.Region;
            AttributeSectionCollection attributes = null;
            if (Unit.NextToken.Equals(Token.OperatorCode18))
                attributes = Unit.ParseAttributes(this);
            IRegion modifiersRegion = Unit.NextToken.Region;
            MemberModifiers modifiers = Unit.ParseModifier(modifiersRegion);
            // When none of the four access flags is set, Public is added, so a member parsed with
            // Unknown ends up as Unknown plus Public.
            if (((modifiers & MemberModifiers.Public) != MemberModifiers.Public) &&
                    ((modifiers & MemberModifiers.Private) != MemberModifiers.Private) &&
                    ((modifiers & MemberModifiers.Protected) != MemberModifiers.Protected) &&
                    ((modifiers & MemberModifiers.Internal) != MemberModifiers.Internal))
            {
                modifiers |= MemberModifiers.Public;
            }
            VisualBasicParser visualBasicParser = Unit as VisualBasicParser;
            if (visualBasicParser != null)
            {
                // Nested type declarations are tried first, and a true result means the member has
                // already been consumed; when Unit is not a VisualBasicParser this step is
                // skipped.
                if (visualBasicParser.ParseTypeDeclaration(CurrentDeclaration.NamespaceDeclaration, this, attributes, modifiers, modifiersRegion, region))
                    return;
            }
            int tokentype = Unit.NextToken.Type;
            // A token of type 2 carries an integer id in Value, and the branches below dispatch on
            // it; each one lists the member in its kind's collection, in innerMemberCollection and
            // in the unit table before parsing it.
            if (tokentype == 2)
            {
                int id = (int)Unit.NextToken.Value;

                if (id == 46)
                {
                    //Event
                    PropertyMemberParser memberDeclaration = new PropertyMemberParser(Unit, region, this, attributes, 
                        modifiers, modifiersRegion, false);
                    Events.Add(memberDeclaration);
                    innerMemberCollection.Add(memberDeclaration);

                    Unit.TypeMembersTable.Add(memberDeclaration);

                    memberDeclaration.ParseMember();
                }
                else if (id == 31 || id == 52 || id == 116)
                {
                    //Method
                    ProcedureDeclaration memberDeclaration = new ProcedureDeclaration(Unit, region, this, attributes, 
                        modifiers, modifiersRegion);
                    Methods.Add(memberDeclaration);
                    innerMemberCollection.Add(memberDeclaration);
                    Unit.TypeMembersTable.Add(memberDeclaration);

                    memberDeclaration.ParseDeclaration(CurrentDeclaration.NamespaceDeclaration);
                }
                else if (id == 96)
                {
                    //Property
                    PropertyMember2 memberDeclaration = new PropertyMember2(Unit, region, this, attributes, 
                        modifiers, modifiersRegion);
                    Properties.Add(memberDeclaration);
                    innerMemberCollection.Add(memberDeclaration);
                    Unit.TypeMembersTable.Add(memberDeclaration);

                    memberDeclaration.ParseProperty();
                }
                else if (Unit.Analyzer.Keywords.IsType(id))
                {
                    Unit.Step();
                    return;
                }
                else
                {
                    //Undefined token, not handled
                    throw new ParserException("error: interface member expected", Unit);
                }
            }
            else if (Unit.NextToken.Equals(Token.CustomIdentifier))
            {
                //Event with custom event handlers
                bool jewadi = Unit.Step(Token.CustomIdentifier);

                PropertyMemberParser memberDeclaration = new PropertyMemberParser(Unit, region, this, attributes, 
                    modifiers, modifiersRegion, true);
                Events.Add(memberDeclaration);
                innerMemberCollection.Add(memberDeclaration);

                Unit.TypeMembersTable.Add(memberDeclaration);

                memberDeclaration.ParseMember();
            }
            else
            {
                //Undefined token, not handled
                throw new ParserException("error: interface member expected", Unit);
            }
        }

        private void ParseInheritance()
        {
            // The inheritance region starts at the token that follows KeywordCode62.
            bool Schwechs = Unit.Step(Token.KeywordCode62);
            CurrentDeclaration.BaseTypesDeclarationRegion = Unit.NextToken.Region;
            IdentifierCollectionList bases = new IdentifierCollectionList();
            // Unit.Inheritance fills bases with the written identifiers and returns the resolved
            // types; both results are stored below.
            ReturnTypeCollection identifierCollection = Unit.Inheritance(CurrentDeclaration, bases);
            int i = 0;
            while (i < bases.Count)
            {
                IdentifierCollection baseCollection = bases[i];
                baseCollection.SetIdentifierType(IdentifierType.FullyQualifiedName);
                // The |= keeps the FullyQualifiedName flag set above, and only the last identifier
                // of each base also gets DeclarationExpression.
                baseCollection.LastItem.Type |= IdentifierType.DeclarationExpression;
                baseCollection.SetIdentifierParent(this);
                i++;
            }
            CurrentDeclaration.BaseIdentifiers.AddRange(bases);
            AddBaseTypes(identifierCollection);
            // The same resolved types go both to AddBaseTypes and to BaseInterfaces.
            CurrentDeclaration.BaseInterfaces.AddRange(identifierCollection);
            // The inheritance region ends at the last token consumed by Unit.Inheritance.
            Unit.CurrentToken.UpdateEndOfRegion(CurrentDeclaration.BaseTypesDeclarationRegion);
        }
    }

    #endregion
}
