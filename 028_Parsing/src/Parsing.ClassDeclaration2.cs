/*
 * Parses a class declaration in two passes driven by a shared token stream on Parser2. ParseHeader
 * reads optional attributes, modifiers, the Class keyword, the name and a statement terminator.
 * ParseMembers then repeatedly calls ParseMember until it reaches a stop token or an End Class
 * pair, and closes the declaration's region. ParseMember computes default access modifiers, then
 * either lets a VbCodeParser handle the member or picks a member parser from the next keyword.
 * Most member parsers are registered in a per-kind collection, in MemberList and in
 * Parser2.TypeMembersTable before they parse.
 */
using TalreLio.CodeObjectModel.Reflection;

namespace Parsing
{
    internal sealed class ClassDeclaration2 : TypeDeclarationBase3
    {
        public ClassDeclaration2(IRegion pRegion, INamespaceDeclaration pNamespaceDeclaration, IType pParentType, ICompilationUnit pCompilationUnit, AttributeSectionCollection pAttributes,
                                 MemberModifiers pModifiers, IRegion pModifiersRegion)
            : base(pRegion, pNamespaceDeclaration, pParentType, pCompilationUnit, pAttributes, pModifiers, pModifiersRegion)
        {
            // The constructor seeds both the base type list and Interfaces with a reference to
            // System.Object before any header is parsed.
            Declaration.BaseTypes.Add(new TypeReference2("System.Object"));
            Interfaces.Add(new TypeReference2("System.Object"));
        }

        internal void ParseHeader()
        {
            // The region is set only when still null, so a region already held by the declaration
            // is kept. It starts at the first header token, before any attributes.
            if (((IScope)Declaration).Region == null)
            {
                ((IScope)Declaration).Region = Parser2.NextToken.Region;
            }

            if (Parser2.NextToken.Equals(TokenKinds.LessThan))
            {
                Attributes.AddRange(Parser2.ParseAttributes(this));
            }

            MemberModifiers modifier = 0;

            if (Declaration.ModifiersRegion == null)
            {
                Declaration.ModifiersRegion = Parser2.NextToken.Region;
            }

            // Both results are OR-ed into the existing values rather than assigned, so modifier
            // bits already on the declaration or in ParsedModifiers are kept.
            ParsedModifiers |= Parser2.ParseModifier(ref modifier, Declaration.ModifiersRegion);
            Declaration.Modifiers |= modifier;

            Parser2.Step(TokenKinds.Class);

            string fullyQualifiedName = string.Empty;

            int tokenType = Parser2.NextToken.Type;

            // When the name token matches type 1, its Value is cast to the name string; otherwise
            // the token's OriginalValue text is used.
            if (Logger.Matches(ref tokenType, 1))
            {
                fullyQualifiedName = (string)Parser2.NextToken.Value;
            }
            else
            {
                fullyQualifiedName = Parser2.NextToken.OriginalValue;
            }

            // FullyQualifiedName gets the prepared form, while the identifier below is built from
            // the raw name. The name token's region is read here, before Step advances past it.
            FullyQualifiedName = Parser2.PrepareTypeFullName(this, fullyQualifiedName);
            ((IDeclarationIdentifier)Declaration).DeclarationIdentifier = DeclarationIdentifierFactory.Create(fullyQualifiedName, Parser2.NextToken.Region, this, IdentifierType.Class);
            Parser2.Step();

            Parser2.MatchStatementTerminator();
        }

        internal void ParseMembers()
        {
            DeclaredTypes.Add(Declaration);

            // The loop ends at a token of type 13 or when the next token is End and the token
            // after it is Class. Any other token is handed to ParseMember, which throws when it
            // cannot classify it.
            while (!(IsNextTokenOfType(13) || (Parser2.NextToken.Equals(TokenKinds.End) && Parser2.LookUpToken(1).Equals(TokenKinds.Class))))
            {
                ParseMember();
            }

            Parser2.Step(TokenKinds.End);
            Parser2.Step(TokenKinds.Class);

            // After both keywords are consumed, CurrentToken is the Class keyword of End Class, so
            // the declaration's region is stretched to end there.
            Parser2.CurrentToken.UpdateEndOfRegion(((IScope)Declaration).Region);

            Parser2.MatchStatementTerminator();
        }

