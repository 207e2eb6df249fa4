/*
 * Parses an interface declaration from the token stream held by Parser2 and stores its header,
 * base interfaces and members on the inherited type-declaration state. ParseTypeHeader must run
 * first, reading attributes, modifiers, the name and any type parameters.
 * ParseInterfaceDeclaration then registers the type, reads bases and constraints, and calls
 * ParseInterfaceMember repeatedly until the closing token. Each member is classified by the tokens
 * after its return type and registered before its own parser runs. Accessors parses the get, set
 * or init list of a property-like member and returns a code for which accessors it found.
 */
using TalreLio.CodeObjectModel.Reflection;

namespace Parsing
{
    /// <content>language structure analysis methods, and interfaces</content>
    internal sealed class InterfaceDeclaration3 : TypeDeclarationBase
    {
        /// <summary>
        /// Keyword token values compared with NextToken.Value: ParseBaseInterfaces accepts only the
        /// first two as a keyword base, and ParseInterfaceMember lets the skipped value fall
        /// through to return-type parsing while the event value starts an event.
        /// </summary>
        private const int StringKeyword = 50;
        private const int DynamicKeyword = 51;
        private const int SkippedKeyword = 52;
        private const int EventKeyword = 61;

        public InterfaceDeclaration3(IRegion region, INamespaceDeclaration namespaceDeclaration, IType parent, ICompilationUnit compilationUnit, AttributeSectionCollection attributes, MemberModifiers modifiers, IRegion modifiersRegion)
            : base(region, namespaceDeclaration, parent, compilationUnit, attributes, modifiers, modifiersRegion)
        {
            // The constructor gives every interface its one object base entry, ahead of the
            // declared bases that ParseInterfaceDeclaration adds.
            TypeDeclaration.BaseTypes.Add(new ParsedReturnType("System.Object"));
            Interfaces.Add(new ParsedReturnType("System.Object"));
        }

        public override ClassType ClassType
        {
            get
            {
                return ClassType.Interface;
            }
        }

