/*
 * Parses a struct declaration into the code object model. ParseTypeHeader reads attributes,
 * modifiers, the struct keyword, the name and any type parameters. ParseTypeBody then reads the
 * base list, the constraints and the member list, calling ParseStructMember once per member until
 * the closing token or end of file. ParseStructMember picks each member's kind from the upcoming
 * tokens, hands it to a declaration object and registers it in the type's collections and in
 * Parser2.TypeMembersTable. All methods read from the one shared Parser2 token cursor, so each
 * expects the cursor where the previous step left it.
 */
namespace Parsing
{
    internal sealed class StructDeclaration : TypeDeclaration
    {
        /// <summary>
        /// Compared against NextToken.Type, not against a TokenKinds value, to tell identifier
        /// tokens from other tokens.
        /// </summary>
        private const int IdentifierTokenType = 1;
        /// <summary>
        /// Token type that marks a keyword; only then is NextToken.Value unboxed as an int keyword
        /// code in ParseStructMember.
        /// </summary>
        private const int KeywordTokenType = 2;
        /// <summary>
        /// Token type that ends the member loop in ParseTypeBody, so a missing closing token cannot
        /// make the loop run past the input.
        /// </summary>
        private const int EndOfFileTokenType = 15;
        /// <summary>
        /// Identifier type applied to every identifier collection of the base list in
        /// ParseTypeBody, before the Implementation flag is added to each collection's last item.
        /// </summary>
        private const TalreLio.CodeObjectModel.Reflection.IdentifierType BaseTypeIdentifierType = (TalreLio.CodeObjectModel.Reflection.IdentifierType)128;