        private bool IsNextTokenOfType(int type)
        {
            int tokenType = Parser2.NextToken.Type;

            return Logger.Matches(ref tokenType, type);
        }

        private void ParseMember()
        {
            // The member region is captured before attributes are consumed, so it begins at the
            // attributes when they are present.
            IRegion memberRegion = Parser2.NextToken.Region;

            AttributeSectionCollection attributes = null;

            if (Parser2.NextToken.Equals(TokenKinds.LessThan))
            {
                attributes = Parser2.ParseAttributes(this);
            }

            var modifierRegion = Parser2.NextToken.Region;

            var typeMemberModifiers = Parser2.ParseModifier(modifierRegion);

            // Two copies are kept. typeMemberModifiers only gains a default Private and is what a
            // VbCodeParser receives. modifiers also gains the Instance bit and is what most member
            // parsers here receive.
            var modifiers = typeMemberModifiers;

            bool addedPrivateModifier = false;

            if (!((typeMemberModifiers & MemberModifiers.Private) == MemberModifiers.Private || (typeMemberModifiers & MemberModifiers.Internal) == MemberModifiers.Internal || (typeMemberModifiers & MemberModifiers.Public) == MemberModifiers.Public || (typeMemberModifiers & MemberModifiers.Protected) == MemberModifiers.Protected))
            {
                typeMemberModifiers |= MemberModifiers.Private;
            }

            // For example, with no parsed modifiers, typeMemberModifiers becomes Private,
            // modifiers becomes Private|Instance, and addedPrivateModifier is true.
            if (!((modifiers & MemberModifiers.Private) == MemberModifiers.Private || (modifiers & MemberModifiers.Internal) == MemberModifiers.Internal || (modifiers & MemberModifiers.Public) == MemberModifiers.Public || (modifiers & MemberModifiers.Protected) == MemberModifiers.Protected))
            {
                addedPrivateModifier = true;
                modifiers |= MemberModifiers.Private;
            }

            if ((modifiers & MemberModifiers.Instance) != MemberModifiers.Instance)
            {
                modifiers |= MemberModifiers.Instance;
            }

            // normalizedModifiers is captured after Private and Instance are added. It is the
            // value passed to FieldMember below, so the later Private-to-Protected swaps on
            // modifiers do not reach it.
            MemberModifiers normalizedModifiers = modifiers;

            if (MemberModifiers.Instance == modifiers)
            {
                modifiers = modifiers | MemberModifiers.Private;
            }

            if (MemberModifiers.Instance == normalizedModifiers)
            {
                normalizedModifiers |= MemberModifiers.Protected;
            }

            VbCodeParser oldParser = Parser2 as VbCodeParser;

            if (oldParser != null)
            {
                // When the VbCodeParser reports that it handled the member, nothing else here runs
                // for it.
                if (oldParser.ParseTypeMember(Declaration.NamespaceDeclaration, this, attributes, typeMemberModifiers, modifierRegion, memberRegion))
                {
                    return;
                }
            }

            if (IsNextTokenOfType(2))
            {
                // For tokens of type 2, the token's Value is cast to an int keyword code that
                // selects the member parser.
                int keyword = (int)Parser2.NextToken.Value;

                switch (keyword)
                {
                    case 46:

                        // The final false argument distinguishes this path from the Custom branch
                        // below, which passes true.
                        EventMember eventParser = new EventMember(Parser2, memberRegion, this, attributes, modifiers, modifierRegion, false);
                        Events.Add(eventParser);
                        MemberList.Add(eventParser);
                        Parser2.TypeMembersTable.Add(eventParser);
                        eventParser.Parse();

                        return;

                    case 24:

                        // The access is swapped only when Private was a default, not when it was
                        // written. For example, Private|Instance becomes Protected|Instance, while
                        // an explicit Private stays.
                        if (addedPrivateModifier)
                        {
                            // remove private
                            modifiers = modifiers ^ MemberModifiers.Private; // flip the 'private' bit
                            // add protected
                            modifiers = modifiers | MemberModifiers.Protected;
                        }

                        ConstantMember constantParser = new ConstantMember(Parser2, this, attributes, modifiers, modifierRegion);
                        Constants.Add(constantParser);
                        MemberList.Add(constantParser);
                        Parser2.TypeMembersTable.Add(constantParser);
                        constantParser.Parse();

                        return;
                    case 31:
                    case 52:
                    case 116:

                        // When the token after this keyword is New, a MethodMember is used instead
                        // of a MethodDeclaration3.
                        if (Parser2.LookUpToken(1).Equals(TokenKinds.New))
                        {
                            MethodMember operatorMemberParser = new MethodMember(memberRegion, this, Parser2, attributes, modifiers, modifierRegion);
                            Methods.Add(operatorMemberParser);
                            MemberList.Add(operatorMemberParser);
                            Parser2.TypeMembersTable.Add(operatorMemberParser);
                            operatorMemberParser.Parse();

                            return;
                        }

                        MethodDeclaration3 methodParser = new MethodDeclaration3(Parser2, memberRegion, this, attributes, modifiers, modifierRegion);

                        bool added = false;

                        // A method that is not partial is registered before it parses. A partial
                        // one waits until parsing shows whether it has a body.
                        if (!methodParser.IsPartial)
                        {
                            Methods.Add(methodParser);
                            MemberList.Add(methodParser);
                            Parser2.TypeMembersTable.Add(methodParser);

                            added = true;
                        }

                        methodParser.Parse(Declaration.NamespaceDeclaration);

                        if (methodParser.IsPartial)
                        {
                            // A partial method without a Block is kept only in
                            // PartialMethodDeclarations and is never added to Methods, MemberList
                            // or the table.
                            if (methodParser.Block == null)
                            {
                                PartialMethodDeclarations.Add(methodParser);

                                return;
                            }
                        }

                        if (added)
                        {
                            return;
                        }

                        // This point is reached only by a partial method that has a Block. It is
                        // registered after parsing, in the same three places as a non-partial
                        // method.
                        Methods.Add(methodParser);
                        MemberList.Add(methodParser);
                        Parser2.TypeMembersTable.Add(methodParser);
                        
                        return;
                    case 96:

                        PropertyMember propertyParser = new PropertyMember(Parser2, memberRegion, this, attributes, modifiers, modifierRegion);
                        Properties.Add(propertyParser);
                        MemberList.Add(propertyParser);
                        Parser2.TypeMembersTable.Add(propertyParser);
                        propertyParser.Parse();

                        return;
                    case 34:

                        if (addedPrivateModifier)
                        {
                            // flip the 'private' bit
                            modifiers = modifiers ^ MemberModifiers.Private;
                            // add protected
                            modifiers = modifiers | MemberModifiers.Protected;
                        }

                        // Unlike the other branches, this FieldMember is parsed but not added to
                        // any member collection here.
                        FieldMember delegateParser = new FieldMember(Parser2, memberRegion, this, attributes, normalizedModifiers, modifierRegion);
                        delegateParser.Parse();

                        return;
                    default:

                        // A keyword that the analyzer classifies as a type is skipped with Step,
                        // and break leaves the switch without creating a member. The caller's loop
                        // then continues with the following token.
                        if (Parser2.Analyzer.Keywords.IsType(keyword))
                        {
                            Parser2.Step();
                            break;
                        }

                        throw new ParserException("error: class member expected", Parser2);
                }
            }
            else if (Parser2.NextToken.Equals(TokenKinds.Custom))
            {
                // The Custom token is consumed here, so EventMember starts at the token after it.
                bool i = Parser2.Step(TokenKinds.Custom);

                EventMember eventParser = new EventMember(Parser2, memberRegion, this, attributes, modifiers, modifierRegion, true);
                Events.Add(eventParser);
                MemberList.Add(eventParser);
                Parser2.TypeMembersTable.Add(eventParser);
                eventParser.Parse();

                return;
            }
            else if (IsNextTokenOfType(1))
            {
                // Tokens of type 1 fall through to a FieldMember built from normalizedModifiers,
                // the same as the keyword-34 branch above.
                if (addedPrivateModifier)
                {
                    modifiers = modifiers ^ MemberModifiers.Private; // flip the 'private' bit
                    modifiers = modifiers | MemberModifiers.Protected; // add protected
                }

                FieldMember delegateParser = new FieldMember(Parser2, memberRegion, this, attributes, normalizedModifiers, modifierRegion);
                delegateParser.Parse();

                return;
            }
            else
            {
                throw new ParserException("error: class member expected", Parser2);
            }
        }
    }
}