        /// <summary>
        /// Reads up to three accessor slots in a fixed order: get, then set or init, then a second
        /// get, so a getter written after the setter is still found. Each slot may start with
        /// attributes, which are added to the member only when parseOnly is false, and modifiers.
        /// Returns 4 when both get and set were seen, 2 for set only, 1 for get only and 0 for
        /// none. For "{ set; get; }" the first slot finds no get, the second takes set, the third
        /// takes get, and the result is 4.
        /// </summary>
        public override int Accessors(IPropertyBase member, bool parseOnly)
        {
            bool getKeywordExist = false;
            bool setKeywordExist = false;
            // Captured before attributes and modifiers, so an accessor's region starts at its
            // first attribute or modifier rather than at its keyword.
            IRegion beforeModifier = Parser2.NextToken.Region;
            IRegion modifiersRegion;

            if (Parser2.NextToken.Equals(TokenKinds.Arrow))
            {
                AttributeSectionCollection attributes = Parser2.ParseAttributes(this);

                if (parseOnly == false)
                {
                    member.Attributes.AddRange(attributes);
                }
            }

            modifiersRegion = Parser2.NextToken.Region;

            // GetModifiers is assigned even when no get follows; the third slot overwrites it if a
            // later get is found.
            member.GetModifiers = Parser2.ParseModifier(modifiersRegion);

            if (Parser2.NextToken.Equals(TokenKinds.Get))
            {
                member.GetterRegion = beforeModifier.Clone();
                getKeywordExist = true;
                Parser2.Step(TokenKinds.Get);

                // A semicolon straight after the keyword means there is no body: the getter region
                // is extended to the semicolon and GetBlock stays unset.
                if (Parser2.NextToken.Equals(TokenKinds.Semicolon))
                {
                    Parser2.NextToken.UpdateEndOfRegion(member.GetterRegion);
                    Parser2.Step(TokenKinds.Semicolon);
                }
                else
                {
                    CSharpMethodBlock scope = new CSharpMethodBlock(member, Parser2);

                    // A Plus token followed by CloseAngle selects the single-expression form
                    // handled by ParseExpressionBody; anything else is parsed as a block. Both
                    // forms receive a clone of the member region, not the region itself.
                    if (Parser2.NextToken.Equals(TokenKinds.Plus) && Parser2.LookUpToken(1).Equals(TokenKinds.CloseAngle))
                    {
                        ParseExpressionBody(member, scope, member.Region.Clone());
                    }
                    else
                    {
                        scope.Parse(member.Region.Clone());
                    }

                    member.GetBlock = scope;
                    // The getter region's end is copied from the parsed block, so the region runs
                    // from before its modifiers to the end of the body.
                    member.GetterRegion.EndLine = scope.Region.EndLine;
                    member.GetterRegion.EndColumn = scope.Region.EndColumn;
                    member.GetterRegion.EndOffset = scope.Region.EndOffset;
                }
            }

            // Captured again so the setter slot's region starts at whatever token follows the
            // getter.
            beforeModifier = Parser2.NextToken.Region;

            if (Parser2.NextToken.Equals(TokenKinds.Arrow))
            {
                AttributeSectionCollection attributes = Parser2.ParseAttributes(this);

                if (parseOnly == false)
                {
                    member.Attributes.AddRange(attributes);
                }
            }

            modifiersRegion = Parser2.NextToken.Region;

            member.SetModifiers = Parser2.ParseModifier(modifiersRegion);

            // The slot accepts either the Set token or a token whose original text is "init", and
            // both are stored in the same SetterRegion and SetBlock. The plain Step() is used
            // because either token may be current.
            if (Parser2.NextToken.Equals(TokenKinds.Set) || Token4.AreEqual(Parser2.NextToken.OriginalValue, "init"))
            {
                member.SetterRegion = beforeModifier.Clone();
                setKeywordExist = true;
                Parser2.Step();

                CSharpMethodBlock scope = null;

                if (Parser2.NextToken.Equals(TokenKinds.Semicolon))
                {
                    Parser2.NextToken.UpdateEndOfRegion(member.SetterRegion);
                    Parser2.Step(TokenKinds.Semicolon);
                }
                else
                {
                    scope = new CSharpMethodBlock(member, Parser2);

                    if (Parser2.NextToken.Equals(TokenKinds.Plus) && Parser2.LookUpToken(1).Equals(TokenKinds.CloseAngle))
                    {
                        ParseExpressionBody(member, scope, member.Region.Clone());
                    }
                    else
                    {
                        scope.Parse(member.Region.Clone());
                    }

                    member.SetBlock = scope;
                    member.SetterRegion.EndLine = scope.Region.EndLine;
                    member.SetterRegion.EndColumn = scope.Region.EndColumn;
                    member.SetterRegion.EndOffset = scope.Region.EndOffset;
                }

                // When the setter body has at least one statement, a variable named "value" is
                // built against the first statement. Its type is a clone of the member's return
                // type, or null if there is none. Both of its regions are set to null, so it
                // carries no source position.
                if (scope != null)
                {
                    if (scope.Statements.Count > 0)
                    {
                        IReturnType valueReturnType = null;

                        if (member.ReturnType != null)
                        {
                            valueReturnType = (IReturnType) SingletonHolder0012.Clone(member.ReturnType);
                        }

                        VariableDeclaration decl = new VariableDeclaration(Parser2, member, valueReturnType, scope.Statements[0], false);

                        decl.FullyQualifiedName = "value";
                        decl.DeclarationIdentifier.Name = "value";
                        ((IScope) decl.DeclarationIdentifier).Region = null;
                        decl.Region = null;
                    }
                }
            }

            beforeModifier = Parser2.NextToken.Region;

            if (Parser2.NextToken.Equals(TokenKinds.Arrow))
            {
                AttributeSectionCollection attributes = Parser2.ParseAttributes(this);

                if (parseOnly == false)
                {
                    member.Attributes.AddRange(attributes);
                }
            }

            modifiersRegion = Parser2.NextToken.Region;

            // Modifiers for the third slot are held locally and assigned to GetModifiers only if a
            // get follows.
            MemberModifiers modifier = Parser2.ParseModifier(modifiersRegion);

            if (Parser2.NextToken.Equals(TokenKinds.Get))
            {
                member.GetModifiers = modifier;
                member.GetterRegion = beforeModifier.Clone();

                // A get in this slot after a get in the first slot is a duplicate and aborts
                // parsing with a ParserException.
                if (getKeywordExist == true)
                {
                    throw new ParserException("error: two 'get' keywords are not allowed", Parser2);
                }

                getKeywordExist = true;
                Parser2.Step(TokenKinds.Get);

                if (Parser2.NextToken.Equals(TokenKinds.Semicolon))
                {
                    Parser2.NextToken.UpdateEndOfRegion(member.GetterRegion);
                    Parser2.Step(TokenKinds.Semicolon);
                }
                else
                {
                    CSharpMethodBlock scope = new CSharpMethodBlock(member, Parser2);

                    if (Parser2.NextToken.Equals(TokenKinds.Plus) && Parser2.LookUpToken(1).Equals(TokenKinds.CloseAngle))
                    {
                        ParseExpressionBody(member, scope, member.Region.Clone());
                    }
                    else
                    {
                        scope.Parse(member.Region.Clone());
                    }

                    member.GetBlock = scope;

                    member.GetterRegion.EndLine = scope.Region.EndLine;
                    member.GetterRegion.EndColumn = scope.Region.EndColumn;
                    member.GetterRegion.EndOffset = scope.Region.EndOffset;
                }
            }

            if (setKeywordExist && getKeywordExist)
            {
                return 4;
            }
            else
            {
                if (setKeywordExist == true)
                {
                    return 2;
                }

                if (getKeywordExist == true)
                {
                    return 1;
                }

                return 0;
            }
        }

