/*
 * Parses a class declaration from a compilation unit's token stream into the code object model.
 * ParseClassHeader reads attributes, modifiers, the Keyword47 token, the class name and type
 * parameters. ParseClassBody then reads inheritance, constraints and the braced member list, and
 * it compares the FullyQualifiedName that the header sets, so the header must run first. The
 * static ParseTypeMember handles each member: it picks the member kind from the leading tokens and
 * registers the new object in the containing type's lists and in the unit's tables. Accessors and
 * ParseExpressionBody read property get and set parts into BlockParser objects.
 */
namespace CodeParsing
{
    using System;
    using TalreLio.CodeObjectModel.Reflection;
    
    /// <summary>
    /// Unit, CurrentDeclaration, modifiers, FullyQualifiedName and the member lists used throughout
    /// are not declared here and come from ClassHelpTopic.
    /// </summary>
    internal sealed class ClassDeclaration2 : ClassHelpTopic
    {
        /// <summary>
        /// These are compared against a token's Type. The keyword branch of ParseTypeMember then
        /// switches on the token's Value instead.
        /// </summary>
        private const int IdentifierTokenType = 1;
        private const int KeywordTokenType = 2;
        private const int EndOfFileTokenType = 15;
        
        /// <summary>
        /// Every class starts with System.Object as a base, added to both the declaration's
        /// BaseTypes and BaseTypeList. ParseInheritance and the MyApplication check in
        /// ParseClassBody add further bases later.
        /// </summary>
        public ClassDeclaration2(TalreLio.CodeObjectModel.Reflection.IRegion a, TalreLio.CodeObjectModel.Reflection.INamespaceDeclaration b, TalreLio.CodeObjectModel.Reflection.IType c, TalreLio.CodeObjectModel.Reflection.ICompilationUnit d, TalreLio.CodeObjectModel.Reflection.AttributeSectionCollection e, TalreLio.CodeObjectModel.Reflection.MemberModifiers f, TalreLio.CodeObjectModel.Reflection.IRegion g) : 
                base(a, b, c, d, e, f, g)
        {
            CurrentDeclaration.BaseTypes.Add(new ReturnTypeParser("System.Object"));
            BaseTypeList.Add(new ReturnTypeParser("System.Object"));
        }
        
