/*
 * Parses the source of a struct declaration into a struct model, using the shared parse unit's
 * token stream as one forward cursor that every method advances. The outer parser is expected to
 * call ParseTypeDeclaration for the header, then ParseTypeBody for the base list, constraints and
 * braces. ParseTypeBody calls ParseTypeMember once per member, which picks a member kind by
 * looking ahead at one or two tokens. Each member is then handed to its own declaration object to
 * finish parsing. Accessors and ParseExpressionBody are the property-side helpers that fill in
 * getter and setter bodies.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
    internal sealed class StructDeclaration2 : StructTopic
    {
        public StructDeclaration2(IRegion region, INamespaceDeclaration namespaceDeclaration, IType parentType, ICompilationUnit unit, AttributeSectionCollection attributes, MemberModifiers modifiers, IRegion modifiersRegion)
            : base(region, namespaceDeclaration, parentType, unit, attributes, modifiers, modifiersRegion)
        {
            // Every struct starts with System.ValueType as a base, in both the declaration's list
            // and the type's own list, before any explicit base list is read in ParseTypeBody.
            CurrentDeclaration.BaseTypes.Add(new ReturnTypeParser("System.ValueType"));
            BaseTypeList.Add(new ReturnTypeParser("System.ValueType"));
        }

        /// <summary>
        /// Reads up to three accessor slots in a fixed order: get, then set, then get again, so
        /// both "get; set;" and "set; get;" are accepted. Each slot may start with attributes and
        /// modifiers. The result encodes what was found: 4 for get and set, 2 for set only, 1 for
        /// get only and 0 for none. For example "{ set; get; }" parses set in the second slot and
        /// get in the third, giving 4.
        /// </summary>
        public override int Accessors(IPropertyBase member, bool parseOnly)
        {
            bool getParsed = false; bool setParsed = false;

            // Captured before attributes and modifiers so that the getter region begins at its
            // first attribute or modifier, not at the keyword.
            IRegion firstItemRegion = Unit.NextToken.Region;

            if (Unit.NextToken.Equals(Token2.Punctuation4))
            {
                var attributes = Unit.ParseAttributes(this);

                // With parseOnly set the attributes are still consumed from the stream but are not
                // stored on the member.
                if (!parseOnly) member.Attributes.AddRange(attributes);
            }

            var id = Unit.NextToken.Region;
            // Modifiers are read into GetModifiers even when no get follows; the third slot may
            // overwrite them later.
            member.GetModifiers = Unit.ParseModifier(id);

            if (Unit.NextToken.Equals(Token2.ContextualGet))
            {
                member.GetterRegion = firstItemRegion.Clone();

                getParsed = true;
                Unit.Step(Token2.ContextualGet);

                // Punctuation9 after the keyword means the accessor has no body and no block is
                // attached.
                if (Unit.NextToken.Equals(Token2.Punctuation9)) Unit.Step(Token2.Punctuation9);
                else
                {
                    var getBlock = new BlockParser(member, Unit);

                    // Two-token lookahead: an Operator10 directly followed by Operator12 selects
                    // the expression-bodied form, and anything else is parsed as a braced block.
                    if (Unit.NextToken.Equals(Token2.Operator10) &&
                        Unit.LookUpToken(1).Equals(Token2.Operator12))
                        ParseExpressionBody(member, getBlock, member.Region.Clone());
                    else getBlock.ParseBlock(member.Region.Clone());

                    member.GetBlock = getBlock;
                    // Only the end of the getter region is moved; its start stays at the position
                    // captured before any attributes.
                    member.GetterRegion.EndLine = getBlock.Region.EndLine;
                    member.GetterRegion.EndColumn = getBlock.Region.EndColumn;
                    member.GetterRegion.EndOffset = getBlock.Region.EndOffset;
                }
            }
            
            firstItemRegion = Unit.NextToken.Region;

            if (Unit.NextToken.Equals(Token2.Punctuation4))
            {
                var attributes = Unit.ParseAttributes(this);

                if (!parseOnly) member.Attributes.AddRange(attributes);
            }

            id = Unit.NextToken.Region;
            member.SetModifiers = Unit.ParseModifier(id);

            if (Unit.NextToken.Equals(Token2.ContextualSet))
            {
                member.SetterRegion = firstItemRegion.Clone();

                setParsed = true;
                Unit.Step(Token2.ContextualSet);

                BlockParser setBlock = null;

                // setBlock stays null when the setter has no body, which skips the value-parameter
                // step below.
                if (Unit.NextToken.Equals(Token2.Punctuation9)) Unit.Step(Token2.Punctuation9);
                else
                {
                    setBlock = new BlockParser(member, Unit);

                    if (Unit.NextToken.Equals(Token2.Operator10) &&
                        Unit.LookUpToken(1).Equals(Token2.Operator12))
                        ParseExpressionBody(member, setBlock, member.Region.Clone());
                    else setBlock.ParseBlock(member.Region.Clone());

                    member.SetBlock = setBlock;
                    member.SetterRegion.EndLine = setBlock.Region.EndLine;
                    member.SetterRegion.EndColumn = setBlock.Region.EndColumn;
                    member.SetterRegion.EndOffset = setBlock.Region.EndOffset;
                }

                if (setBlock != null)
                {
                    // When the setter body has at least one statement, a variable named "value" is
                    // built against the first statement. It takes a clone of the property's return
                    // type, or null when the member has none. Both of its regions are set to null,
                    // so it has no position in the source text.
                    if (setBlock.Statements.Count > 0)
                    {
                        var returnType = member.ReturnType != null ? (IReturnType) member.ReturnType.Clone() : null;
                        var vd = new VariableDeclaration3(Unit, member, returnType, setBlock.Statements[0], false);
                        vd.FullyQualifiedName = "value";
                        vd.DeclarationIdentifier.Name = "value";
                        vd.DeclarationIdentifier.Region = null;
                        vd.Region = null;
                    }
                }
            }

            firstItemRegion = Unit.NextToken.Region;

            if (Unit.NextToken.Equals(Token2.Punctuation4))
            {
                var attributes = Unit.ParseAttributes(this);

                if (!parseOnly) member.Attributes.AddRange(attributes);
            }

            id = Unit.NextToken.Region;
            // Kept in a local rather than written straight to the member, because only a get in
            // this slot may claim these modifiers.
            var thirdSlotModifiers = Unit.ParseModifier(id);

            if (Unit.NextToken.Equals(Token2.ContextualGet))
            {
                member.GetModifiers = thirdSlotModifiers;
                member.GetterRegion = firstItemRegion.Clone();

                // A second get is rejected only here, once this slot is known to hold a get; the
                // first two slots cannot produce a duplicate on their own.
                if (getParsed) throw new ParserException("error: two 'get' keywords are not allowed", Unit);

                getParsed = true;
                Unit.Step(Token2.ContextualGet);

                if (Unit.NextToken.Equals(Token2.Punctuation9)) Unit.Step(Token2.Punctuation9);
                else
                {
                    var getBlock = new BlockParser(member, Unit);

                    if (Unit.NextToken.Equals(Token2.Operator10) &&
                        Unit.LookUpToken(1).Equals(Token2.Operator12))
                        ParseExpressionBody(member, getBlock, member.Region.Clone());
                    else getBlock.ParseBlock(member.Region.Clone());

                    member.GetBlock = getBlock;
                    member.GetterRegion.EndLine = getBlock.Region.EndLine;
                    member.GetterRegion.EndColumn = getBlock.Region.EndColumn;
                    member.GetterRegion.EndOffset = getBlock.Region.EndOffset;
                }
            }

            // A set found with no get at all yields 2, and neither found yields 0.
            if (setParsed)
            {
                if (getParsed) return 4;

                return 2;
            }

            return getParsed ? 1 : 0;
        }

        /// <summary>
        /// Parses the struct header: attributes, modifiers, the struct keyword, the name and an
        /// optional type-parameter list. The cursor is left at whatever follows, which
        /// ParseTypeBody expects to be a base list, a constraint clause or the opening brace.
        /// </summary>
        internal void ParseTypeDeclaration()
        {
            AttributeSectionCollection attributes;

            if (Unit.NextToken.Equals(Token2.Punctuation4))
            {
                attributes = Unit.ParseAttributes(this);

                // ParseAttributes may return null or an empty collection; only a non-empty result
                // is merged into the type's attributes.
                if (attributes != null)
                    if (attributes.Count > 0)
                        Attributes.AddRange(attributes);
            }

            MemberModifiers modifiers = 0;

            // Only the first parse sets the modifiers region, so a region set before this call is
            // kept.
            if (CurrentDeclaration.ModifiersRegion == null) CurrentDeclaration.ModifiersRegion = Unit.NextToken.Region;

            // The parsed modifiers are OR-ed into both this type's flags and the current
            // declaration's flags, and are never replaced, so bits set earlier survive.
            this.modifiers |= Unit.ParseModifier(ref modifiers, CurrentDeclaration.ModifiersRegion);

            CurrentDeclaration.Modifiers |= modifiers;

            Unit.Step(Token2.Keyword43);

            var typeIdRegion = Unit.NextToken.Region;
            string typeId = string.Empty;
            int tempValue = Unit.NextToken.Type;

            // A token of type 1 supplies the name from its Value; any other token type falls back
            // to its OriginalValue text.
            if (tempValue == 1) typeId = (string) Unit.NextToken.Value;
            else
                typeId = Unit.NextToken.OriginalValue;

            FullyQualifiedName = Unit.PrepareTypeFullName(this, typeId);

            CurrentDeclaration.DeclarationIdentifier =
                IdentifierFactory.CreateIdentifier(typeId, typeIdRegion, this, IdentifierType.Declaration);
            // The name token is only consumed after the identifier has been built from its region.
            Unit.Step();

            // An Operator11 after the name starts a type-parameter list.
            if (Unit.NextToken.Equals(Token2.Operator11))
                Unit.ParseTypeParameters(this, CurrentDeclaration.NamespaceDeclaration);
        }

        internal void ParseTypeBody()
        {
            // The declaration is registered before its body is parsed, so the list holds it even
            // if a member later throws.
            Declarations.Add(CurrentDeclaration);

            // A Punctuation8 after the header introduces the base list. Its region starts at the
            // first base token, and its end is moved to the last consumed token once the list has
            // been read.
            if (Unit.NextToken.Equals(Token2.Punctuation8))
            {
                Unit.Step(Token2.Punctuation8);

                CurrentDeclaration.BaseTypesDeclarationRegion = Unit.NextToken.Region;

                var idList = new IdentifierCollectionList();
                var returnTypeList = Unit.Inheritance(CurrentDeclaration, idList);

                for (int i = 0; i < idList.Count; i++)
                {
                    var item = idList[i];
                    // Every base identifier is marked as a base type, and its last part is
                    // additionally flagged as a type name, so a qualified base keeps its namespace
                    // parts unflagged.
                    item.SetIdentifierType(IdentifierType.BaseType);
                    item.LastItem.Type |= IdentifierType.TypeName;
                    item.SetIdentifierParent(this);
                }

                CurrentDeclaration.BaseIdentifiers.AddRange(idList);
                // Explicit bases are added after the System.ValueType entry placed there by the
                // constructor.
                AddBaseTypes(returnTypeList);

                Unit.CurrentToken.UpdateEndOfRegion(CurrentDeclaration.BaseTypesDeclarationRegion);
            }

            if (Unit.NextToken.Equals(Token2.ContextualWhere)) Unit.ParseGenericConstraints(this);

            CurrentDeclaration.TypeBodyStartRegion = Unit.NextToken.Region;

            Unit.Step(Token2.Punctuation0);

            // Members are read until Punctuation1. The loop also stops early on a token of type
            // 15, after which the Step below still demands Punctuation1.
            while (!Unit.NextToken.Equals(Token2.Punctuation1))
            {
                int tokenType = Unit.NextToken.Type;

                if (tokenType == 15) break;

                ParseTypeMember();
            }

            Unit.NextToken.UpdateEndOfRegion(CurrentDeclaration.Region);

            Unit.Step(Token2.Punctuation1);

            // One optional Punctuation9 after the closing token is consumed.
            if (Unit.NextToken.Equals(Token2.Punctuation9)) Unit.Step(Token2.Punctuation9);
        }

        /// <summary>
        /// Parses one member. A member without any access modifier is marked Private. The first
        /// tokens then decide the kind: a keyword goes to a fixed switch, Operator9 to a
        /// destructor, and a type-1 token followed by Punctuation2 to a constructor or method.
        /// Everything else falls to the type-first path at the end.
        /// </summary>
        private void ParseTypeMember()
        {
            // Returning with the cursor unmoved lets the caller's loop see Punctuation1 and end.
            if (Unit.NextToken.Equals(Token2.Punctuation1)) return;

            bool memberParsed = false;
            IRegion memberRegion = Unit.NextToken.Region;

            AttributeSectionCollection attributes = null;

            if (Unit.NextToken.Equals(Token2.Punctuation4)) attributes = Unit.ParseAttributes(this);

            var id = Unit.NextToken.Region;
            MemberModifiers modifiers = Unit.ParseModifier(id);

            // Only when none of the four access flags is present is Private added; any other flags
            // are kept.
            if ((modifiers & MemberModifiers.Internal) != MemberModifiers.Internal &&
                (modifiers & MemberModifiers.Public) != MemberModifiers.Public &&
                (modifiers & MemberModifiers.Protected) != MemberModifiers.Protected &&
                (modifiers & MemberModifiers.Private) != MemberModifiers.Private)
                modifiers |= MemberModifiers.Private;

            bool isFixed = (modifiers & MemberModifiers.Fixed) == MemberModifiers.Fixed;

            // Keyword 52 and Keyword57 are left out of the switch, so members starting with them
            // reach the type-first path below.
            if (Unit.NextToken.Type == 2 && (int) Unit.NextToken.Value != 52 && !Unit.NextToken.Equals(Token2.Keyword57))
            {
                memberParsed = true;
                int keyword = (int) Unit.NextToken.Value;

                switch (keyword)
                {
                    case 47:
                        {
                            var dd = TypeDeclarationFactory.CreateClass(memberRegion, CurrentDeclaration.NamespaceDeclaration, this, Unit, attributes, modifiers, id);

                            InnerClasses.Add(dd);
                            InnerTypeMembers.Add(dd);
                            break;
                        }

                    case 43:
                        {
                            var dd = TypeDeclarationFactory.CreateInterface(memberRegion, CurrentDeclaration.NamespaceDeclaration, this, Unit, attributes, modifiers, id);

                            InnerStructs.Add(dd);
                            InnerTypeMembers.Add(dd);
                            break;
                        }

                    case 48:
                        {
                            var dd = TypeDeclarationFactory.CreateStruct(memberRegion, CurrentDeclaration.NamespaceDeclaration, this, Unit, attributes, modifiers, id);

                            InnerClasses.Add(dd);
                            InnerTypeMembers.Add(dd);
                            break;
                        }

                    case 37:
                        {
                            var dd = TypeDeclarationFactory.CreateEnum(memberRegion, CurrentDeclaration.NamespaceDeclaration, this, Unit, attributes, modifiers, id);

                            InnerEnums.Add(dd);
                            InnerTypeMembers.Add(dd);
                            Unit.TypesTable.Add(dd);
                            break;
                        }

                    case 49:
                        {
                            var dd = TypeDeclarationFactory.CreateDelegate(memberRegion, CurrentDeclaration.NamespaceDeclaration, this, Unit, attributes, modifiers, id);

                            InnerDelegates.Add(dd);
                            InnerTypeMembers.Add(dd);
                            Unit.TypesTable.Add(dd);
                            break;
                        }

                    case 60:
                        {
                            // Each member in this switch is added to its lists and the type-member
                            // table before its own parse method runs, so it is registered even if
                            // that parse throws.
                            var dd = new FieldDeclaration(Unit, memberRegion, this, attributes, modifiers, id);

                            Constants.Add(dd);
                            innerMemberCollection.Add(dd);
                            Unit.TypeMembersTable.Add(dd);
                            dd.ParseDeclaration();
                            break;
                        }

                    case 61:
                        {
                            var dd = new EventMember(Unit, memberRegion, this, attributes, modifiers, id);

                            Events.Add(dd);
                            innerMemberCollection.Add(dd);
                            Unit.TypeMembersTable.Add(dd);
                            dd.ParseEvent();
                            break;
                        }

                    case 54:
                        {
                            var dd = new OperatorDeclaration2(Unit, memberRegion, this, attributes, modifiers, id, OperatorConversion.Implicit);

                            Operators.Add(dd);
                            innerMemberCollection.Add(dd);
                            Unit.TypeMembersTable.Add(dd);
                            dd.ParseImplicitOrExplicitOperator();
                            break;
                        }

                    case 53:
                        {
                            var dd = new OperatorDeclaration2(Unit, memberRegion, this, attributes, modifiers, id, OperatorConversion.Explicit);

                            Operators.Add(dd);
                            innerMemberCollection.Add(dd);
                            Unit.TypeMembersTable.Add(dd);
                            dd.ParseImplicitOrExplicitOperator();
                            break;
                        }

                    default:
                        // A keyword the analyzer counts as a type is not an error: memberParsed is
                        // reset, and it is parsed below as the type of a field, property, method,
                        // indexer or operator.
                        if (!Unit.Analyzer.Keywords.IsType(keyword))
                            throw new ParserException("error: struct member expected", Unit);

                        memberParsed = false;
                        break;
                }
            }
            else if (Unit.NextToken.Equals(Token2.ContextualGlobal) && Unit.LookUpToken(1).Equals(Token2.Operator35))
            {
                // A qualified name starting with ContextualGlobal followed by Operator35 is also a
                // type name, so it goes to the type-first path as well.
                memberParsed = false;
            }
            else if (Unit.NextToken.Equals(Token2.Operator9))
            {
                memberParsed = true;
                var dd = new DestructorDeclaration(Unit, memberRegion, this, attributes, modifiers);

                Methods.Add(dd);
                innerMemberCollection.Add(dd);
                Unit.TypeMembersTable.Add(dd);
                dd.ParseDestructor();
            }
            else if (Unit.NextToken.Type == 1 && Unit.LookUpToken(1).Equals(Token2.Punctuation2))
            {
                memberParsed = true;
                // The name is compared to DisplayName by exact ordinal comparison. A match is a
                // constructor, and any other name before Punctuation2 is a method with no return
                // type.
                if (string.Compare(Unit.NextToken.Value.ToString(), DisplayName, StringComparison.Ordinal) == 0)
                {
                    var dd = new ConstructorDeclaration(memberRegion, this, Unit, attributes, modifiers, id);

                    Methods.Add(dd);
                    innerMemberCollection.Add(dd);
                    Unit.TypeMembersTable.Add(dd);
                    dd.ParseConstructor();
                }
                else
                {
                    var md = new MethodDeclaration(Unit, memberRegion, this, attributes, modifiers, id);

                    Methods.Add(md);
                    innerMemberCollection.Add(md);
                    Unit.TypeMembersTable.Add(md);
                    md.ParseHeader();
                }
            }

            // Type-first path. The return type has already been consumed, and the next token picks
            // the member kind.
            if (!memberParsed)
            {
                var type = new ReturnTypeParser();
                type.ParseTypeName(Unit);

                // Keyword55 right after the type marks a user-defined operator that carries the
                // parsed type.
                if (Unit.NextToken.Equals(Token2.Keyword55))
                {
                    var udOperator =
                        new OperatorDeclaration2(Unit, memberRegion, this, attributes, modifiers, id, type);

                    Operators.Add(udOperator);
                    innerMemberCollection.Add(udOperator);
                    Unit.TypeMembersTable.Add(udOperator);
                    udOperator.ParseOperatorName();
                }
                else if (Unit.NextToken.Equals(Token2.Keyword0) || Unit.NextToken.Equals(Token2.Punctuation4) && (modifiers & MemberModifiers.Fixed) != MemberModifiers.Fixed)
                {
                    var indexer = new PropertyIndexer(Unit, memberRegion, this, attributes, modifiers, id, type);

                    Indexers.Add(indexer);
                    innerMemberCollection.Add(indexer);
                    Unit.TypeMembersTable.Add(indexer);
                    indexer.ParseIndexer();
                }
                else
                {
                    var indexerInterface = new IdentifierCollection();
                    IReturnType returnType = null;

                    var interfaceBases = new ClassBaseCollection();

                    // Reads the member name. The outer type name is collected into
                    // indexerInterface, with its return type and bases returned separately, for
                    // members written with a qualifying prefix.
                    string memberName = ((CSharpParser) Unit).ResolveOuterTypeName(indexerInterface, this, out returnType, interfaceBases, CurrentDeclaration.NamespaceDeclaration);

                    // The last part of the resolved name is the member's own declared name, so it
                    // is retyped as a declaration.
                    indexerInterface.LastItem.Type = IdentifierType.Declaration;

                    if (Unit.NextToken.Equals(Token2.Keyword0) || Unit.NextToken.Equals(Token2.Punctuation4) && !isFixed)
                    {
                        var indexer = new PropertyIndexer(Unit, memberRegion, this, attributes, modifiers, id, type, indexerInterface, returnType);
                        
                        Indexers.Add(indexer);
                        innerMemberCollection.Add(indexer);
                        Unit.TypeMembersTable.Add(indexer);
                        indexer.ParseIndexer();
                    }
                    else if (Unit.NextToken.Equals(Token2.Punctuation2) || Unit.NextToken.Equals(Token2.Operator11))
                    {
                        var mt = new MethodDeclaration(Unit, memberRegion, this, attributes, modifiers, id, type,
                            memberName.ToString(), indexerInterface, returnType, interfaceBases);

                        mt.ParseSignature();
                        
                        // A partial method whose signature has no body is kept only in
                        // PartialMethodDeclarations. It is not added to Methods or the member
                        // table, and the method returns at once.
                        if (mt.IsPartial)
                            if (mt.Block == null)
                            {
                                PartialMethodDeclarations.Add(mt);
                                return;
                            }

                        Methods.Add(mt);
                        innerMemberCollection.Add(mt);
                        Unit.TypeMembersTable.Add(mt);
                    }
                    else if (Unit.NextToken.Equals(Token2.Punctuation0) || Unit.NextToken.Equals(Token2.Operator10) && Unit.LookUpToken(1).Equals(Token2.Operator12))
                    {
                        var propDef = new PropertyDeclaration(Unit, memberRegion, this, attributes, modifiers, id, type, memberName.ToString(), indexerInterface, returnType);

                        Properties.Add(propDef);
                        innerMemberCollection.Add(propDef);
                        Unit.TypeMembersTable.Add(propDef);
                        propDef.Parse();
                    }
                    else if (Unit.NextToken.Equals(Token2.Punctuation7) || Unit.NextToken.Equals(Token2.Punctuation9) || Unit.NextToken.Equals(Token2.Operator10) || isFixed)
                    {
                        var fieldDef = new ParsedField(Unit, memberRegion, this, attributes, modifiers, id, type, memberName.ToString(), indexerInterface);

                        Fields.Add(fieldDef);
                        innerMemberCollection.Add(fieldDef);
                        Unit.TypeMembersTable.Add(fieldDef);
                        fieldDef.Parse();
                    }
                    else
                        throw new ParserException("error: '(', '{', 'this' or ',' expected", Unit);
                }
            }
        }

        /// <summary>
        /// Parses an expression body written as Operator10 followed by Operator12 into a single
        /// statement appended to parentBlock.
        /// </summary>
        private void ParseExpressionBody(IMember parent, BlockParser parentBlock, IRegion region)
        {
            Unit.Step(Token2.Operator10);
            Unit.Step(Token2.Operator12);

            var statement = new ParsedStatement(parent, Unit, null);

            // When the next token is already Punctuation9 the statement gets no expression. The
            // terminator is still required and consumed.
            if (!Unit.NextToken.Equals(Token2.Punctuation9))
            {
                var expression = new ExpressionNode3(Unit, statement);
                expression.ParseBlock();
                statement.Expressions.Add(expression);
            }
            // Both the statement's region and the given region are extended to end at the
            // terminating token before it is consumed.
            Unit.NextToken.UpdateEndOfRegion(statement.Region);
            Unit.NextToken.UpdateEndOfRegion(region);

            Unit.Step(Token2.Punctuation9);
            parentBlock.Statements.Add(statement);
        }
    }
}