        /// <summary>
        /// Passes every argument unchanged to TypeDeclaration, then records System.ValueType both
        /// as a declared base type and in Interfaces, so every struct has that implicit base before
        /// any base list is parsed.
        /// </summary>
        public StructDeclaration(TalreLio.CodeObjectModel.Reflection.IRegion b, TalreLio.CodeObjectModel.Reflection.INamespaceDeclaration c, TalreLio.CodeObjectModel.Reflection.IType d, TalreLio.CodeObjectModel.Reflection.ICompilationUnit e, TalreLio.CodeObjectModel.Reflection.AttributeSectionCollection f, TalreLio.CodeObjectModel.Reflection.MemberModifiers g, TalreLio.CodeObjectModel.Reflection.IRegion h) : base(b, c, d, e, f, g, h)
        {
            Declaration.BaseTypes.Add((TalreLio.CodeObjectModel.Reflection.IReturnType)new ParsedReturnType("System.ValueType"));
            Interfaces.Add((TalreLio.CodeObjectModel.Reflection.IReturnType)new ParsedReturnType("System.ValueType"));
        }    public override int Accessors(TalreLio.CodeObjectModel.Reflection.IPropertyBase member, bool parseOnly)
        {
            // Reads up to three accessor slots in this order: get, then set or init, then a second
            // get, so a setter may come before its getter. Each slot may start with attributes (an
            // Arrow token) and modifiers. The flags b and c record whether a getter or a setter
            // was seen, and the final checks turn them into the result: 4 when both were seen, 2
            // for a setter only, 1 for a getter only and 0 for neither.
            bool b = false;
            bool c = false;

            // Taken before attributes and modifiers, so GetterRegion starts at the slot's first
            // token rather than at the get keyword.
            TalreLio.CodeObjectModel.Reflection.IRegion d = Parser2.NextToken.Region;
            TalreLio.CodeObjectModel.Reflection.IRegion e;
            TalreLio.CodeObjectModel.Reflection.MemberModifiers f;

            if (Parser2.NextToken.Equals(TokenKinds.Arrow))
            {
                TalreLio.CodeObjectModel.Reflection.AttributeSectionCollection g = Parser2.ParseAttributes(this);
                // Attributes are always parsed so the cursor moves past them, but with parseOnly
                // they are dropped instead of being attached to the member.
                if (!parseOnly)
                {
                    member.Attributes.AddRange(g);
                }
            }

            e = Parser2.NextToken.Region;
            // Assigned whether or not a get follows, so modifiers that come before a set in the
            // first slot are stored in GetModifiers.
            member.GetModifiers = Parser2.ParseModifier(e);

            if (Parser2.NextToken.Equals(TokenKinds.Get))
            {
                member.GetterRegion = d.Clone();
                b = true;
				bool ab = Parser2.Step(TokenKinds.Get);

                // read getter
                if (Parser2.NextToken.Equals(TokenKinds.Semicolon))
                {
					bool ae = Parser2.Step(TokenKinds.Semicolon);
                }
                else
                {
                    CSharpMethodBlock h = new CSharpMethodBlock(member, Parser2);

                    // Plus followed by CloseAngle starts an expression body, which becomes one
                    // statement; any other token goes to the block parser.
                    if (Parser2.NextToken.Equals(TokenKinds.Plus))
                    {
                        if (Parser2.LookUpToken(1).Equals(TokenKinds.CloseAngle))
                        {
                            ParseExpressionBodiedAccessor(member, h, member.Region.Clone());
                        }
                        else
                        {
                            h.Parse(member.Region.Clone());
                        }
                    }
                    else
                    {
                        h.Parse(member.Region.Clone());
                    }

                    member.GetBlock = h;
                    // Only the end of the getter region comes from the block; its start stays at
                    // the slot's first token taken in d.
                    member.GetterRegion.EndLine = h.Region.EndLine;
                    member.GetterRegion.EndColumn = h.Region.EndColumn;
                    member.GetterRegion.EndOffset = h.Region.EndOffset;
                }
            }

            d = Parser2.NextToken.Region;

            if (Parser2.NextToken.Equals(TokenKinds.Arrow))
            {
                TalreLio.CodeObjectModel.Reflection.AttributeSectionCollection i = Parser2.ParseAttributes(this);
                if (!parseOnly)
                {
                    member.Attributes.AddRange(i);
                }
            }

            e = Parser2.NextToken.Region;
            member.SetModifiers = Parser2.ParseModifier(e);

            // init is matched by its source text rather than by a token kind, and it is handled
            // exactly like set, including SetModifiers and SetterRegion.
            if (Parser2.NextToken.Equals(TokenKinds.Set) || Parser2.NextToken.OriginalValue == "init")
            {
                member.SetterRegion = d.Clone();
                c = true;
                // Step is called without an expected kind because either set or the init text may
                // stand here.
                Parser2.Step();

                // read setter

                CSharpMethodBlock j = null;
                if (Parser2.NextToken.Equals(TokenKinds.Semicolon))
                {
					bool bt = Parser2.Step(TokenKinds.Semicolon);
                }
                else
                {
                    j = new CSharpMethodBlock(member, Parser2);
                    if (Parser2.NextToken.Equals(TokenKinds.Plus))
                    {
                        if (Parser2.LookUpToken(1).Equals(TokenKinds.CloseAngle))
                        {
                            ParseExpressionBodiedAccessor(member, j, member.Region.Clone());
                        }
                        else
                        {
                            j.Parse(member.Region.Clone());
                        }
                    }
                    else
                    {
                        j.Parse(member.Region.Clone());
                    }

                    member.SetBlock = j;
                    member.SetterRegion.EndLine = j.Region.EndLine;
                    member.SetterRegion.EndColumn = j.Region.EndColumn;
                    member.SetterRegion.EndOffset = j.Region.EndOffset;
                }

                // j stays null for an auto-accessor ending in a semicolon, so no implicit
                // parameter is built for it.
                if (j != null)
                {
                    // The implicit parameter is anchored on the setter's first statement, so a
                    // block with no statements gets none.
                    if (j.Statements.Count > 0)
                    {
                        // Takes a clone of the property's return type when it has one, otherwise
                        // null.
                        TalreLio.CodeObjectModel.Reflection.IReturnType k = member.ReturnType != null ? (TalreLio.CodeObjectModel.Reflection.IReturnType)member.ReturnType.Clone() : null;
                        VariableDeclaration da = new VariableDeclaration(Parser2, member, k, j.Statements[0], false);
                        // Named value with null regions, so this parameter has no source position
                        // and comes from no written identifier.
                        da.FullyQualifiedName = "value";
                        da.DeclarationIdentifier.Name = "value";
                        da.DeclarationIdentifier.Region = null;
                        da.Region = null;
                    }
                }
            }

            // Third slot: only a get is accepted here, so get, set, get is rejected and set, get
            // is allowed.
            d = Parser2.NextToken.Region;

            if (Parser2.NextToken.Equals(TokenKinds.Arrow))
            {
                TalreLio.CodeObjectModel.Reflection.AttributeSectionCollection l = Parser2.ParseAttributes(this);
                if (!parseOnly)
                {
                    member.Attributes.AddRange(l);
                }
            }

            e = Parser2.NextToken.Region;
            f = Parser2.ParseModifier(e);

            if (Parser2.NextToken.Equals(TokenKinds.Get))
            {
                // Here the modifiers read in this slot replace GetModifiers, because the get comes
                // after the setter.
                member.GetModifiers = f;
                member.GetterRegion = d.Clone();
                // Throws when a getter was already read in the first slot; the assignments just
                // above have already run by then.
                if (b)
                {
                    throw new TalreLio.CodeObjectModel.Reflection.ParserException("error: two 'get' keywords are not allowed", Parser2);
                }

                b = true;
				bool dq = Parser2.Step(TokenKinds.Get);

                // read getter
                if (Parser2.NextToken.Equals(TokenKinds.Semicolon))
                {
					bool dt = Parser2.Step(TokenKinds.Semicolon);
                }
                else
                {
                    CSharpMethodBlock m = new CSharpMethodBlock(member, Parser2);

                    if (Parser2.NextToken.Equals(TokenKinds.Plus))
                    {
                        if (Parser2.LookUpToken(1).Equals(TokenKinds.CloseAngle))
                        {
                            ParseExpressionBodiedAccessor(member, m, member.Region.Clone());
                        }
                        else
                        {
                            m.Parse(member.Region.Clone());
                        }
                    }
                    else
                    {
                        m.Parse(member.Region.Clone());
                    }

                    member.GetBlock = m;
                    member.GetterRegion.EndLine = m.Region.EndLine;
                    member.GetterRegion.EndColumn = m.Region.EndColumn;
                    member.GetterRegion.EndOffset = m.Region.EndOffset;
                }
            }

            // Example: get; set; sets both b and c and returns 4; a lone init sets only c and
            // returns 2.
            if (c && b)
            {
                return 4;
            }

            if (c)
            {
                return 2;
            }

            if (b)
            {
                return 1;
            }

            return 0;
        }internal void ParseTypeHeader()
        {
            // Must run before ParseTypeBody, which relies on Declaration, the name and the type
            // parameters set here and on the cursor left after them.
            TalreLio.CodeObjectModel.Reflection.MemberModifiers b;
            TalreLio.CodeObjectModel.Reflection.IRegion c;
            string d;
            TalreLio.CodeObjectModel.Reflection.AttributeSectionCollection e;

            if (Parser2.NextToken.Equals(TokenKinds.Arrow))
            {
                e = Parser2.ParseAttributes(this);
                // Attributes are kept only when a non-null, non-empty collection comes back.
                if (e != null)
                {
                    if (e.Count > 0)
                    {
                        Attributes.AddRange(e);
                    }
                }
            }

            b = TalreLio.CodeObjectModel.Reflection.MemberModifiers.None;

            // A modifiers region that is already set is kept; otherwise it starts at the current
            // token.
            if (Declaration.ModifiersRegion == null)
            {
                Declaration.ModifiersRegion = Parser2.NextToken.Region;
            }

            // The returned flags are merged into DeclaredModifiers and the flags written to b into
            // Declaration.Modifiers, so modifiers already present on either are kept.
            DeclaredModifiers |= Parser2.ParseModifier(ref b, Declaration.ModifiersRegion);
            Declaration.Modifiers |= b;

            // Moves past the struct keyword; the next token is taken as the type name.
            bool w = Parser2.Step(TokenKinds.Struct);
            c = Parser2.NextToken.Region;
            d = string.Empty;

            int f = Parser2.NextToken.Type;

            // An identifier token gives its Value as the name; any other token, such as a keyword
            // used as a name, gives its source text.
            if (f == IdentifierTokenType)
            {
                d = (string)Parser2.NextToken.Value;
            }
            else
            {
                d = Parser2.NextToken.OriginalValue;
            }

            // The full name is built by the parser from this type and the bare name, before the
            // declaration identifier is created.
            FullyQualifiedName = Parser2.PrepareTypeFullName(this, d);
            Declaration.DeclarationIdentifier = IdentifierFactory2.Create(d, c, this, TalreLio.CodeObjectModel.Reflection.IdentifierType.Definition);
            // Moves past the name token so the cursor rests on a possible OpenAngle.
            Parser2.Step();

            if (Parser2.NextToken.Equals(TokenKinds.OpenAngle))
            {
                Parser2.ParseTypeParameters(this, Declaration.NamespaceDeclaration);
            }        }internal void ParseTypeBody()
        {        DeclaredTypes.Add(Declaration);

            // An Arrow2 token starts the base list; without it the struct keeps only the
            // System.ValueType base added in the constructor.
            if (Parser2.NextToken.Equals(TokenKinds.Arrow2))
            {
                bool h = Parser2.Step(TokenKinds.Arrow2);
                Declaration.BaseTypesDeclarationRegion = Parser2.NextToken.Region;
                TalreLio.CodeObjectModel.Reflection.IdentifierCollectionList b = new TalreLio.CodeObjectModel.Reflection.IdentifierCollectionList();
                // Inheritance fills b with one identifier collection per base entry and returns
                // the matching return types in c.
                TalreLio.CodeObjectModel.Reflection.ReturnTypeCollection c = Parser2.Inheritance(Declaration, b);
                for (int d = 0; d < b.Count; d++)
                {
                    TalreLio.CodeObjectModel.Reflection.IdentifierCollection m = b[d];
                    m.SetIdentifierType(BaseTypeIdentifierType);
                    m.LastItem.Type |= TalreLio.CodeObjectModel.Reflection.IdentifierType.Implementation;
                    m.SetIdentifierParent(this);
                }

                Declaration.BaseIdentifiers.AddRange(b);
                // The parsed base types are added to those already present, so System.ValueType
                // stays in the list.
                AddBaseTypes(c);
                // The region of the base list ends at the last token consumed, the current token,
                // not at the next one.
                Parser2.CurrentToken.UpdateEndOfRegion(Declaration.BaseTypesDeclarationRegion);

            }

            if (Parser2.NextToken.Equals(TokenKinds.Where))
            {
                Parser2.ParseGenericConstraints(this);
            }        Declaration.TypeBodyStartRegion = Parser2.NextToken.Region;
            // Moves past the token that opens the body and marks TypeBodyStartRegion at it.
            bool z = Parser2.Step(TokenKinds.Keyword);

            // Each pass parses one member. The loop stops at an EndOfStatement token or at the
            // end-of-file token type, whichever comes first.
            while (!Parser2.NextToken.Equals(TokenKinds.EndOfStatement) && Parser2.NextToken.Type != EndOfFileTokenType)
            {
                ParseStructMember();
            }

            // The declaration region is extended to the closing token before it is consumed.
            Parser2.NextToken.UpdateEndOfRegion(Declaration.Region);
			bool ah = Parser2.Step(TokenKinds.EndOfStatement);

            // SemiColon
            if (Parser2.NextToken.Equals(TokenKinds.Semicolon))
            {
				bool ak = Parser2.Step(TokenKinds.Semicolon);
            }
        }private void ParseStructMember()
        {
            // Empty Member
            if (Parser2.NextToken.Equals(TokenKinds.EndOfStatement))
            {
                // Returns without consuming the token, so the caller's loop sees EndOfStatement
                // and ends.
                return;
            }

            // b is true once a member has been fully handled by a keyword, a record, a destructor
            // or a constructor or method; while it stays false, the member is parsed from a return
            // type further down.
            bool b = false;
            TalreLio.CodeObjectModel.Reflection.IRegion c = Parser2.NextToken.Region;

            // Read Attributes
            TalreLio.CodeObjectModel.Reflection.AttributeSectionCollection d = null;
            if (Parser2.NextToken.Equals(TokenKinds.Arrow))
            {
                d = Parser2.ParseAttributes(this);
            }

            TalreLio.CodeObjectModel.Reflection.IRegion e = Parser2.NextToken.Region;
            // Modifiers are read once and shared by every branch below, together with the start
            // region c, the attributes d and the modifiers region e.
            TalreLio.CodeObjectModel.Reflection.MemberModifiers f = Parser2.ParseModifier(e);

            // Example: a member with no access modifier, only static, gets AccessPublic added; a
            // member with private keeps only private.
            if ((f & TalreLio.CodeObjectModel.Reflection.MemberModifiers.AccessProtected) != TalreLio.CodeObjectModel.Reflection.MemberModifiers.AccessProtected &&
                (f & TalreLio.CodeObjectModel.Reflection.MemberModifiers.AccessInternal) != TalreLio.CodeObjectModel.Reflection.MemberModifiers.AccessInternal &&
                (f & TalreLio.CodeObjectModel.Reflection.MemberModifiers.AccessPrivate) != TalreLio.CodeObjectModel.Reflection.MemberModifiers.AccessPrivate &&
                (f & TalreLio.CodeObjectModel.Reflection.MemberModifiers.AccessPublic) != TalreLio.CodeObjectModel.Reflection.MemberModifiers.AccessPublic)
            {
                f |= TalreLio.CodeObjectModel.Reflection.MemberModifiers.AccessPublic;
            }

            // g is true when RecordClass is set. It is used later to force the field branch and to
            // keep an Arrow token from being taken as an indexer.
            bool g = (f & TalreLio.CodeObjectModel.Reflection.MemberModifiers.RecordClass) == TalreLio.CodeObjectModel.Reflection.MemberModifiers.RecordClass;

            if (Parser2.NextToken.Equals(TokenKinds.Ref))
            {
                // ref is skipped only when struct follows, so a ref struct reaches the keyword
                // switch as a nested struct; other uses of ref are left for the return-type
                // parser.
                if (Parser2.LookUpToken(1).Equals(TokenKinds.Struct))
                {
                    bool au = Parser2.Step(TokenKinds.Ref);
                }
            }

            if (Parser2.NextToken.Type == KeywordTokenType)
            {
                // The keyword code 52 and the ref token both skip the switch and fall through to
                // the checks below.
                if ((int)Parser2.NextToken.Value != 52)
                {
                    if (!Parser2.NextToken.Equals(TokenKinds.Ref))
                    {
                        b = true;
                        int h = (int)Parser2.NextToken.Value;

                        // Each case below builds a declaration object for the keyword's member
                        // kind and returns at once. Member cases add the object to their
                        // collections and Parser2.TypeMembersTable before it parses itself;
                        // nested-type cases take what the factory returns and record it in the
                        // nested-type lists.
                        switch (h)
                        {
                            // Constants are kept in Constants and also in MemberList; a
                            // FieldParser does the parsing.
                            case 60:
                                // const
                                FieldParser i = new FieldParser(Parser2, c, this, d, f, e);
                                Constants.Add(i);
                                MemberList.Add(i);
                                Parser2.TypeMembersTable.Add(i);
                                i.Parse();

                                return;
                            case 61:
                                // event
                                EventDeclaration j = new EventDeclaration(Parser2, c, this, d, f, e);
                                Events.Add(j);
                                MemberList.Add(j);
                                Parser2.TypeMembersTable.Add(j);
                                j.Parse();
                                return;
                            // Both conversion cases share OperatorDeclaration and differ only in
                            // the OperatorConversion value passed in; ParseConversionOperator
                            // reads the rest.
                            case 54:
                                // explicit operator
                                OperatorDeclaration k = new OperatorDeclaration(Parser2, c, this, d, f, e, TalreLio.CodeObjectModel.Reflection.OperatorConversion.Explicit);
                                Operators.Add(k);
                                MemberList.Add(k);
                                Parser2.TypeMembersTable.Add(k);
                                k.ParseConversionOperator();
                                return;
                            case 53:
                                // implicit operator
                                OperatorDeclaration l = new OperatorDeclaration(Parser2, c, this, d, f, e, TalreLio.CodeObjectModel.Reflection.OperatorConversion.Implicit);
                                Operators.Add(l);
                                MemberList.Add(l);
                                Parser2.TypeMembersTable.Add(l);
                                l.ParseConversionOperator();
                                return;
                            case 47:
                                // class
                                ClassTypeDeclaration m = ClassFactory.CreateClass(c, Declaration.NamespaceDeclaration, this, Parser2, d, f, e);
                                InnerClasses.Add(m);
                                InnerTypeMembers.Add(m);
                                return;
                            // Built through ClassFactory.CreateInterface; the result is stored in
                            // InnerStructs.
                            case 43:
                                // struct
                                StructDeclaration n = ClassFactory.CreateInterface(c, Declaration.NamespaceDeclaration, this, Parser2, d, f, e);
                                InnerStructs.Add(n);
                                InnerTypeMembers.Add(n);
                                return;
                            // Built through ClassFactory.CreateStruct; the result is stored in
                            // InnerClasses and InnerTypeMembers.
                            case 48:
                                // interface
                                InterfaceDeclaration3 o = ClassFactory.CreateStruct(c, Declaration.NamespaceDeclaration, this, Parser2, d, f, e);
                                InnerClasses.Add(o);
                                InnerTypeMembers.Add(o);
                                return;
                            // Both this case and the next also add the result to
                            // Parser2.TypesTable, which the other nested-type cases do not.
                            case 37:
                                // enum
                                StructDeclaration2 p = ClassFactory.CreateEnum(c, Declaration.NamespaceDeclaration, this, Parser2, d, f, e);
                                InnerEnums.Add(p);
                                InnerTypeMembers.Add(p);
                                Parser2.TypesTable.Add(p);
                                return;
                            case 49:
                                // delegate
                                EnumDeclaration2 q = ClassFactory.CreateDelegate(c, Declaration.NamespaceDeclaration, this, Parser2, d, f, e);
                                InnerDelegates.Add(q);
                                InnerTypeMembers.Add(q);
                                Parser2.TypesTable.Add(q);
                                return;
                            default:
                                // A keyword that names a type, such as a built-in type, is not a
                                // member keyword: b is cleared so the member is parsed from its
                                // return type below; any other keyword throws.
                                if (Parser2.Analyzer.Keywords.IsType(h))
                                {
                                    b = false;
                                    break;
                                }

                                throw new TalreLio.CodeObjectModel.Reflection.ParserException("error: struct member expected", Parser2);
                        }
                    }
                }
            }

            // record class
            if (Parser2.NextToken.OriginalValue == "record")
            {
                b = true;
                ClassTypeDeclaration r = ClassFactory.CreateClass(c, Declaration.NamespaceDeclaration, this, Parser2, d, f, e);
                InnerClasses.Add(r);
                InnerTypeMembers.Add(r);
            }
            // read generic modifier
            else if (Parser2.NextToken.Equals(TokenKinds.GenericModifier) && Parser2.LookUpToken(1).Equals(TokenKinds.Keyword2))
            {
                // type param
                b = false;
            }
            // destructor
            else if (Parser2.NextToken.Equals(TokenKinds.Tilde))
            {
                b = true;
                DestructorDeclaration s = new DestructorDeclaration(Parser2, c, this, d, f);
                Methods.Add(s);
                MemberList.Add(s);
                Parser2.TypeMembersTable.Add(s);
                s.Parse();
            }
            else if (Parser2.NextToken.Type == IdentifierTokenType)
            {
                // identifier
                if (Parser2.LookUpToken(1).Equals(TokenKinds.Identifier))
                {
                    b = true;
                    // An ordinal, case-sensitive match with DisplayName selects CSharpMethod; any
                    // other name selects EntryPointMethod.
                    if (string.Compare(Queue.AsString(Parser2.NextToken.Value), DisplayName, System.StringComparison.Ordinal) == 0)
                    {
                        // constructor
                        CSharpMethod t = new CSharpMethod(c, this, Parser2, d, f, e);
                        Methods.Add(t);
                        MemberList.Add(t);
                        Parser2.TypeMembersTable.Add(t);
                        t.Parse();
                    }
                    else
                    {
                        // method
                        EntryPointMethod u = new EntryPointMethod(Parser2, c, this, d, f, e);
                        Methods.Add(u);
                        MemberList.Add(u);
                        Parser2.TypeMembersTable.Add(u);
                        u.Parse();
                    }
                }
            }

            // Here the member begins with a type: the return type is parsed first and the token
            // after it decides between operator, indexer, method, property and field.
            if (!b)
            {
                TalreLio.CodeObjectModel.Reflection.IReturnType v = new ParsedReturnType();
                ((ParsedReturnType)v).Parse(Parser2);

                // operator
                if (Parser2.NextToken.Equals(TokenKinds.Operator))
                {
                    OperatorDeclaration w = new OperatorDeclaration(Parser2, c, this, d, f, e, v);
                    Operators.Add(w);
                    MemberList.Add(w);
                    Parser2.TypeMembersTable.Add(w);
                    w.ParseDeclaration();
                    return;
                }
            
                // indexer
                if (Parser2.NextToken.Equals(TokenKinds.This) ||
                    (Parser2.NextToken.Equals(TokenKinds.Arrow) && (f & TalreLio.CodeObjectModel.Reflection.MemberModifiers.RecordClass) != TalreLio.CodeObjectModel.Reflection.MemberModifiers.RecordClass))
                {
                    IndexerDeclaration x = new IndexerDeclaration(Parser2, c, this, d, f, e, v);
                    Indexers.Add(x);
                    MemberList.Add(x);
                    Parser2.TypeMembersTable.Add(x);
                    x.ParseDeclaration();
                }
                else
                {
                    // return type, identifier
                    TalreLio.CodeObjectModel.Reflection.IdentifierCollection y = new TalreLio.CodeObjectModel.Reflection.IdentifierCollection();
                    TalreLio.CodeObjectModel.Reflection.IReturnType z = null;
                    TalreLio.CodeObjectModel.Reflection.ClassBaseCollection aa = new TalreLio.CodeObjectModel.Reflection.ClassBaseCollection();
                    // Reads the member name into y, together with an optional explicit interface
                    // type z and base entries aa; the last identifier is then marked as the
                    // definition.
                    string ab = ((CSharpCompilationUnitParser)Parser2).ParseTypeName(y, this, out z, aa, Declaration.NamespaceDeclaration);
                    y.LastItem.Type = TalreLio.CodeObjectModel.Reflection.IdentifierType.Definition;

                    // Indexer
                    if (Parser2.NextToken.Equals(TokenKinds.This) ||
                        (Parser2.NextToken.Equals(TokenKinds.Arrow) && !g))
                    {
                        IndexerDeclaration ac = new IndexerDeclaration(Parser2, c, this, d, f, e, v, y, z);
                        Indexers.Add(ac);
                        MemberList.Add(ac);
                        Parser2.TypeMembersTable.Add(ac);
                        ac.ParseDeclaration();
                    }
                    else if (Parser2.NextToken.Equals(TokenKinds.Identifier) || Parser2.NextToken.Equals(TokenKinds.OpenAngle))
                    {
                        // Unlike the other members, this method is parsed before it is registered,
                        // because IsPartial and Block are known only after its declaration is
                        // read.
                        EntryPointMethod ad = new EntryPointMethod(Parser2, c, this, d, f, e, v, Queue.AsString(ab), y, z, aa);
                        ad.ParseDeclaration();
                        if (ad.IsPartial)
                        {
                            // A partial method without a body goes only into
                            // PartialMethodDeclarations and not into Methods, MemberList or
                            // TypeMembersTable.
                            if (ad.Block == null)
                            {
                                // partial method definition
                                PartialMethodDeclarations.Add(ad);
                                return;
                            }
                        }

                        Methods.Add(ad);
                        MemberList.Add(ad);
                        Parser2.TypeMembersTable.Add(ad);
                    }
                    else if (Parser2.NextToken.Equals(TokenKinds.Keyword) || (Parser2.NextToken.Equals(TokenKinds.Plus) && Parser2.LookUpToken(1).Equals(TokenKinds.CloseAngle)))
                    {
                        PropertyParser ae = new PropertyParser(Parser2, c, this, d, f, e, v, Queue.AsString(ab), y, z);
                        Properties.Add(ae);
                        MemberList.Add(ae);
                        Parser2.TypeMembersTable.Add(ae);
                        ae.ParseAccessors();
                    }
                    else if (
                        (
                            Parser2.NextToken.Equals(TokenKinds.OpenBracket) || 
                            Parser2.NextToken.Equals(TokenKinds.Semicolon) || 
                            Parser2.NextToken.Equals(TokenKinds.Plus)
                        ) || g)
                    {
                        // Field
                        CSharpControlField af = new CSharpControlField(Parser2, c, this, d, f, e, v, Queue.AsString(ab), y);
                        Fields.Add(af);
                        MemberList.Add(af);
                        Parser2.TypeMembersTable.Add(af);
                        af.Parse();
                    }
                    else
                    {
                        // Any other token after the member name ends parsing with an exception.
                        throw new TalreLio.CodeObjectModel.Reflection.ParserException("error: '(', '{', 'this' or ',' expected", Parser2);
                    }
                }
            }
        }private void ParseExpressionBodiedAccessor(TalreLio.CodeObjectModel.Reflection.IMember b, CSharpMethodBlock c, TalreLio.CodeObjectModel.Reflection.IRegion d)
        {
            // Moves past the Plus and CloseAngle tokens that open the expression body; both must
            // be present.
            bool g = Parser2.Step(TokenKinds.Plus);
            bool h = Parser2.Step(TokenKinds.CloseAngle);

            // The expression is held in one statement owned by member b; the statement is added to
            // block c only after the closing semicolon is consumed.
            StatementParser2 e = new StatementParser2(b, Parser2, null);

            // A semicolon right after the opening pair leaves the statement with no expression.
            if (!Parser2.NextToken.Equals(TokenKinds.Semicolon))
            {
                ExpressionParser f = new ExpressionParser(Parser2, e);
                f.ParseConditionalExpression();
                e.Expressions.Add(f);
            }

            // The statement region and the region d passed in by the caller both end at the
            // semicolon, before it is consumed.
            Parser2.NextToken.UpdateEndOfRegion(e.Region);
            Parser2.NextToken.UpdateEndOfRegion(d);

            bool o = Parser2.Step(TokenKinds.Semicolon);
            c.Statements.Add(e);
        }
    }
}