        /// <summary>
        /// Reads up to three accessor slots in the order get, set, get, so both the get-then-set
        /// and set-then-get orders are accepted, and each slot may carry attributes and modifiers.
        /// It returns 4 when both get and set were read, 2 for set only, 1 for get only and 0 for
        /// neither. For example, with set then get, the first slot finds no get, the second reads
        /// set (b true) and the third reads get (a true), giving 4. With parseOnly true, attributes
        /// are still consumed but are not added to member.Attributes.
        /// </summary>
        public override int Accessors(TalreLio.CodeObjectModel.Reflection.IPropertyBase member, bool parseOnly)
        {
            bool a = false;
            bool b = false;
            // The region is taken before any attributes, so the getter's region starts at its
            // attribute list when one is present.
            TalreLio.CodeObjectModel.Reflection.IRegion c = Unit.NextToken.Region;
            TalreLio.CodeObjectModel.Reflection.AttributeSectionCollection d;
            // Attributes are parsed whether or not parseOnly is set, so the token position after
            // this step is the same in both modes.
            if (Unit.NextToken.Equals(Token2.Punctuation4))
            {
                d = Unit.ParseAttributes(this);
                if ((!parseOnly))
                {
                    member.Attributes.AddRange(d);
                }
            }
            TalreLio.CodeObjectModel.Reflection.IRegion e = Unit.NextToken.Region;
            // The modifiers are stored as GetModifiers even when the next token is not get; the
            // third slot overwrites them only when it finds a get.
            member.GetModifiers = Unit.ParseModifier(e);
            if (Unit.NextToken.Equals(Token2.ContextualGet))
            {
                member.GetterRegion = c.Clone();
                // if two gets were declared an error will be thrown in the parser
                a = true;
                bool aa = Unit.Step(Token2.ContextualGet);
                // A Punctuation9 right after the keyword leaves GetBlock unset and leaves
                // GetterRegion with the end of its start region; otherwise a body is parsed.
                if (Unit.NextToken.Equals(Token2.Punctuation9))
                {
                    bool ad = Unit.Step(Token2.Punctuation9);
                }
                else
                {
                    BlockParser f = new BlockParser(member, Unit);
                    // Operator10 followed by Operator12 selects the expression-body form, which
                    // ParseExpressionBody reads into the block as one statement. Any other token
                    // goes to ParseBlock.
                    if (Unit.NextToken.Equals(Token2.Operator10) 
                                && Unit.LookUpToken(1).Equals(Token2.Operator12))
                    {
                        ParseExpressionBody(member, f, member.Region.Clone());
                    }
                    else
                    {
                        f.ParseBlock(member.Region.Clone());
                    }
                    member.GetBlock = f;
                    // Moves the getter region's end to the end of the parsed body, so the region
                    // spans from the attributes or keyword through the body.
                    member.GetterRegion.EndLine = f.Region.EndLine;
                    member.GetterRegion.EndColumn = f.Region.EndColumn;
                    member.GetterRegion.EndOffset = f.Region.EndOffset;
                }
            }
            // The region and attributes are read afresh for the set slot. Attributes found here
            // also go into the property's own Attributes collection, not into a setter-specific
            // one.
            c = Unit.NextToken.Region;
            if (Unit.NextToken.Equals(Token2.Punctuation4))
            {
                TalreLio.CodeObjectModel.Reflection.AttributeSectionCollection g = Unit.ParseAttributes(this);
                if ((!parseOnly))
                {
                    member.Attributes.AddRange(g);
                }
            }
            e = Unit.NextToken.Region;
            member.SetModifiers = Unit.ParseModifier(e);
            if (Unit.NextToken.Equals(Token2.ContextualSet))
            {
                member.SetterRegion = c.Clone();
                // if two sets were declared an error will be thrown in the parser
                b = true;
                bool bn = Unit.Step(Token2.ContextualSet);
                BlockParser h = default(BlockParser);
                if (Unit.NextToken.Equals(Token2.Punctuation9))
                {
                    bool bq = Unit.Step(Token2.Punctuation9);
                }
                else
                {
                    h = new BlockParser(member, Unit);
                    if (Unit.NextToken.Equals(Token2.Operator10) 
                                && Unit.LookUpToken(1).Equals(Token2.Operator12))
                    {
                        ParseExpressionBody(member, h, member.Region.Clone());
                    }
                    else
                    {
                        h.ParseBlock(member.Region.Clone());
                    }
                    member.SetBlock = h;
                    member.SetterRegion.EndLine = h.Region.EndLine;
                    member.SetterRegion.EndColumn = h.Region.EndColumn;
                    member.SetterRegion.EndOffset = h.Region.EndOffset;
                }
                // h stays default for a setter ending in Punctuation9, so only a setter with a
                // block or expression body reaches the value variable below.
                if ((h != default(BlockParser)))
                {
                    if ((h.Statements.Count > 0))
                    {
                        // Models the implicit setter parameter as a variable named value, typed
                        // with a clone of the property's return type (or null when there is none)
                        // and tied to the first statement of the setter body. An empty block has
                        // no statements and gets no such variable. An expression-bodied setter
                        // always has the one statement that ParseExpressionBody adds.
                        TalreLio.CodeObjectModel.Reflection.IReturnType i = (member.ReturnType != null) ? (TalreLio.CodeObjectModel.Reflection.IReturnType)(member.ReturnType).Clone() : null;
                        VariableDeclaration3 j = new VariableDeclaration3(Unit, member, i, h.Statements[0], false);
                        j.FullyQualifiedName = "value";
                        j.DeclarationIdentifier.Name = "value";
                        // Both regions are cleared because the variable has no text of its own in
                        // the source.
                        j.DeclarationIdentifier.Region = null;
                        j.Region = null;
                    }
                }
            }
            // The third slot accepts a get after a set. If the first slot already read a get, a
            // get here throws ParserException. A set in this position is not consumed by this
            // method.
            c = Unit.NextToken.Region;
            if (Unit.NextToken.Equals(Token2.Punctuation4))
            {
                TalreLio.CodeObjectModel.Reflection.AttributeSectionCollection k = Unit.ParseAttributes(this);
                if ((!parseOnly))
                {
                    member.Attributes.AddRange(k);
                }
            }
            e = Unit.NextToken.Region;
            // Unlike the first slot, these modifiers go into GetModifiers only when a get follows.
            var dm = Unit.ParseModifier(e);
            if (Unit.NextToken.Equals(Token2.ContextualGet))
            {
                member.GetModifiers = dm;
                member.GetterRegion = c.Clone();
                if ((a == true))
                {
                    throw new ParserException("error: two \'get\' keywords are not allowed", Unit);
                }
                a = true;
                bool dn = Unit.Step(Token2.ContextualGet);
                if (Unit.NextToken.Equals(Token2.Punctuation9))
                {
                    bool dq = Unit.Step(Token2.Punctuation9);
                }
                else
                {
                    BlockParser l = new BlockParser(member, Unit);
                    if (Unit.NextToken.Equals(Token2.Operator10) 
                                && Unit.LookUpToken(1).Equals(Token2.Operator12))
                    {
                        ParseExpressionBody(member, l, member.Region.Clone());
                    }
                    else
                    {
                        l.ParseBlock(member.Region.Clone());
                    }
                    member.GetBlock = l;
                    member.GetterRegion.EndLine = l.Region.EndLine;
                    member.GetterRegion.EndColumn = l.Region.EndColumn;
                    member.GetterRegion.EndOffset = l.Region.EndOffset;
                }
            }
            // When both flags are true the result is 4. The checks that follow are reached only
            // when at least one flag is false.
            if (b)
            {
                // read-write property
                if (a)
                {
                    return 4;
                }
            }
            if (b)
            {
                // write only property
                return 2;
            }
            if (a)
            {
                // read only property
                return 1;
            }
            return 0;
        }
        
