/*
 * Parses a Visual Basic procedure declaration, its header and its body, from the token stream held
 * by the compilation unit, and records the result on this member. The constructor stores the
 * region and the container. It marks interface members, and it applies the extension modifier to
 * both the procedure and its module. ParseDeclarationHeader must run before any body parsing,
 * because it sets isFunction and isDeclare, and later code reads both. ParseDeclaration parses the
 * header, reads body statements with BlockParser3 until a closing token pair, and then consumes
 * the close and the statement terminator. PrepareAnalysis reads the body again without consuming
 * the close.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;
using System.Text;

namespace CodeParsing
{
    internal sealed class ProcedureDeclaration : MethodDeclaration2
    {

        /// <summary>
        /// Added to the modifiers when the header opens with Token.KeywordCode31; isDeclare is set
        /// at the same time.
        /// </summary>
        private const MemberModifiers DeclareModifier = (MemberModifiers)2048;

        /// <summary>
        /// Set on this procedure and also on its containing module's interface, so the container
        /// reflects that it holds an extension member.
        /// </summary>
        private const MemberModifiers ExtensionModifier = MemberModifiers.Extension;

        private const IdentifierType PlainIdentifierType = 0;

        /// <summary>
        /// Assigned to the last identifier of the parsed procedure name; all other identifiers keep
        /// PlainIdentifierType.
        /// </summary>
        private const IdentifierType TypeNameIdentifierType = (IdentifierType)1;

        /// <summary>
        /// Set by the header: false only when the procedure keyword is Token.KeywordCode116. It
        /// decides the return type and which closing keyword is expected.
        /// </summary>
        private bool isFunction;

        /// <summary>
        /// When true, the declaration has no body: body parsing is skipped, and the header requires
        /// a Token.KeywordCode67 clause.
        /// </summary>
        private bool isDeclare;

        /// <summary>
        /// The return type starts as System.Void; the header replaces it only for functions.
        /// </summary>
        public ProcedureDeclaration(ICompilationUnit unit, IRegion region, IType declaringType, AttributeSectionCollection attributeSections, MemberModifiers modifiers, IRegion modifiersRegion)
        {
            RegionStore = region;
            parentType = declaringType;
            CompilationUnitStore = unit;
            ProjectFileStore = unit.ProjectFile;
            // An interface container sets interfaceContentFlag, which later stops both
            // body-parsing paths.
            if ((object)declaringType != null)
            {
                if (declaringType is InterfaceDeclaration3)
                {
                    interfaceContentFlag = true;
                }
            }
            if ((object)attributeSections != null)
            {
                // Only a non-empty collection is stored and reparented; an empty or null one
                // leaves the field unchanged.
                if (attributeSections.Count > 0)
                {
                    this.attributeSections = attributeSections;
                    if ((object)this.attributeSections != null)
                    {
                        this.attributeSections.SetParent(this);
                    }
                    // The extension check runs only when the container is both an IModule and an
                    // IClassInterface. An attribute matches by its full name or by its short name.
                    if (declaringType is IModule)
                    {
                        IClassInterface classInterface = declaringType as IClassInterface;
                        if ((object)classInterface != null)
                        {
                            string[] attributeNames = new string[] {"System.Runtime.CompilerServices.ExtensionAttribute", "Extension"};
                            var extensionAttributes = this.attributeSections.FindAttributesByName(attributeNames, false);
                            if ((object)extensionAttributes != null)
                            {
                                if (extensionAttributes.Count > 0)
                                {
                                    modifiers = modifiers | ExtensionModifier;
                                    classInterface.Modifiers = classInterface.Modifiers | ExtensionModifier;
                                }
                            }
                        }
                    }
                }
            }
            // Stored after the optional extension bit, so that bit survives into the member.
            this.modifiers = modifiers;
            ModifiersRegionStore = modifiersRegion;
            ReturnTypeStore = new TypeReference("System.Void");
        }

        /// <summary>
        /// The header is parsed first because the body gating and the closing keyword depend on
        /// isDeclare and isFunction.
        /// </summary>
        internal void ParseDeclaration(INamespaceDeclaration namespaceDeclaration)
        {
            IToken lookAhead;
            BlockParser3 blockParser;
            int tokenType;
            ParseDeclarationHeader(namespaceDeclaration);
            SavePreprocessingState(CompilationUnitStore);
            if (!interfaceContentFlag)
            {
                // A body is read only when the modifiers lack the bit tested with 32 and the
                // procedure is not a declare.
                if (32 != ((int)this.modifiers & 32) && !isDeclare)
                {
                    CompilationUnitStore.Step(12);
                    blockParser = new BlockParser3(this, CompilationUnitStore);
                    lookAhead = CompilationUnitStore.LookUpToken(1);
                    // Each pass parses statements and then refreshes lookAhead. The exit test
                    // fires on a token of type 13, or on Token.KeywordCode41 followed by one of
                    // seven keywords. Any of these ends the body.
                    while (true)
                    {
                        tokenType = CompilationUnitStore.NextToken.Type;
                        if ((tokenType == 13) || (CompilationUnitStore.NextToken.Equals(Token.KeywordCode41) && (lookAhead.Equals(Token.KeywordCode116) || lookAhead.Equals(Token.KeywordCode52) || lookAhead.Equals(Token.KeywordCode137) || lookAhead.Equals(Token.KeywordCode21) || lookAhead.Equals(Token.KeywordCode115) || lookAhead.Equals(Token.KeywordCode64) || lookAhead.Equals(Token.KeywordCode73))))
                        {
                            break;
                        }
                        blockParser.ParseStatements(RegionStore);
                        lookAhead = CompilationUnitStore.LookUpToken(1);
                    }
                    statementBlock = blockParser;
                    // The closing pair is consumed only for the two procedure keywords. The second
                    // keyword stepped is chosen from isFunction, not from the token that was seen.
                    if (lookAhead.Equals(Token.KeywordCode116) || lookAhead.Equals(Token.KeywordCode52))
                    {
                        CompilationUnitStore.Step(Token.KeywordCode41);
                        CompilationUnitStore.Step(isFunction ? Token.KeywordCode52 : Token.KeywordCode116);
                    }
                }
            }
            // The region end is moved to the current token before the terminator is matched.
            CompilationUnitStore.CurrentToken.UpdateEndOfRegion(RegionStore);
            CompilationUnitStore.MatchStatementTerminator();
        }

        /// <summary>
        /// Reads, in order: an optional declare prefix with charset, the procedure keyword,
        /// attributes, the name, declare-only clauses, type parameters, parameters, the return
        /// type, implements and handles. It returns 0 on every path.
        /// </summary>
        internal int ParseDeclarationHeader(INamespaceDeclaration namespaceDeclaration)
        {
            int result = 0;
            if (CompilationUnitStore.NextToken.Equals(Token.KeywordCode31))
            {
                this.modifiers = this.modifiers | DeclareModifier;
                isDeclare = true;
                CompilationUnitStore.Step(Token.KeywordCode31);
                var charsetToken = CompilationUnitStore.NextToken;
                string charset = charsetToken.Value as string;
                if (charset != null)
                {
                    // The charset token is skipped only when its string value equals Ansi, Auto or
                    // Unicode, ignoring case. For example, "unicode" is stepped over, while any
                    // other value or a non-string token stays in place.
                    if (string.Equals(charset, "Ansi", StringComparison.OrdinalIgnoreCase) || string.Equals(charset, "Auto", StringComparison.OrdinalIgnoreCase) || string.Equals(charset, "Unicode", StringComparison.OrdinalIgnoreCase))
                    {
                        CompilationUnitStore.Step();
                    }
                }
            }
            // Any token other than Token.KeywordCode116 is stepped as Token.KeywordCode52, and the
            // procedure is treated as a function.
            if (CompilationUnitStore.NextToken.Equals(Token.KeywordCode116))
            {
                isFunction = false;
                CompilationUnitStore.Step(Token.KeywordCode116);
            }
            else
            {
                isFunction = true;
                CompilationUnitStore.Step(Token.KeywordCode52);
            }
            if (CompilationUnitStore.NextToken.Equals(Token.OperatorCode18))
            {
                Attributes.AddRange(CompilationUnitStore.ParseAttributes(this));
            }
            ParseName(namespaceDeclaration);
            if (isDeclare)
            {
                // A declare requires Token.KeywordCode67 and then a token of type 5. An optional
                // Token.KeywordCode2 must also be followed by a type 5 token.
                CompilationUnitStore.Step(Token.KeywordCode67);
                CompilationUnitStore.Step(5);
                if (CompilationUnitStore.NextToken.Equals(Token.KeywordCode2))
                {
                    CompilationUnitStore.Step(Token.KeywordCode2);
                    CompilationUnitStore.Step(5);
                }
            }
            if (CompilationUnitStore.NextToken.Equals(Token.SeparatorCode2))
            {
                // A separator followed by Token.KeywordCode136 opens type parameters. They are
                // resolved against the container's type declaration for this project file.
                if (CompilationUnitStore.LookUpToken(1).Equals(Token.KeywordCode136))
                {
                    ITypeDeclaration typeDeclaration =
                        parentType.TypeDeclarations[ProjectFileStore.FullName];
                    if ((object)typeDeclaration != null)
                    {
                        CompilationUnitStore.ParseTypeParameters(this, typeDeclaration.NamespaceDeclaration);
                    }
                }
            }
            // This is checked again after any type parameters, so that a following separator opens
            // the parameter list.
            if (CompilationUnitStore.NextToken.Equals(Token.SeparatorCode2))
            {
                // The span is made zero-width at the start of the first token after the separator.
                parameterSpan = CompilationUnitStore.LookUpToken(1).Region;
                parameterSpan.EndLine = parameterSpan.StartLine;
                parameterSpan.EndColumn = parameterSpan.StartColumn;
                parameterSpan.EndOffset = parameterSpan.StartOffset;
                Parameters = CompilationUnitStore.ParameterList(this);
            }
            if (isFunction)
            {
                // For a function, attributes between Token.KeywordCode5 and the type are appended
                // to attributeSections, or they create it, and are then reparented.
                if (CompilationUnitStore.NextToken.Equals(Token.KeywordCode5))
                {
                    CompilationUnitStore.Step(Token.KeywordCode5);
                    if (CompilationUnitStore.NextToken.Equals(Token.OperatorCode18))
                    {
                        if ((object)this.attributeSections != null)
                        {
                            this.attributeSections.AddRange(CompilationUnitStore.ParseAttributes(this));
                        }
                        else
                        {
                            this.attributeSections = CompilationUnitStore.ParseAttributes(this);
                        }
                        if ((object)this.attributeSections != null)
                        {
                            this.attributeSections.SetParent(this);
                        }
                    }
                    ReturnTypeStore = new TypeReference();
                    ((TypeReference) ReturnTypeStore).Parse(CompilationUnitStore);
                }
                else
                {
                    // A function without an explicit return type gets System.Object; a sub keeps
                    // the System.Void set by the constructor.
                    ReturnTypeStore = new TypeReference("System.Object");
                }
            }
            if (CompilationUnitStore.NextToken.Equals(Token.KeywordCode59))
            {
                CompilationUnitStore.ParseImplements(this);
            }
            // The handles list is Token.KeywordCode57 followed by one or more names separated by
            // Token.SeparatorCode5.
            if (CompilationUnitStore.NextToken.Equals(Token.KeywordCode57))
            {
                CompilationUnitStore.Step(Token.KeywordCode57);
                ParseTypeName();
                while (CompilationUnitStore.NextToken.Equals(Token.SeparatorCode5))
                {
                    CompilationUnitStore.Step(Token.SeparatorCode5);
                    ParseTypeName();
                }
            }
            if ((object)DeclarationRegionStore != null)
            {
                CompilationUnitStore.CurrentToken.UpdateEndOfRegion(DeclarationRegionStore);
            }
            return result;
        }

        /// <summary>
        /// This repeats the body gating and statement loop of ParseDeclaration. Here the opening
        /// type 12 token is stepped only if present, and statements get a clone of the region so
        /// RegionStore is not altered. The closing tokens and terminator are left unconsumed.
        /// </summary>
        internal override void PrepareAnalysis()
        {
            int tokenType;
            IToken lookAhead;
            BlockParser3 blockParser;
            if (!interfaceContentFlag)
            {
                if (32 != ((int)this.modifiers & 32) && !isDeclare)
                {
                    tokenType = CompilationUnitStore.NextToken.Type;
                    if (tokenType == 12)
                    {
                        CompilationUnitStore.Step(12);
                    }
                    blockParser = new BlockParser3(this, CompilationUnitStore);
                    lookAhead = CompilationUnitStore.LookUpToken(1);
                    while (true)
                    {
                        tokenType = CompilationUnitStore.NextToken.Type;
                        if ((tokenType == 13) || (CompilationUnitStore.NextToken.Equals(Token.KeywordCode41) && (lookAhead.Equals(Token.KeywordCode116) || lookAhead.Equals(Token.KeywordCode52) || lookAhead.Equals(Token.KeywordCode137) || lookAhead.Equals(Token.KeywordCode21) || lookAhead.Equals(Token.KeywordCode115) || lookAhead.Equals(Token.KeywordCode64) || lookAhead.Equals(Token.KeywordCode73))))
                        {
                            break;
                        }
                        blockParser.ParseStatements(RegionStore.Clone());
                        lookAhead = CompilationUnitStore.LookUpToken(1);
                    }
                    statementBlock = blockParser;
                }
            }
        }

        internal void ParseTypeName()
        {
            // When Token.KeywordCode76 or Token.KeywordCode71 leads, that token and the following
            // Token.SeparatorCode4 are skipped before the dotted name.
            if (CompilationUnitStore.NextToken.Equals(Token.KeywordCode76)
                || CompilationUnitStore.NextToken.Equals(Token.KeywordCode71)
            )
            {
                CompilationUnitStore.Step();
                CompilationUnitStore.Step(Token.SeparatorCode4);
            }
            IdentifierCollection identifiers = ParseHandlesIdentifiers();
            AddHandlesIdentifiers(identifiers);
        }

        /// <summary>
        /// Only non-empty collections are added, and each identifier is parented to this procedure
        /// first.
        /// </summary>
        private void AddHandlesIdentifiers(IdentifierCollection identifiers)
        {
            IHandlesIdentifiers handles = this;
            if ((object)identifiers != null)
            {
                if ((object)handles != null)
                {
                    if (identifiers.Count > 0)
                    {
                        identifiers.SetIdentifierParent(this);
                        handles.HandlesIdentifiers.Add(identifiers);
                    }
                }
            }
        }

        /// <summary>
        /// Produces one identifier per dotted part; for example, tokens a . b give identifiers "a"
        /// and "b".
        /// </summary>
        private IdentifierCollection ParseHandlesIdentifiers()
        {
            var identifiers = new IdentifierCollection();
            var nameBuilder = new StringBuilder();
            int tokenType = CompilationUnitStore.NextToken.Type;
            // The first part takes text only when the token type is 1; the identifier is still
            // created and the token is still advanced.
            if (tokenType == 1)
            {
                nameBuilder.Append(CompilationUnitStore
                        .NextToken.Value.ToString());
            }
            identifiers.Add(IdentifierFactory.CreateIdentifier(
                nameBuilder.ToString(),
                CompilationUnitStore.NextToken.Region, this, PlainIdentifierType));
            CompilationUnitStore.IdentifierOrKeyword();

            while (CompilationUnitStore.NextToken.Equals(Token
                .SeparatorCode4))
            {
                CompilationUnitStore.Step(Token.SeparatorCode4);
                nameBuilder.Append('.');
                string namePart = CompilationUnitStore.NextToken.Value.ToString();
                nameBuilder.Append(namePart);
                identifiers.Add(IdentifierFactory.CreateIdentifier(namePart,
                    CompilationUnitStore.NextToken.Region, this, PlainIdentifierType));
                CompilationUnitStore.IdentifierOrKeyword();
            }
            return identifiers;
        }

        /// <summary>
        /// ResolveMethodName fills identifiers and returns the fully qualified name. The last
        /// identifier is then marked as the type-name identifier.
        /// </summary>
        private void ParseName(INamespaceDeclaration namespaceDeclaration)
        {
            var identifiers = new IdentifierCollection();
            var typeParameters = new ClassBaseCollection();
            FullyQualifiedNameStore =
                ((VisualBasicParser) CompilationUnitStore).ResolveMethodName(identifiers, this, namespaceDeclaration);
            if ((object)typeParameters != null)
            {
                if (typeParameters.Count > 0)
                {
                    TypeParameters.AddRange(typeParameters);
                }
            }
            if ((object)identifiers.LastItem != null)
            {
                identifiers.LastItem.Type = TypeNameIdentifierType;
            }
            ReflectionMemberBase.ApplyDeclarationIdentifiers(this, identifiers);
            // The declaration region defaults to a copy of the member region, then ends where the
            // declaration identifier ends.
            if ((object)DeclarationRegionStore == null)
            {
                DeclarationRegionStore = RegionStore.Clone();
            }
            DeclarationRegionStore.EndLine = DeclarationIdentifierStore.Region.EndLine;
            DeclarationRegionStore.EndColumn = DeclarationIdentifierStore.Region.EndColumn;
        }
    }
}
