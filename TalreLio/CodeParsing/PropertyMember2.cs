/*
 * Parses a property declaration from the token stream held in CompilationUnitStore and records its
 * type, initializer, accessors and source regions on this PropertyBase. The constructor links the
 * member to its unit, parent, attributes and modifiers. ParseProperty then reads the header, the
 * optional KeywordCode5 type clause and the OperatorCode7 initializer. For IClassInterface parents
 * it also reads the Get and Set accessors through ParseAccessors, whose result is kept in
 * accessorState for CanGet and CanSet. PrepareAnalysis runs accessor parsing again in a preparing
 * mode that does not add attributes or setter parameters to the property.
 */
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
    internal sealed class PropertyMember2 : PropertyBase
    {
        /// <summary>
        /// Records which accessors exist, as returned by ParseAccessors: 1 for getter only, 2 for
        /// setter only, 4 for both. The starting value 3 passes neither test in CanGet or CanSet,
        /// so a non-abstract property reports no accessors until ParseAccessors has run.
        /// </summary>
        private int accessorState = 3;

        public PropertyMember2(ICompilationUnit unit, IRegion region, IType parent, AttributeSectionCollection attributes, MemberModifiers modifiers, IRegion modifiersRegion)
        {
            RegionStore = region;
            parentType = parent;
            CompilationUnitStore = unit;
            ProjectFileStore = unit.ProjectFile;

            if (parent != null)
            {
                // Members of an InterfaceDeclaration3 are flagged, so accessor parsing later takes
                // accessors from the modifiers instead of reading bodies.
                if (parent is InterfaceDeclaration3)
                {
                    interfaceContentFlag = true;
                }
            }

            if (attributes != null)
            {
                // An empty attribute collection is not stored, so the attribute field stays
                // null and the parse code below creates it.
                if (attributes.Count > 0)
                {
                    this.attributeSections = attributes;

                    if (this.attributeSections != null)
                    {
                        // Ties the stored sections to this member as their parent.
                        this.attributeSections.SetParent(this);
                    }
                }
            }

            this.modifiers = modifiers;
            ModifiersRegionStore = modifiersRegion;

            // Default is tested as a flag mask, so it can hold alongside other modifiers. The
            // property is added to DefaultProperties only when the parent is an IClassInterface.
            if ((modifiers & MemberModifiers.Default) == MemberModifiers.Default)
            {
                isDefault = true;

                var classInterface = parent as IClassInterface;

                if (classInterface != null)
                {
                    classInterface.DefaultProperties.Add(this);
                }
            }
        }

        public override bool CanGet
        {
            get
            {
                // A non-abstract property answers from accessorState, where 1 or 4 mean a getter.
                // An abstract property has no parsed body, so only the WriteOnly modifier rules
                // out a getter.
                if (!IsAbstract)
                {
                    return accessorState == 1 || accessorState == 4;
                }
                return !(MemberModifiers.WriteOnly == (modifiers & MemberModifiers.WriteOnly));
            }
        }

        public override bool CanSet
        {
            get
            {
                // A non-abstract property answers from accessorState, where 2 or 4 mean a setter.
                // An abstract property has a setter unless it is read-only.
                if (!IsAbstract)
                {
                    return accessorState == 2 || accessorState == 4;
                }
                return !IsReadonly;
            }
        }

        internal void ParseProperty()
        {
            // Consumes the KeywordCode96 token that opens the declaration, so that name resolution
            // starts at the identifier.
            CompilationUnitStore.Step(Token.KeywordCode96);

            ResolveMemberFullName(this);

            // A SeparatorCode2 token after the name starts a parameter list, which is stored as
            // DeclarationParameters.
            if (CompilationUnitStore.NextToken.Equals(Token.SeparatorCode2))
            {
                DeclarationParameters = CompilationUnitStore.ParameterList(this);
            }

            if (CompilationUnitStore.NextToken.Equals(Token.KeywordCode5))
            {
                CompilationUnitStore.Step(Token.KeywordCode5);

                // Attributes found after KeywordCode5 are merged into those stored by the
                // constructor, or become the collection when none were stored.
                if (CompilationUnitStore.NextToken.Equals(Token.OperatorCode18))
                {
                    if (this.attributeSections != null)
                    {
                        this.attributeSections.AddRange(CompilationUnitStore.ParseAttributes(this));
                    }
                    else
                    {
                        this.attributeSections = CompilationUnitStore.ParseAttributes(this);
                    }

                    if (this.attributeSections != null)
                    {
                        this.attributeSections.SetParent(this);
                    }
                }

                // With KeywordCode79 the type comes from an object-creation expression. The
                // expression node is kept as the type's argument list and its array dimensions are
                // cleared. Any other token leads to parsing a plain TypeReference.
                if (CompilationUnitStore.NextToken.Equals(Token.KeywordCode79))
                {
                    var expression = new ExpressionNode2(CompilationUnitStore, this);

                    ReturnTypeStore = expression.ParseObjectCreation();
                    ReturnTypeStore.ArgumentListExpression = expression;
                    ReturnTypeStore.SetArrayDimensions(null);
                }
                else
                {
                    ReturnTypeStore = new TypeReference();
                    ((TypeReference)ReturnTypeStore).Parse(CompilationUnitStore);
                }
            }

            if (CompilationUnitStore.NextToken.Equals(Token.OperatorCode7))
            {
                // An OperatorCode7 token begins an initializer. Line ends after it are skipped so
                // the value may start on a following line.
                CompilationUnitStore.Step(Token.OperatorCode7);

                ((VisualBasicParser)CompilationUnitStore).SkipEndOfLines();

                // A SeparatorCode0 token selects object-creation parsing; any other token is
                // parsed as a general expression.
                if (CompilationUnitStore.NextToken.Equals(Token.SeparatorCode0))
                {
                    initExpression = new ExpressionNode2(CompilationUnitStore, this);

                    ((ExpressionNode2)initExpression).ParseObjectCreation();
                }
                else
                {
                    initExpression = new ExpressionNode2(CompilationUnitStore, this);
                    ((ExpressionNode2)initExpression).ParseExpression();
                }
            }

            CompilationUnitStore.ParseImplements(this);

            // The declaration region is closed at the current token before the type-12 token is
            // stepped over, so it covers only the header.
            if (DeclarationRegionStore != null)
            {
                CompilationUnitStore.CurrentToken.UpdateEndOfRegion(DeclarationRegionStore);
            }

            SavePreprocessingState(CompilationUnitStore);

            CompilationUnitStore.Step(12);

            // Accessor blocks are parsed only inside IClassInterface parents; elsewhere
            // accessorState keeps its starting value 3.
            if (parentType is IClassInterface)
            {
                accessorState = ParseAccessors(this);
            }

            if (!interfaceContentFlag && MemberModifiers.Abstract != (this.modifiers & MemberModifiers.Abstract))
            {
                // A closing KeywordCode41 KeywordCode96 pair is consumed only when both tokens are
                // present. LookUpToken(1) checks the second token without consuming the first.
                if (CompilationUnitStore.NextToken.Equals(Token.KeywordCode41))
                {
                    if (CompilationUnitStore.LookUpToken(1).Equals(Token.KeywordCode96))
                    {
                        CompilationUnitStore.Step(Token.KeywordCode41);
                        CompilationUnitStore.Step(Token.KeywordCode96);
                    }
                }
            }

            // Interface and abstract properties have no body, so their region ends where the
            // declaration ends. Other properties end at the token just consumed, which comes after
            // the accessors and any closing pair.
            if (interfaceContentFlag || MemberModifiers.Abstract == (this.modifiers & MemberModifiers.Abstract))
            {
                if (RegionStore != null && DeclarationRegionStore != null)
                {
                    RegionStore.EndColumn = DeclarationRegionStore.EndColumn;
                    RegionStore.EndLine = DeclarationRegionStore.EndLine;
                    RegionStore.EndOffset = DeclarationRegionStore.EndOffset;
                }
            }
            else
            {
                CompilationUnitStore.CurrentToken.UpdateEndOfRegion(RegionStore);
            }

            // SerializedRegion begins at the first accessor found and is extended to the same end
            // as the member region.
            if (SerializedRegion != null)
            {
                SerializedRegion.EndLine = RegionStore.EndLine;
                SerializedRegion.EndColumn = RegionStore.EndColumn;
                SerializedRegion.EndOffset = RegionStore.EndOffset;
            }

            // When no Get or Set block was built, the region is cut back to end at the property's
            // identifier.
            if (accessorState == 0 || GetBlock == null && SetBlock == null)
            {
                RegionStore.EndColumn = DeclarationIdentifierStore.Region.EndColumn;
                RegionStore.EndLine = DeclarationIdentifierStore.Region.EndLine;
                RegionStore.EndOffset = DeclarationIdentifierStore.Region.EndOffset;
            }

            CompilationUnitStore.MatchStatementTerminator();
        }

        internal override void PrepareAnalysis()
        {
            int tokenType = CompilationUnitStore.NextToken.Type;

            // A leading type-12 token is skipped before the accessors are parsed again in
            // preparing mode.
            if (tokenType == 12)
            {
                CompilationUnitStore.Step(12);
            }

            if (parentType is IClassInterface)
            {
                accessorState = ParseAccessors(this, true);
            }
        }

        private int ParseAccessors(IPropertyBase property)
        {
            return ParseAccessors(property, false);
        }

        /// <summary>
        /// Tries the getter, then the setter, then the getter again, so accessors are accepted in
        /// either order. Each failed attempt rewinds to its start token, which undoes any
        /// attributes and modifiers it read. Example: for a Set block followed by a Get block, the
        /// first ParseGetter finds no KeywordCode53 and rewinds. ParseSetter then succeeds, the
        /// second ParseGetter succeeds, and the method returns 4.
        /// </summary>
        private int ParseAccessors(IPropertyBase property, bool preparing)
        {
            IToken startToken = CompilationUnitStore.NextToken;

            bool hasGetter = ParseGetter(property, preparing);

            if (!hasGetter)
            {
                CompilationUnitStore.SetStartToken(startToken);
            }

            startToken = CompilationUnitStore.NextToken;

            bool hasSetter = ParseSetter(property, preparing);

            if (!hasSetter)
            {
                CompilationUnitStore.SetStartToken(startToken);
            }

            if (!hasGetter)
            {
                startToken = CompilationUnitStore.NextToken;

                hasGetter = ParseGetter(property, preparing);

                if (!hasGetter)
                {
                    CompilationUnitStore.SetStartToken(startToken);
                }
            }

            // When no accessor is found the result falls back to the modifiers: ReadOnly gives 1,
            // WriteOnly gives 2 and neither gives 4.
            if (!hasSetter && !hasGetter)
            {
                if (MemberModifiers.ReadOnly == (property.Modifiers & MemberModifiers.ReadOnly))
                {
                    return 1;
                }
                if (MemberModifiers.WriteOnly == (property.Modifiers & MemberModifiers.WriteOnly))
                {
                    return 2;
                }
                return 4;
            }

            // Otherwise the accessors that were found decide the result: both give 4, a setter
            // alone gives 2 and a getter alone gives 1.
            if (hasSetter)
            {
                if (hasGetter)
                {
                    return 4;
                }
            }

            if (hasSetter)
            {
                return 2;
            }

            if (hasGetter)
            {
                return 1;
            }

            return 0;
        }

        private bool ParseGetter(IPropertyBase property, bool preparing)
        {
            bool found = false;

            // Interface and abstract properties have no accessor bodies. Nothing is consumed here,
            // and a getter is assumed unless the property is WriteOnly.
            if (interfaceContentFlag || property.IsAbstract)
            {
                return !(MemberModifiers.WriteOnly == (property.Modifiers & MemberModifiers.WriteOnly));
            }

            IRegion accessorRegion = CompilationUnitStore.NextToken.Region;
            AttributeSectionCollection attributes = null;

            // Attributes and modifiers are read before the keyword test because they may come
            // before it. If the keyword is absent, ParseAccessors rewinds past them.
            if (CompilationUnitStore.NextToken.Equals(Token.OperatorCode18))
            {
                attributes = CompilationUnitStore.ParseAttributes(property);
            }

            IRegion modifierRegion = CompilationUnitStore.NextToken.Region;

            GetModifiersValue = CompilationUnitStore.ParseModifier(modifierRegion);

            if (CompilationUnitStore.NextToken.Equals(Token.KeywordCode53))
            {
                // Accessor attributes are added to the property only outside the preparing pass.
                if (!preparing && attributes != null)
                {
                    property.Attributes.AddRange(attributes);
                }
                // Only the first accessor found sets SerializedRegion, as a copy of the point
                // where its attributes or keyword begin.
                if (SerializedRegion == null)
                {
                    SerializedRegion = accessorRegion.Clone();
                }

                property.GetterRegion = accessorRegion.Clone();

                found = true;

                CompilationUnitStore.Step(Token.KeywordCode53);

                CompilationUnitStore.Step(12);

                var block = new BlockParser3(property, CompilationUnitStore);

                bool hasStatements = false;

                // Statements are read until a type-13 token, or a KeywordCode41 followed by
                // KeywordCode53. In the preparing pass each statement gets a copy of the property
                // region instead of the region itself.
                while (true)
                {
                    int tokenType = CompilationUnitStore.NextToken.Type;
                    if ((tokenType == 13)
                        || (CompilationUnitStore.NextToken.Equals(Token.KeywordCode41)
                            && CompilationUnitStore.LookUpToken(1).Equals(Token.KeywordCode53)))
                        break;

                    hasStatements = true;

                    block.ParseStatements(!preparing ? property.Region : property.Region.Clone());
                }

                // An accessor with no statements gets a zero-width block region at its start.
                if (!hasStatements)
                {
                    block.Region.EndColumn = block.Region.StartColumn;
                    block.Region.EndLine = block.Region.StartLine;
                }

                property.GetBlock = block;
                CompilationUnitStore.Step(Token.KeywordCode41);

                CompilationUnitStore.Step(Token.KeywordCode53);

                // The getter region is closed after the closing keyword pair, and then the
                // statement terminator is matched.
                CompilationUnitStore.CurrentToken.UpdateEndOfRegion(property.GetterRegion);

                CompilationUnitStore.MatchStatementTerminator();
            }

            return found;
        }

        private bool ParseSetter(IPropertyBase property, bool preparing)
        {
            bool found = false;

            // Follows the same rule as the getter for bodiless properties: a setter is assumed
            // unless the property is read-only.
            if (interfaceContentFlag || property.IsAbstract)
            {
                return !property.IsReadonly;
            }

            IRegion accessorRegion = CompilationUnitStore.NextToken.Region;
            AttributeSectionCollection attributes = null;

            if (CompilationUnitStore.NextToken.Equals(Token.OperatorCode18))
            {
                attributes = CompilationUnitStore.ParseAttributes(property);
            }

            IRegion modifierRegion = CompilationUnitStore.NextToken.Region;

            SetModifiersValue = CompilationUnitStore.ParseModifier(modifierRegion);

            if (CompilationUnitStore.NextToken.Equals(Token.KeywordCode106))
            {
                if (!preparing && attributes != null)
                {
                    property.Attributes.AddRange(attributes);
                }
                if (SerializedRegion == null)
                {
                    SerializedRegion = accessorRegion.Clone();
                }

                property.SetterRegion = accessorRegion.Clone();

                found = true;

                CompilationUnitStore.Step(Token.KeywordCode106);

                ParameterCollection parameters;

                // An optional parameter list after KeywordCode106 is parsed in both passes. It is
                // added to property.Parameters only outside the preparing pass.
                if (CompilationUnitStore.NextToken.Equals(Token.SeparatorCode2))
                {
                    parameters = CompilationUnitStore.ParameterList(property);

                    if (!preparing)
                    {
                        property.Parameters.AddRange(parameters);
                    }
                }

                CompilationUnitStore.Step(12);

                var block = new BlockParser3(property, CompilationUnitStore);

                bool hasStatements = false;

                // The loop ends on a type-13 token, or on KeywordCode41 followed by
                // KeywordCode106. Statements here are parsed against the accessor's start region.
                while (true)
                {
                    int tokenType = CompilationUnitStore.NextToken.Type;
                    if ((tokenType == 13)
                        || (CompilationUnitStore.NextToken.Equals(Token.KeywordCode41)
                            && CompilationUnitStore.LookUpToken(1).Equals(Token.KeywordCode106)))
                        break;

                    hasStatements = true;

                    block.ParseStatements(accessorRegion);
                }

                if (!hasStatements)
                {
                    block.Region.EndColumn = block.Region.StartColumn;
                    block.Region.EndLine = block.Region.StartLine;
                }

                property.SetBlock = block;
                CompilationUnitStore.Step(Token.KeywordCode41);

                CompilationUnitStore.Step(Token.KeywordCode106);

                // The setter region is closed after the closing keyword pair, and then the
                // statement terminator is matched.
                CompilationUnitStore.CurrentToken.UpdateEndOfRegion(property.SetterRegion);

                CompilationUnitStore.MatchStatementTerminator();
            }

            return found;
        }
    }
}