        /// <summary>
        /// Fills in the class's own identity: attributes, modifiers, the Keyword47 token, the name
        /// and optional type parameters. It must run before ParseClassBody, which reads
        /// FullyQualifiedName.
        /// </summary>
        internal void ParseClassHeader()
        {
            TalreLio.CodeObjectModel.Reflection.AttributeSectionCollection a;
            if (Unit.NextToken.Equals(Token2.Punctuation4))
            {
                a = Unit.ParseAttributes(this);
                // A null or empty attribute result adds nothing.
                if ((a != default(TalreLio.CodeObjectModel.Reflection.AttributeSectionCollection)))
                {
                    if ((a.Count > 0))
                    {
                        Attributes.AddRange(a);
                    }
                }
            }
            TalreLio.CodeObjectModel.Reflection.MemberModifiers b = 0;
            // ModifiersRegion is set only when it is still null, so an earlier value is kept. The
            // parsed modifiers are OR-ed into both the helper's modifiers field and the
            // declaration's Modifiers, so earlier bits are never cleared.
            if ((CurrentDeclaration.ModifiersRegion == null))
            {
                CurrentDeclaration.ModifiersRegion = Unit.NextToken.Region;
            }
            modifiers = (modifiers | Unit.ParseModifier(ref b, CurrentDeclaration.ModifiersRegion));
            CurrentDeclaration.Modifiers = (CurrentDeclaration.Modifiers | b);
            bool v = Unit.Step(Token2.Keyword47);
            TalreLio.CodeObjectModel.Reflection.IRegion c = Unit.NextToken.Region;
            string d = string.Empty;
            // An identifier token holds the name in Value. Any other token type, such as a keyword
            // token, supplies its OriginalValue text instead.
            int e = Unit.NextToken.Type;
            if (e == IdentifierTokenType)
            {
                d = ((string)(Unit.NextToken.Value));
            }
            else
            {
                d = Unit.NextToken.OriginalValue;
            }
            // The region c was captured before Step, so the identifier points at the name token
            // itself.
            FullyQualifiedName = Unit.PrepareTypeFullName(this, d);
            CurrentDeclaration.DeclarationIdentifier = IdentifierFactory.CreateIdentifier(d, c, this, TalreLio.CodeObjectModel.Reflection.IdentifierType.Class);
            // Consumes the name token without checking its type, so whatever token sits in this
            // position is taken as the name.
            Unit.Step();
            if (Unit.NextToken.Equals(Token2.Operator11))
            {
                Unit.ParseTypeParameters(this, CurrentDeclaration.NamespaceDeclaration);
            }
        }
        