        #region interface members

        /// <summary>
        /// Consumes optional attributes, the modifiers, the Interface token, the name and an
        /// optional type-parameter list, leaving the cursor on the token after them. Attributes are
        /// added only when the returned collection is non-null and non-empty.
        /// </summary>
        internal void ParseTypeHeader()
        {
            IRegion fqn;
            string name;

            if (Parser2.NextToken.Equals(TokenKinds.Arrow))
            {
                AttributeSectionCollection attributes = Parser2.ParseAttributes(this);

                if (attributes != null)
                {
                    if (AttributeListUtil.Count(attributes) > 0)
                    {
                        Attributes.AddRange(attributes);
                    }
                }
            }

            MemberModifiers initialModifiers = MemberModifiers.None;

            // A modifiers region already set at construction is kept; otherwise it starts at the
            // current token.
            if (TypeDeclaration.ModifiersRegion == null)
            {
                TypeDeclaration.ModifiersRegion = Parser2.NextToken.Region;
            }

            // ParseModifier returns flags that are OR-ed into MemberModifiers and also fills
            // initialModifiers by ref, which is OR-ed into TypeDeclaration.Modifiers. Because both
            // use OR, flags that are already present stay set.
            MemberModifiers |= Parser2.ParseModifier(ref initialModifiers, TypeDeclaration.ModifiersRegion);

            TypeDeclaration.Modifiers |= initialModifiers;

            Parser2.Step(TokenKinds.Interface);

            // The name token's region is kept for the declaration identifier created below.
            fqn = Parser2.NextToken.Region;

            name = string.Empty;

            // The name comes from the token's Value when HasFlag reports flag 1 on its type, and
            // otherwise from its OriginalValue text.
            int tt = Parser2.NextToken.Type;

            if (Logger.HasFlag(ref tt, 1))
            {
                name = (string) Parser2.NextToken.Value;
            }
            else
            {
                name = Parser2.NextToken.OriginalValue;
            }

            FullyQualifiedName = Parser2.PrepareTypeFullName(this, name);

            ((IDeclarationIdentifier) TypeDeclaration).DeclarationIdentifier = IdentifierFactory2.Create(name, fqn, this, IdentifierType.Type);

            // The name token is consumed only after the identifier is built, because the code
            // above reads it as NextToken.
            Parser2.Step();

            if (Parser2.NextToken.Equals(TokenKinds.OpenAngle))
            {
                Parser2.ParseTypeParameters(this, TypeDeclaration.NamespaceDeclaration);
            }
        }

