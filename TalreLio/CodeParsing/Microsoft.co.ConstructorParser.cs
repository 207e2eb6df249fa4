/*
 * Parses a constructor declaration, naming it "#ctor" and storing its parameters, declaration
 * region and statement body. The constructor records the owner, region, modifiers and any
 * non-empty attribute collection. ParseConstructor steps over two expected keywords, reads the
 * parameter list, closes the declaration region, saves preprocessing state and then parses
 * statements until the closing keyword pair and statement terminator. PrepareAnalysis builds the
 * body again from the current position without consuming the closing pair. Cleanup and Deserialize
 * skip the base work for a constructor whose region offsets are both -1 when it is the first entry
 * in its owner's Methods list.
 */
namespace CodeParsing
{
    using TalreLio.CodeObjectModel.Reflection;
    internal sealed class ConstructorParser : MethodDeclaration2
    {
        public ConstructorParser(IRegion region, IClassInterface owner, ICompilationUnit unit, AttributeSectionCollection attributes, MemberModifiers modifiers, IRegion modifiersRegion)
        {
            ProjectFileStore = unit.ProjectFile;
            RegionStore = region;
            CompilationUnitStore = unit;
            parentType = owner;
            this.modifiers = modifiers;
            ModifiersRegionStore = modifiersRegion;
            // An empty or null collection leaves attributeSections as it was, so only meaningful
            // attributes are attached and reparented.
            if ((object)(attributes) != null)
            {
                if (attributes.Count > 0)
                {
                    this.attributeSections = attributes;
                    if ((object)(this.attributeSections) != null)
                    {
                        this.attributeSections.SetParent(this);
                    }
                }
            }
        }

        internal void ParseConstructor()
        {
            CompilationUnitStore.Step(Token.KeywordCode116);
            FullyQualifiedNameStore = "#ctor";
            // A declaration region set earlier is kept; otherwise it starts as a copy of the whole
            // region and its end is moved after the parameter list below.
            if ((object)(DeclarationRegionStore) == null)
            {
                DeclarationRegionStore = RegionStore.Clone();
            }
            CompilationUnitStore.Step(Token.KeywordCode79);
            if (CompilationUnitStore.NextToken.Equals(Token.SeparatorCode2))
            {
                // The span starts at the token after SeparatorCode2 (LookUpToken(1) is one past
                // NextToken) and is collapsed to zero width.
                parameterSpan = CompilationUnitStore.LookUpToken(1).Region;
                parameterSpan.EndLine = parameterSpan.StartLine;
                parameterSpan.EndColumn = parameterSpan.StartColumn;
                parameterSpan.EndOffset = parameterSpan.StartOffset;
                Parameters = CompilationUnitStore.ParameterList(this);
            }
            if ((object)(DeclarationRegionStore) != null)
            {
                CompilationUnitStore.CurrentToken.UpdateEndOfRegion(DeclarationRegionStore);
            }
            SavePreprocessingState(CompilationUnitStore);
            CompilationUnitStore.Step(12);
            BlockParser3 block = new BlockParser3(this, CompilationUnitStore);
            int tokenType = CompilationUnitStore.NextToken.Type;
            // Statements are parsed until token type 13 or until KeywordCode41 is immediately
            // followed by KeywordCode116, the pair stepped over next.
            while (!(tokenType == 13) && (!CompilationUnitStore.NextToken.Equals(Token.KeywordCode41) || !CompilationUnitStore.LookUpToken(1).Equals(Token.KeywordCode116)))
            {
                block.ParseStatements(RegionStore);
                tokenType = CompilationUnitStore.NextToken.Type;
            }

            statementBlock = block;
            CompilationUnitStore.Step(Token.KeywordCode41);
            CompilationUnitStore.Step(Token.KeywordCode116);
            CompilationUnitStore.CurrentToken.UpdateEndOfRegion(RegionStore);
            // The terminator is expected after the closing pair, once the region end already
            // covers that pair.
            CompilationUnitStore.MatchStatementTerminator();
        }

        /// <summary>
        /// Token type 12 is optional here, and each ParseStatements call receives a clone of
        /// RegionStore instead of RegionStore itself; the closing keyword pair is left unconsumed.
        /// </summary>
        internal override void PrepareAnalysis()
        {
            BlockParser3 block;
            int tokenType = CompilationUnitStore.NextToken.Type;
            if (tokenType == 12)
            {
                CompilationUnitStore.Step(12);
            }
            block = new BlockParser3(this, CompilationUnitStore);
            int nextType = CompilationUnitStore.NextToken.Type;
            while (!(nextType == 13) && (!CompilationUnitStore.NextToken.Equals(Token.KeywordCode41) || !CompilationUnitStore.LookUpToken(1).Equals(Token.KeywordCode116)))
            {
                block.ParseStatements(RegionStore.Clone());
                nextType = CompilationUnitStore.NextToken.Type;
            }

            statementBlock = block;
        }

        /// <summary>
        /// Both offsets at -1 together with being Methods[0] of the owner makes the method return
        /// without calling base.Cleanup; any other constructor falls through to it.
        /// </summary>
        public override void Cleanup()
        {
            if ((object)(RegionStore) != null)
            {
                if (RegionStore.StartOffset == -1)
                {
                    if (RegionStore.EndOffset == -1)
                    {
                        IClassInterface owner = (parentType as IClassInterface);
                        if ((object)(owner) != null)
                        {
                            if ((object)(owner.Methods) != null)
                            {
                                if (owner.Methods.Count > 0)
                                {
                                    if ((object)(owner.Methods[0]) == (object)(this))
                                    {
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            base.Cleanup();
        }

        /// <summary>
        /// Uses the same test as Cleanup: a constructor with offsets -1/-1 that is the owner's
        /// first method skips base.Deserialize.
        /// </summary>
        public override void Deserialize()
        {
            if ((object)(RegionStore) != null)
            {
                if (RegionStore.StartOffset == -1)
                {
                    if (RegionStore.EndOffset == -1)
                    {
                        IClassInterface owner = (parentType as IClassInterface);
                        if ((object)(owner) != null)
                        {
                            if ((object)(owner.Methods) != null)
                            {
                                if (owner.Methods.Count > 0)
                                {
                                    if ((object)(owner.Methods[0]) == (object)(this))
                                    {
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            base.Deserialize();
        }
    }
}
