/*
 * Reads a structure declaration from the token stream held by Unit and builds its code model. The
 * constructor records System.ValueType as a base type. ParseHeader then reads attributes,
 * modifiers, the Token.KeywordCode115 keyword, the name, any type parameters and the terminator.
 * ParseBody reads any Token.KeywordCode59 clauses and passes each member to ParseMember until the
 * closing Token.KeywordCode41 and Token.KeywordCode115 pair. ParseBody ends by stretching
 * CurrentDeclaration.Region, which ParseHeader sets when it is still null, so the header is
 * expected to be parsed first.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
    internal sealed class StructDeclaration : StructTopic
    {
        /// <summary>
        /// Adds System.ValueType to both the declaration model's BaseTypes and this topic's
        /// BaseTypeList, so both hold that base before any interfaces from ParseInheritanceList are
        /// added.
        /// </summary>
        public StructDeclaration(IRegion visibilityRegion, INamespaceDeclaration ns, IType parent, 
            ICompilationUnit unit, AttributeSectionCollection attributes, MemberModifiers globalModifiers, 
            IRegion friendNameRegion) : 
            base(visibilityRegion, ns, parent, unit, attributes, globalModifiers, friendNameRegion)
        {

            CurrentDeclaration.BaseTypes.Add(new TypeReference("System.ValueType"));
            BaseTypeList.Add(new TypeReference("System.ValueType"));
        }

        internal void ParseHeader()
        {
            // A region already recorded is kept; otherwise the region starts at the first header
            // token, so it covers any attributes as well.
            if (((IScope)CurrentDeclaration).Region == null)
                ((IScope)CurrentDeclaration).Region = Unit.NextToken.Region;

            // Attributes are parsed only when the header opens with Token.OperatorCode18, and they
            // are appended to the collection given to the base constructor.
            if (Unit.NextToken.Equals(Token.OperatorCode18))
                Attributes.AddRange(Unit.ParseAttributes(this));

            MemberModifiers tmpModifier = MemberModifiers.None;

            if (CurrentDeclaration.ModifiersRegion == null)
                CurrentDeclaration.ModifiersRegion = Unit.NextToken.Region;

            // ParseModifier gives its result in two ways: the return value is OR'd into this
            // topic's modifiers and the ref value into the declaration model's Modifiers. OR-ing
            // adds to earlier flags rather than replacing them.
            this.modifiers |= Unit.ParseModifier(ref tmpModifier, CurrentDeclaration.ModifiersRegion);

            CurrentDeclaration.Modifiers |= tmpModifier;

            // Consumes the keyword that ParseBody expects again, after Token.KeywordCode41, at the
            // end of the declaration.
            Unit.Step(Token.KeywordCode115);

            string fullName = string.Empty;
            // For a token of type 1 the name comes from Value through an "as string" cast, so a
            // non-string Value gives null. Any other token type gives its OriginalValue text.
            int tokenType = Unit.NextToken.Type;
            if (tokenType == 1)
                fullName = Unit.NextToken.Value as string;
            else
                fullName = Unit.NextToken.OriginalValue;

            FullyQualifiedName = Unit.PrepareTypeFullName(this, fullName);

            // The identifier uses the unqualified name and the name token's region, which is why
            // the Step that moves past the name comes only after this.
            CurrentDeclaration.DeclarationIdentifier =
                IdentifierFactory.CreateIdentifier (fullName, Unit.NextToken.Region, this, IdentifierType.Type);

            Unit.Step();

            // Type parameters are parsed only when Token.SeparatorCode2 is directly followed by
            // Token.KeywordCode136. A Token.SeparatorCode2 on its own stays in the stream for
            // MatchStatementTerminator.
            if(Unit.NextToken.Equals(Token.SeparatorCode2))
            if (Unit.LookUpToken(1).Equals(Token.KeywordCode136))
                Unit.ParseTypeParameters(this, CurrentDeclaration.NamespaceDeclaration);

            // Provisional value; ParseBody sets it again once the inheritance clauses have been
            // consumed.
            CurrentDeclaration.TypeBodyStartRegion = Unit.CurrentToken.Region;

            Unit.MatchStatementTerminator();
        }

        internal void ParseBody()
        {
            // The declaration is registered before any member is parsed, so it is already listed
            // if a member throws.
            Declarations.Add(CurrentDeclaration);

            // Each Token.KeywordCode59 clause is followed by its own terminator, and any number of
            // clauses may come one after another.
            while (Unit.NextToken.Equals(Token.KeywordCode59))
            {
                ParseInheritanceList();
                Unit.MatchStatementTerminator();
            }

            CurrentDeclaration.TypeBodyStartRegion = Unit.CurrentToken.Region;

            // Every call to ParseMember either consumes tokens or throws, so the loop moves
            // forward. It stops at a type 13 token or at Token.KeywordCode41 followed by
            // Token.KeywordCode115, and leaves those tokens for the Steps below.
            while (true) {
                int token = Unit.NextToken.Type;
                if (token == 13)
                    break;

                if (Unit.NextToken.Equals(Token.KeywordCode41) &&
                    Unit.LookUpToken(1).Equals(Token.KeywordCode115))
                    break;

                ParseMember();
            }

            Unit.Step(Token.KeywordCode41);
            Unit.Step(Token.KeywordCode115);

            // Stretches the declaration region to the last keyword consumed, so it runs from the
            // header to the closing pair.
            Unit.CurrentToken.UpdateEndOfRegion (CurrentDeclaration.Region);
            Unit.MatchStatementTerminator();
        }

        private void ParseMember()
        {
            // r starts at the member's attributes and regio starts after them, where the modifiers
            // begin; most member parsers receive both.
            IRegion r = Unit.NextToken.Region;
            AttributeSectionCollection attributes = null;

            if (Unit.NextToken.Equals (Token.OperatorCode18))
                attributes = Unit.ParseAttributes(this);

            IRegion regio = Unit.NextToken.Region;
            MemberModifiers modifiers = Unit.ParseModifier (regio);

            // set default access level
            if ((modifiers & MemberModifiers.Public) != MemberModifiers.Public &&
                (modifiers & MemberModifiers.Private) != MemberModifiers.Private &&
                (modifiers & MemberModifiers.Internal) != MemberModifiers.Internal &&
                (modifiers & MemberModifiers.Protected) != MemberModifiers.Protected)
                modifiers |= MemberModifiers.Public;

            //type
            VisualBasicParser vbParser = Unit as VisualBasicParser;
            // Nested type declarations are tried first, but only when Unit is a VisualBasicParser.
            // A true result means the nested type was consumed.
            if (vbParser != null)
            {
                if (vbParser.ParseTypeDeclaration(CurrentDeclaration.NamespaceDeclaration, this, 
                                                  attributes, modifiers, regio, r))
                    return;
            }

            int tokenType = Unit.NextToken.Type;
            // For type 2 tokens, Value is cast to int and used in the switch; the labels beside
            // the cases name the member kinds.
            if (tokenType == 2)
            {
                int keyword = (int)Unit.NextToken.Value;
                switch (keyword)
                {
                    //event
                    case 46:
                    {
                        // The final false separates this path from the Token.CustomIdentifier path
                        // further down, which passes true.
                        PropertyMemberParser e = new PropertyMemberParser(Unit, r, this, attributes, 
                                                                          modifiers, regio, false);

                        // Like the other members, the event is put in its kind's collection,
                        // innerMemberCollection and Unit.TypeMembersTable before its own parse
                        // runs.
                        Events.Add(e);
                        innerMemberCollection.Add(e);
                        Unit.TypeMembersTable.Add(e);

                        e.ParseMember();
                        return;
                    }

                    //const
                    case 24:
                    {
                        FieldParser c = new FieldParser(Unit, this, attributes, modifiers, regio);

                        Constants.Add(c);
                        innerMemberCollection.Add(c);
                        Unit.TypeMembersTable.Add(c);

                        c.ParseConstants();
                        return;
                    }

                    //operator
                    case 148:
                    // Both keyword values lead to ParseConversionOperator, while 137 below uses
                    // ParseOperatorDeclaration on an otherwise identical object.
                    case 143:
                    {
                        OperatorDeclaration o = new OperatorDeclaration(Unit, r, this, attributes, 
                                                                        modifiers, regio);

                        Operators.Add(o);
                        innerMemberCollection.Add(o);
                        Unit.TypeMembersTable.Add(o);

                        o.ParseConversionOperator();
                        return;
                    }
                    case 137:
                    {
                        OperatorDeclaration o = new OperatorDeclaration(Unit, r, this, attributes, 
                                                                        modifiers, regio);

                        Operators.Add(o);
                        innerMemberCollection.Add(o);
                        Unit.TypeMembersTable.Add(o);

                        o.ParseOperatorDeclaration();
                        return;
                    }

                    //method
                    case 31:
                    case 52:
                    case 116:
                    {
                        // A following Token.KeywordCode79 makes the member a constructor. Note
                        // that ConstructorParser takes r, this and Unit in a different order from
                        // the other parsers.
                        if (Unit.LookUpToken(1).Equals(Token.KeywordCode79))
                        {
                            ConstructorParser ctor = new ConstructorParser(r, this, Unit, attributes, 
                                                                           modifiers, regio);

                            Methods.Add(ctor);
                            innerMemberCollection.Add(ctor);
                            Unit.TypeMembersTable.Add(ctor);

                            ctor.ParseConstructor();
                            return;
                        }

                        ProcedureDeclaration m = new ProcedureDeclaration(Unit, r, this, attributes, 
                                                                          modifiers, regio);

                        // IsPartial is read before ParseDeclaration runs. A non-partial method is
                        // registered up front, like the other members.
                        bool added = false;
                        if (!m.IsPartial)
                        {
                            Methods.Add(m);
                            innerMemberCollection.Add(m);
                            Unit.TypeMembersTable.Add(m);
                            added = true;
                        }

                        m.ParseDeclaration(CurrentDeclaration.NamespaceDeclaration);

                        // A partial method without a Block goes only into
                        // PartialMethodDeclarations and not into the member tables.
                        if (m.IsPartial && m.Block == null)
                        {
                            PartialMethodDeclarations.Add(m);
                            return;
                        }

                        if (added)
                            return;

                        // A partial method that has a Block reaches this point and is registered
                        // only after parsing.
                        Methods.Add(m);
                        innerMemberCollection.Add(m);
                        Unit.TypeMembersTable.Add(m);
                        return;
                    }

                    //property
                    case 96:
                    {
                        PropertyMember2 p = new PropertyMember2(Unit, r, this, attributes, 
                                                                modifiers, regio);

                        Properties.Add(p);
                        innerMemberCollection.Add(p);
                        Unit.TypeMembersTable.Add(p);

                        p.ParseProperty();
                        return;
                    }

                    //field
                    case 34:
                    {
                        // This method registers no field in any collection, unlike the other
                        // member kinds.
                        FieldDeclaration2 field = new FieldDeclaration2(Unit, r, this, attributes, 
                                                                        modifiers, regio);
                        field.Parse();
                        return;
                    }

                    default:
                        // A type keyword at this point is stepped over as one token and no member
                        // is created; any other keyword value throws.
                        if (Unit.Analyzer.Keywords.IsType(keyword))
                        {
                            Unit.Step();
                            return;
                        }

                        throw new ParserException("error: struct member expected", Unit);
                }
            }

            //custom event
            if (Unit.NextToken.Equals(Token.CustomIdentifier))
            {
                // The Token.CustomIdentifier token is consumed before the event parser starts, and
                // true marks the event as the custom form.
                Unit.Step(Token.CustomIdentifier);

                PropertyMemberParser e = new PropertyMemberParser(Unit, r, this, attributes, 
                                                                  modifiers, regio, true);

                Events.Add(e);
                innerMemberCollection.Add(e);
                Unit.TypeMembersTable.Add(e);

                e.ParseMember();
                return;
            }

            //field
            int identifierType = Unit.NextToken.Type;
            // A type 1 token, the same type ParseHeader accepts as a name, starts a field with no
            // leading keyword.
            if (identifierType == 1)
            {
                FieldDeclaration2 field = new FieldDeclaration2(Unit, r, this, attributes, 
                                                                modifiers, regio);
                field.Parse();
                return;
            }

            throw new ParserException("error: struct member expected", Unit);
        }

        private void ParseInheritanceList()
        {
            // Called once per Token.KeywordCode59 clause; each call adds to the lists below rather
            // than replacing them.
            Unit.Step(Token.KeywordCode59);

            // interface list
            CurrentDeclaration.BaseTypesDeclarationRegion = Unit.NextToken.Region;
            IdentifierCollectionList list = new IdentifierCollectionList();
            // Unit.Inheritance fills list with the written identifiers and returns the matching
            // type references.
            ReturnTypeCollection interfaces = Unit.Inheritance(CurrentDeclaration, list);

            for (int i = 0; i < list.Count; i++)
            {
                IdentifierCollection id = list[i];
                // Inherited names in a structure are marked as interfaces, and the last item of
                // each name is also marked as a type.
                id.SetIdentifierType(IdentifierType.Interface);
                id.LastItem.Type |= IdentifierType.Type;

                id.SetIdentifierParent(this);
            }

            CurrentDeclaration.BaseIdentifiers.AddRange(list);
            CurrentDeclaration.BaseInterfaces.AddRange(interfaces);
            {
                // AddBaseTypes puts the same references into this topic's base types as well as
                // BaseInterfaces.
                AddBaseTypes(interfaces);
            }
            // Closes BaseTypesDeclarationRegion at the last token of the clause, so with several
            // clauses it covers the last one read.
            Unit.CurrentToken.UpdateEndOfRegion(CurrentDeclaration.BaseTypesDeclarationRegion);
        }
    }
}