        /// <summary>
        /// Adds the type to DeclaredTypes first, then handles an optional Arrow2 base list and
        /// optional where constraints, then steps over the Keyword token. Members are read until
        /// EndOfStatement is next or HasFlag reports flag 15 on the next token's type. The type
        /// region's end is then set from the closing token, which is consumed together with an
        /// optional trailing semicolon.
        /// </summary>
        internal void ParseInterfaceDeclaration()
        {
            DeclaredTypes.Add(TypeDeclaration);

            if (Parser2.NextToken.Equals(TokenKinds.Arrow2) == true)
            {
                ParseBaseInterfaces();
            }

            if (Parser2.NextToken.Equals(TokenKinds.Where) == true)
            {
                Parser2.ParseGenericConstraints(this);
            }

            Parser2.Step(TokenKinds.Keyword);

            int tokenType = Parser2.NextToken.Type;

            // tokenType is reloaded after every member because HasFlag takes it by ref and the
            // cursor has moved on.
            while (Parser2.NextToken.Equals(TokenKinds.EndOfStatement) == false &&
            Logger.HasFlag(ref tokenType, 15) == false)
            {
                ParseInterfaceMember();
                tokenType = Parser2.NextToken.Type;
            }

            // The region end is taken while the closing token is still NextToken, before Step
            // consumes it.
            Parser2.NextToken.UpdateEndOfRegion(TypeDeclaration.Region);

            Parser2.Step(TokenKinds.EndOfStatement);

            if (Parser2.NextToken.Equals(TokenKinds.Semicolon) == true)
            {
                Parser2.Step(TokenKinds.Semicolon);
            }
        }