        /// <summary>
        /// Reads everything after the header, up to and including the closing Punctuation1 and an
        /// optional trailing Punctuation9.
        /// </summary>
        internal void ParseClassBody()
        {
            // The declaration is added to Declarations before any member parsing, so it is already
            // listed if a member throws ParserException.
            Declarations.Add(CurrentDeclaration);
            if (Unit.NextToken.Equals(Token2.Punctuation8))
            {
                // inherites
                ParseInheritance();
            }
            if (Unit.NextToken.Equals(Token2.ContextualWhere))
            {
                Unit.ParseGenericConstraints(this);
            }
            // The comparison ignores case. With RootNamespace App, a class named
            // app.my.myapplication also matches and gets WindowsFormsApplicationBase as an extra
            // base next to the System.Object added by the constructor.
            if (string.Compare(FullyQualifiedName, CurrentDeclaration.ProjectFile.Project.RootNamespace + ".My.MyApplication", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                // This is an Application Class
                CurrentDeclaration.BaseTypes.Add(new ReturnTypeParser("Microsoft.VisualBasic.ApplicationServices.WindowsFormsApplicationBase"));
                BaseTypeList.Add(new ReturnTypeParser("Microsoft.VisualBasic.ApplicationServices.WindowsFormsApplicationBase"));
            }
            // TypeBodyStartRegion is the region of the opening token, recorded before Step moves
            // past it.
            CurrentDeclaration.TypeBodyStartRegion = Unit.NextToken.Region;
            bool p = Unit.Step(Token2.Punctuation0);
            // Members are read until Punctuation1. A token of type EndOfFileTokenType also ends
            // the loop, so an unclosed body stops at the end of input.
            while ((!Unit.NextToken.Equals(Token2.Punctuation1)))
            {
                int a = Unit.NextToken.Type;
                if (a == EndOfFileTokenType)
                {
                    break;
                }
                ParseTypeMember(Unit, this, CurrentDeclaration.NamespaceDeclaration);
            }
            // The declaration's region ends at the closing token, or at the end-of-file token when
            // the loop stopped there. This is done before Step moves past that token.
            Unit.NextToken.UpdateEndOfRegion(CurrentDeclaration.Region);
            bool aa = Unit.Step(Token2.Punctuation1);
            if (Unit.NextToken.Equals(Token2.Punctuation9))
            {
                bool ad = Unit.Step(Token2.Punctuation9);
            }
        }
        
        /// <summary>
        /// Parses members until end of file, a closing token, or until Operator11 is directly
        /// followed by Operator3.
        /// It then resets the reader to that token's start, so the caller reads it again from the
        /// beginning. At end of file nothing is reset.
        /// </summary>
        public static void SkipUntilMember(TalreLio.CodeObjectModel.Reflection.ICompilationUnit a, TalreLio.CodeObjectModel.Reflection.IClassInterface b, TalreLio.CodeObjectModel.Reflection.INamespaceDeclaration c)
        {
            TalreLio.CodeObjectModel.Reflection.IRegion d;
            int e = a.NextToken.Type;
            while ((e != EndOfFileTokenType) 
                        && (!a.NextToken.Equals(Token2.Operator11) 
                        || !a.LookUpToken(1).Equals(Token2.Operator3)))
            {
                if (a.NextToken.Equals(Token2.Punctuation1))
                {
                    break;
                }
                // Reuses ParseTypeMember, so every member passed over here is still registered on
                // b and in the unit's tables.
                ParseTypeMember(a, b, c);
                e = a.NextToken.Type;
            }
            int f = a.NextToken.Type;
            if (f != EndOfFileTokenType)
            {
                d = a.NextToken.Region;
                a.Analyzer.SetReaderPoint(d.StartLine, d.StartColumn, d.StartOffset);
            }
        }
        
        /// <summary>
        /// Reads the base list after Punctuation8. Unit.Inheritance fills the identifier
        /// collections in a and returns the base return types. Each collection is marked NULLABLE,
        /// its last item also gets the DataType flag, and its parent becomes this class before the
        /// collections are stored.
        /// </summary>
        private void ParseInheritance()
        {
            bool e = Unit.Step(Token2.Punctuation8);
            // The base-list region starts at the first token after Punctuation8.
            CurrentDeclaration.BaseTypesDeclarationRegion = Unit.NextToken.Region;
            TalreLio.CodeObjectModel.Reflection.IdentifierCollectionList a = new TalreLio.CodeObjectModel.Reflection.IdentifierCollectionList();
            TalreLio.CodeObjectModel.Reflection.ReturnTypeCollection b = Unit.Inheritance(CurrentDeclaration, a);
            int c = 0;
            while ((c < a.Count))
            {
                TalreLio.CodeObjectModel.Reflection.IdentifierCollection d = a[c];
                d.SetIdentifierType(TalreLio.CodeObjectModel.Reflection.IdentifierType.NULLABLE);
                if ((d.LastItem != null))
                {
                    d.LastItem.Type = (d.LastItem.Type | TalreLio.CodeObjectModel.Reflection.IdentifierType.DataType);
                }
                d.SetIdentifierParent(this);
                c = (c + 1);
            }
            CurrentDeclaration.BaseIdentifiers.AddRange(a);
            AddBaseTypes(b);
            Unit.CurrentToken.UpdateEndOfRegion(CurrentDeclaration.BaseTypesDeclarationRegion);
        }
        
        /// <summary>
        /// Parses one member of type b and registers it. The kind is chosen in three stages. First
        /// a keyword switch handles nested types, constants, events and conversion operators. Next
        /// come destructor, constructor and identifier-led method detection. Last, when d is still
        /// false, a type name is parsed and the token after it decides the kind. On Punctuation1
        /// the method returns at once without consuming the token.
        /// </summary>
        internal static void ParseTypeMember(TalreLio.CodeObjectModel.Reflection.ICompilationUnit a, TalreLio.CodeObjectModel.Reflection.IClassInterface b, TalreLio.CodeObjectModel.Reflection.INamespaceDeclaration c)
        {
            if (a.NextToken.Equals(Token2.Punctuation1))
            {
                return;
            }
            bool d = false;
            // e is the member's start, taken before the attributes; g, taken after them, marks
            // where the modifiers begin. f stays null when there are no attributes.
            TalreLio.CodeObjectModel.Reflection.IRegion e = a.NextToken.Region;
            TalreLio.CodeObjectModel.Reflection.AttributeSectionCollection f = null;
            if (a.NextToken.Equals(Token2.Punctuation4))
            {
                f = a.ParseAttributes(b);
            }
            TalreLio.CodeObjectModel.Reflection.IRegion g = a.NextToken.Region;
            TalreLio.CodeObjectModel.Reflection.MemberModifiers h;
            int i;

            h = a.ParseModifier(g);
            // With no access modifier the member defaults to Private. For example, Static alone
            // becomes Static | Private, while Protected | Internal is left as it is.
            if (((h & TalreLio.CodeObjectModel.Reflection.MemberModifiers.Public) != TalreLio.CodeObjectModel.Reflection.MemberModifiers.Public) 
                        && ((h & TalreLio.CodeObjectModel.Reflection.MemberModifiers.Internal) != TalreLio.CodeObjectModel.Reflection.MemberModifiers.Internal) 
                        && ((h & TalreLio.CodeObjectModel.Reflection.MemberModifiers.Protected) != TalreLio.CodeObjectModel.Reflection.MemberModifiers.Protected) 
                        && ((h & TalreLio.CodeObjectModel.Reflection.MemberModifiers.Private) != TalreLio.CodeObjectModel.Reflection.MemberModifiers.Private))
            {
                // default modifier
                h = (h | TalreLio.CodeObjectModel.Reflection.MemberModifiers.Private);
            }
            bool keywordHandled = false;
            int ah = a.NextToken.Type;
            if (ah == KeywordTokenType)
            {
                // Keyword value 52 and Keyword57 bypass the switch. keywordHandled stays false, so
                // the checks below handle them.
                if (((int)a.NextToken.Value != 52))
                {
                    if ((a.NextToken.Equals(Token2.Keyword57) != true))
                    {
                        keywordHandled = true;
                        d = true;
                        i = ((int)(a.NextToken.Value));
                        switch (i)
                        {
                            case 37:
                                // enum
                                EnumDeclaration2 q = TypeDeclarationFactory.CreateEnum(e, c, b, a, f, h, g);
                                b.InnerEnums.Add(q);
                                b.InnerTypeMembers.Add(q);
                                // Only enums here and delegates below are also added to
                                // a.TypesTable; the struct, class and interface cases are not.
                                a.TypesTable.Add(q);
                                break;
                            case 43:
                                // struct
                                StructDeclaration2 o = TypeDeclarationFactory.CreateInterface(e, c, b, a, f, h, g);
                                b.InnerStructs.Add(o);
                                b.InnerTypeMembers.Add(o);
                                break;
                            case 47:
                                // class
                                ClassDeclaration2 n = TypeDeclarationFactory.CreateClass(e, c, b, a, f, h, g);
                                b.InnerClasses.Add(n);
                                b.InnerTypeMembers.Add(n);
                                break;
                            case 48:
                                // interface
                                InterfaceDeclaration p = TypeDeclarationFactory.CreateStruct(e, c, b, a, f, h, g);
                                b.InnerClasses.Add(p);
                                b.InnerTypeMembers.Add(p);
                                break;
                            case 49:
                                // delegate
                                DelegateParser r = TypeDeclarationFactory.CreateDelegate(e, c, b, a, f, h, g);
                                b.InnerDelegates.Add(r);
                                b.InnerTypeMembers.Add(r);
                                a.TypesTable.Add(r);
                                break;
                            case 60:
                                // constant
                                FieldDeclaration j = new FieldDeclaration(a, e, b, f, h, g);
                                b.Constants.Add(j);
                                b.InnerMembers.Add(j);
                                a.TypeMembersTable.Add(j);
                                // Constants, events and operators are registered before they
                                // parse, so each is already listed on b and in the unit's table
                                // while its own parsing runs.
                                j.ParseDeclaration();
                                break;
                            case 61:
                                // event
                                EventMember k = new EventMember(a, e, b, f, h, g);
                                b.Events.Add(k);
                                b.InnerMembers.Add(k);
                                a.TypeMembersTable.Add(k);
                                k.ParseEvent();
                                break;
                            case 54:
                                // implicit operator
                                OperatorDeclaration2 l = new OperatorDeclaration2(a, e, b, f, h, g, TalreLio.CodeObjectModel.Reflection.OperatorConversion.Implicit);
                                b.Operators.Add(l);
                                b.InnerMembers.Add(l);
                                a.TypeMembersTable.Add(l);
                                l.ParseImplicitOrExplicitOperator();
                                break;
                            case 53:
                                // explicit operator
                                OperatorDeclaration2 m = new OperatorDeclaration2(a, e, b, f, h, g, TalreLio.CodeObjectModel.Reflection.OperatorConversion.Explicit);
                                b.Operators.Add(m);
                                b.InnerMembers.Add(m);
                                a.TypeMembersTable.Add(m);
                                m.ParseImplicitOrExplicitOperator();
                                break;
                            default:
                                // A keyword that names a type does not start a member kind of its
                                // own. d is cleared, and the type-name path below parses it as the
                                // start of a field, property, method, indexer or operator. Any
                                // other keyword throws.
                                if ((a.Analyzer.Keywords.IsType(i) == true))
                                {
                                    d = false;
                                    break;
                                }
                                throw new ParserException("error: class member expected", a);
                        }
                    }
                }
            }
            if (!keywordHandled)
            {
                // global followed by Operator35 begins a qualified type name, so it goes to
                // type-name parsing.
                if ((a.NextToken.Equals(Token2.ContextualGlobal) == true) 
                            && (a.LookUpToken(1).Equals(Token2.Operator35) == true))
                {
                    // global:: qualified type
                    d = false;
                }
                else if ((a.NextToken.Equals(Token2.Operator9) == true))
                {
                    d = true;
                    DestructorDeclaration s = new DestructorDeclaration(a, e, b, f, h);
                    b.Methods.Add(s);
                    b.InnerMembers.Add(s);
                    a.TypeMembersTable.Add(s);
                    s.ParseDestructor();
                }
                else
                {
                    int ai = a.NextToken.Type;
                    // Only an identifier directly followed by Punctuation2 is handled here. An
                    // identifier followed by anything else leaves d false and is read as a type
                    // name below.
                    if (ai == IdentifierTokenType)
                    {
                        if ((a.LookUpToken(1).Equals(Token2.Punctuation2) == true))
                        {
                            d = true;
                            // An ordinal, case-sensitive match with the containing type's
                            // DisplayName makes a constructor. Any other name becomes a method
                            // read by ParseHeader.
                            if (string.Compare(a.NextToken.Value.ToString(), b.DisplayName, System.StringComparison.Ordinal) == 0)
                            {
                                ConstructorDeclaration t = new ConstructorDeclaration(e, b, a, f, h, g);
                                b.Methods.Add(t);
                                b.InnerMembers.Add(t);
                                a.TypeMembersTable.Add(t);
                                t.ParseConstructor();
                            }
                            else
                            {
                                MethodDeclaration u = new MethodDeclaration(a, e, b, f, h, g);
                                b.Methods.Add(u);
                                b.InnerMembers.Add(u);
                                a.TypeMembersTable.Add(u);
                                u.ParseHeader();
                            }
                        }
                    }
                }
            }
            // Type-name path: v is parsed first, then the next token decides the member. Keyword0
            // or Punctuation4 right after the type means an indexer without a preceding name, and
            // this is checked before ResolveOuterTypeName reads one.
            if ((d == false))
            {
                TalreLio.CodeObjectModel.Reflection.IReturnType v = new ReturnTypeParser();
                ((ReturnTypeParser)(v)).ParseTypeName(a);
                if ((a.NextToken.Equals(Token2.Keyword55) == true))
                {
                    // operator
                    OperatorDeclaration2 w = new OperatorDeclaration2(a, e, b, f, h, g, v);
                    b.Operators.Add(w);
                    b.InnerMembers.Add(w);
                    a.TypeMembersTable.Add(w);
                    w.ParseOperatorName();
                    return;
                }
                if ((a.NextToken.Equals(Token2.Keyword0) 
                            || a.NextToken.Equals(Token2.Punctuation4)))
                {
                    // indexer
                    PropertyIndexer x = new PropertyIndexer(a, e, b, f, h, g, v);
                    b.Indexers.Add(x);
                    b.InnerMembers.Add(x);
                    a.TypeMembersTable.Add(x);
                    x.ParseIndexer();
                    return;
                }
                TalreLio.CodeObjectModel.Reflection.IdentifierCollection y = new TalreLio.CodeObjectModel.Reflection.IdentifierCollection();
                TalreLio.CodeObjectModel.Reflection.ClassBaseCollection z = new TalreLio.CodeObjectModel.Reflection.ClassBaseCollection();
                TalreLio.CodeObjectModel.Reflection.IReturnType aa = null;
                // The cast requires a to be a CSharpParser; any other ICompilationUnit throws
                // InvalidCastException. ResolveOuterTypeName returns the member name and fills y,
                // aa and z through its parameters.
                string ab = ((CSharpParser)a).ResolveOuterTypeName(y, b, out aa, z, c);
                if ((y.LastItem != null))
                {
                    // The last identifier's type is overwritten with Class, replacing any flags
                    // set during resolution.
                    y.LastItem.Type = TalreLio.CodeObjectModel.Reflection.IdentifierType.Class;
                }
                // A Fixed member followed by Punctuation4 is read as a field here, before the
                // indexer check below could take that same token.
                if (((h & TalreLio.CodeObjectModel.Reflection.MemberModifiers.Fixed) 
                            == TalreLio.CodeObjectModel.Reflection.MemberModifiers.Fixed))
                {
                    if ((a.NextToken.Equals(Token2.Punctuation4) == true))
                    {
                        ParsedField ac = new ParsedField(a, e, b, f, h, g, v, ab.ToString(), y);
                        b.Fields.Add(ac);
                        b.InnerMembers.Add(ac);
                        a.TypeMembersTable.Add(ac);
                        ac.Parse();
                        return;
                    }
                }
                // This indexer carries the resolved identifiers y and aa and is used when a name
                // came before Keyword0 or Punctuation4.
                if ((a.NextToken.Equals(Token2.Keyword0) || a.NextToken.Equals(Token2.Punctuation4)))
                {
                    PropertyIndexer ad = new PropertyIndexer(a, e, b, f, h, g, v, y, aa);
                    b.Indexers.Add(ad);
                    b.InnerMembers.Add(ad);
                    a.TypeMembersTable.Add(ad);
                    ad.ParseIndexer();
                    return;
                }
                // Punctuation2 or Operator11 after the name selects a method. Unlike the other
                // members, the method parses its signature before it is registered, so the partial
                // check can see whether it has a Block.
                if ((a.NextToken.Equals(Token2.Punctuation2) || a.NextToken.Equals(Token2.Operator11)))
                {
                    MethodDeclaration ae = new MethodDeclaration(a, e, b, f, h, g, v, ab.ToString(), y, aa, z);
                    ae.ParseSignature();
                    // A partial method without a body goes only into PartialMethodDeclarations,
                    // not into Methods, InnerMembers or TypeMembersTable. A partial method with a
                    // body is registered like any other method.
                    if ((ae.IsPartial == true))
                    {
                        if ((ae.Block == null))
                        {
                            b.PartialMethodDeclarations.Add(ae);
                            return;
                        }
                    }
                    b.Methods.Add(ae);
                    b.InnerMembers.Add(ae);
                    a.TypeMembersTable.Add(ae);
                    return;
                }
                // The Operator10-then-Operator12 pair is tested before the field check below,
                // which accepts Operator10 alone, so the pair yields a property rather than a
                // field.
                if ((a.NextToken.Equals(Token2.Punctuation0) 
                            || (a.NextToken.Equals(Token2.Operator10) 
                            && a.LookUpToken(1).Equals(Token2.Operator12))))
                {
                    PropertyDeclaration af = new PropertyDeclaration(a, e, b, f, h, g, v, ab.ToString(), y, aa);
                    b.Properties.Add(af);
                    b.InnerMembers.Add(af);
                    a.TypeMembersTable.Add(af);
                    af.Parse();
                    return;
                }
                if ((a.NextToken.Equals(Token2.Punctuation7) 
                            || (a.NextToken.Equals(Token2.Punctuation9) 
                            || a.NextToken.Equals(Token2.Operator10))))
                {
                    ParsedField ag = new ParsedField(a, e, b, f, h, g, v, ab.ToString(), y);
                    b.Fields.Add(ag);
                    b.InnerMembers.Add(ag);
                    a.TypeMembersTable.Add(ag);
                    ag.Parse();
                    return;
                }
                // Any token after the name that none of the checks recognise ends parsing with
                // ParserException.
                throw new ParserException("error: \'(\', \'{\', \'this\' or \',\' expected", a);
            }
        }
        
        /// <summary>
        /// Reads an expression body into block b as a single ParsedStatement owned by member a. The
        /// statement holds one ExpressionNode3 unless Punctuation9 follows at once, in which case
        /// it has no expressions. Both the statement's region and region c are extended to the
        /// Punctuation9 token before it is consumed.
        /// </summary>
        private void ParseExpressionBody(TalreLio.CodeObjectModel.Reflection.IMember a, BlockParser b, TalreLio.CodeObjectModel.Reflection.IRegion c)
        {
            bool f = Unit.Step(Token2.Operator10);
            bool g = Unit.Step(Token2.Operator12);
            ParsedStatement d = new ParsedStatement(a, Unit, null);
            if ((Unit.NextToken.Equals(Token2.Punctuation9) != true))
            {
                ExpressionNode3 e = new ExpressionNode3(Unit, d);
                e.ParseBlock();
                d.Expressions.Add(e);
            }
            Unit.NextToken.UpdateEndOfRegion(d.Region);
            Unit.NextToken.UpdateEndOfRegion(c);
            bool n = Unit.Step(Token2.Punctuation9);
            // The statement is added even when it has no expressions, which is what gives an
            // expression-bodied setter the first statement that Accessors uses for the value
            // variable.
            b.Statements.Add(d);
        }
    }
}