        /// <summary>
        /// Reads attributes and modifiers, then chooses the member kind. Events are recognised by
        /// keyword value before any return type. Every other member parses a return type and is
        /// classified by the tokens that follow: This or Arrow gives an indexer, and otherwise a
        /// possibly qualified name is parsed and checked for indexer, method, property and field
        /// shapes in that order. Each kind is added to its typed collection and to
        /// Parser2.TypeMembersTable; fields go to InnerMembers and all other kinds to MemberList.
        /// </summary>
        private void ParseInterfaceMember()
        {
            // Returning here consumes nothing, so a call made at the closing token leaves that
            // token for the caller's loop.
            if (Parser2.NextToken.Equals(TokenKinds.EndOfStatement) == true)
            {
                return;
            }

            IRegion beforeModifier = Parser2.NextToken.Region;
            // Defaults to an empty collection, so member constructors get a non-null collection
            // even when no attributes are written.
            AttributeSectionCollection attributes = new AttributeSectionCollection();

            if (Parser2.NextToken.Equals(TokenKinds.Arrow))
            {
                attributes = Parser2.ParseAttributes(this);
            }

            IRegion modifiersRegion = Parser2.NextToken.Region;
            MemberModifiers modifiers = Parser2.ParseModifier(modifiersRegion);

            //every interface member without an access modifier is 'Public'
            if (((modifiers & MemberModifiers.Public) != MemberModifiers.Public) && (modifiers & MemberModifiers.Private) != MemberModifiers.Private && (modifiers & MemberModifiers.Protected) != MemberModifiers.Protected && (modifiers & MemberModifiers.Internal) != MemberModifiers.Internal)
            {
                modifiers |= MemberModifiers.Public;
            }

            // A type-2 token is checked as a keyword. The skipped value falls through to
            // return-type parsing, the event value builds an EventDeclaration, and any other
            // keyword must pass Analyzer.Keywords.IsType or parsing fails. Tokens of other types
            // go straight to return-type parsing.
            if (Parser2.NextToken.Type == 2)
            {
                if ((int) Parser2.NextToken.Value != SkippedKeyword)
                {
                    int keyword = (int) Parser2.NextToken.Value;

                    if (keyword == EventKeyword)
                    {
                        EventDeclaration e = new EventDeclaration(Parser2, beforeModifier, this, attributes, modifiers, modifiersRegion);

                        Events.Add(e);
                        MemberList.Add(e);

                        // The event is registered in every table before e.Parse() consumes its
                        // tokens.
                        Parser2.TypeMembersTable.Add(e);
                        e.Parse();

                        return;
                    }

                    if (Parser2.Analyzer.Keywords.IsType(keyword) == false)
                    {
                        throw new ParserException("error: interface member expected", Parser2);
                    }
                }
            }

            // Every non-event member shares this parsed return type.
            IReturnType returnType = new ParsedReturnType();

            ((ParsedReturnType) returnType).Parse(Parser2);

            if (Parser2.NextToken.Equals(TokenKinds.This) || Parser2.NextToken.Equals(TokenKinds.Arrow))
            {
                IndexerDeclaration property0 = new IndexerDeclaration(
                  Parser2, beforeModifier, this, attributes, modifiers, modifiersRegion, returnType);

                Indexers.Add(property0);
                MemberList.Add(property0);
                Parser2.TypeMembersTable.Add(property0);

                property0.ParseAccessors();

                return;
            }

            IdentifierCollection typeFullName = new IdentifierCollection();
            IReturnType interfaceName = null;
            ClassBaseCollection typeParameters = new ClassBaseCollection();
            // ParseTypeName fills typeFullName, interfaceName and typeParameters and returns the
            // name text, which Queue.Convert turns into the name passed to the method, property
            // and field constructors.
            string fullName = ((CSharpCompilationUnitParser) Parser2).ParseTypeName(typeFullName, this, out interfaceName, typeParameters, TypeDeclaration.NamespaceDeclaration);

            typeFullName.LastItem.Type = IdentifierType.Type;

            if (Parser2.NextToken.Equals(TokenKinds.This) || Parser2.NextToken.Equals(TokenKinds.Arrow))
            {
                IndexerDeclaration property1 = new IndexerDeclaration(Parser2, beforeModifier, this, attributes, modifiers, modifiersRegion, returnType, typeFullName, interfaceName);

                Indexers.Add(property1);
                MemberList.Add(property1);
                Parser2.TypeMembersTable.Add(property1);
                property1.ParseAccessors();

                return;
            }

            if (Parser2.NextToken.Equals(TokenKinds.Identifier) || Parser2.NextToken.Equals(TokenKinds.OpenAngle))
            {
                EntryPointMethod method1 = new EntryPointMethod(
                    Parser2, beforeModifier, this, attributes, modifiers, modifiersRegion, returnType, Queue.Convert(fullName),
                    typeFullName, interfaceName, typeParameters);

                Methods.Add(method1);
                MemberList.Add(method1);
                Parser2.TypeMembersTable.Add(method1);
                method1.ParseAccessors();

                return;
            }

            // This check comes before the field check, so Plus followed by CloseAngle makes a
            // property, while a Plus followed by anything else falls to the field branch.
            if (Parser2.NextToken.Equals(TokenKinds.Keyword) || (Parser2.NextToken.Equals(TokenKinds.Plus) && Parser2.LookUpToken(1).Equals(TokenKinds.CloseAngle)))
            {
                PropertyParser property0 = new PropertyParser(Parser2, beforeModifier, this, attributes, modifiers, modifiersRegion, returnType, Queue.Convert(fullName), typeFullName, interfaceName);

                Properties.Add(property0);
                MemberList.Add(property0);
                Parser2.TypeMembersTable.Add(property0);
                property0.ParseAccessors();

                return;
            }

            // Fields are added to InnerMembers rather than MemberList, unlike every other member
            // kind here.
            if (Parser2.NextToken.Equals(TokenKinds.OpenBracket) || Parser2.NextToken.Equals(TokenKinds.Semicolon) || Parser2.NextToken.Equals(TokenKinds.Plus))
            {
                CSharpControlField field0 = new CSharpControlField(Parser2, beforeModifier, this, attributes, modifiers, modifiersRegion, returnType, Queue.Convert(fullName), typeFullName);

                Fields.Add(field0);
                InnerMembers.Add(field0);
                Parser2.TypeMembersTable.Add(field0);
                field0.Parse();

                return;
            }

            // Reached when the token after the name matches none of the indexer, method, property
            // or field shapes.
            throw new ParserException("error: '(', '{', 'this' or ',' expected", Parser2);
        }

        /// <summary>
        /// Runs when Arrow2 is next and records where the base list starts in
        /// BaseTypesDeclarationRegion. A keyword-type first token is accepted only if its value is
        /// StringKeyword or DynamicKeyword. It is then added to BaseTypes and Interfaces under its
        /// converted text as a single Class identifier. A Tilde followed by Keyword2 is stepped
        /// over. The remaining bases are read by Parser2.Inheritance.
        /// </summary>
        private void ParseBaseInterfaces()
        {
            Parser2.Step(TokenKinds.Arrow2);

            IRegion endRegion = Parser2.NextToken.Region;

            TypeDeclaration.BaseTypesDeclarationRegion = endRegion.Clone();

            IdentifierCollection heritanceTypeFQN;

            IdentifierCollectionList baseTypes;
            ReturnTypeCollection baseTypeParameters;

            int tokenType = Parser2.NextToken.Type;

            if (Logger.HasFlag(ref tokenType, 2))
            {
                if ((int) Parser2.NextToken.Value != StringKeyword)
                {
                    if ((int) Parser2.NextToken.Value != DynamicKeyword)
                    {
                        throw new ParserException("error: interface type expected", Parser2);
                    }
                }

                string token = Queue.Convert((object) Parser2.NextToken.Value);

                TypeDeclaration.BaseTypes.Add(new ParsedReturnType(token));
                Interfaces.Add(new ParsedReturnType(token));

                heritanceTypeFQN = new IdentifierCollection();
                heritanceTypeFQN.Add(IdentifierFactory.CreateIdentifier(token, token, endRegion, IdentifierType.Class, this));
                TypeDeclaration.BaseIdentifiers.Add(heritanceTypeFQN);

                Parser2.Step();

                // With no OpenBracket after the keyword base the method returns here, so the
                // Inheritance call and the region-end update below run only when more bases
                // follow.
                if (Parser2.NextToken.Equals(TokenKinds.OpenBracket) == false)
                {
                    return;
                }

                Parser2.Step(TokenKinds.OpenBracket);
            }
            else if (Parser2.NextToken.Equals(TokenKinds.Tilde))
            {
                if (Parser2.LookUpToken(1).Equals(TokenKinds.Keyword2))
                {
                    Parser2.Step(TokenKinds.Tilde);
                    Parser2.Step(TokenKinds.Keyword2);
                }
            }

            baseTypes = new IdentifierCollectionList();

            // Inheritance fills baseTypes with one identifier collection per base and returns
            // their type parameters, which are handed to Inheritance2.
            baseTypeParameters = Parser2.Inheritance(TypeDeclaration, baseTypes);

            for (int i = 0; i < baseTypes.Count; i++)
            {
                IdentifierCollection heritance = baseTypes[i];

                // Every identifier in each base is typed Interface; only the last one also gets
                // the Element flag, and all are parented to this declaration.
                heritance.SetIdentifierType(IdentifierType.Interface);
                heritance.LastItem.Type |= IdentifierType.Element;
                heritance.SetIdentifierParent(this);
            }

            TypeDeclaration.BaseIdentifiers.AddRange(baseTypes);
            Inheritance2(baseTypeParameters);

            // CurrentToken is used, so the base-list region ends at the last consumed token of the
            // list.
            Parser2.CurrentToken.UpdateEndOfRegion(TypeDeclaration.BaseTypesDeclarationRegion);
        }

        /// <summary>
        /// Consumes the Plus and CloseAngle tokens, then parses one conditional expression into a
        /// new statement unless a semicolon follows immediately. Both the statement region and the
        /// passed region are extended to that semicolon before it is consumed, and the statement is
        /// appended to the block. The Accessors callers pass a clone of the member region, so the
        /// member region itself is not extended.
        /// </summary>
        private void ParseExpressionBody(IMember member, CSharpMethodBlock block, IRegion region)
        {
            Parser2.Step(TokenKinds.Plus);

            Parser2.Step(TokenKinds.CloseAngle);

            StatementParser2 statement = new StatementParser2(member, Parser2, null);

            if (Parser2.NextToken.Equals(TokenKinds.Semicolon) == false)
            {
                ExpressionParser expression = new ExpressionParser(Parser2, statement);

                expression.ParseConditionalExpression();
                statement.Expressions.Add(expression);
            }

            Parser2.NextToken.UpdateEndOfRegion(statement.Region);
            Parser2.NextToken.UpdateEndOfRegion(region);

            Parser2.Step(TokenKinds.Semicolon);

            block.Statements.Add(statement);
        }

        #endregion interface members
    }
}
