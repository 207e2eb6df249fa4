/*
 * Parses one member declaration from the token stream that the compilation unit exposes, and
 * records its name, parameters, return type, implements clause, regions and attributes on this
 * object. The constructor only stores context, so it must run before ParseMember, which reads
 * tokens in order: the header, then, when parseAccessors is set, a run of accessor blocks and a
 * closing token pair. Each accessor block is parsed into a BlockParser3 and kept in the Add,
 * Remove or RaiseEvent slots of the base type. PrepareAnalysis walks the same accessor run again,
 * starting straight at the accessors, but drops attributes and parameters and keeps only regions
 * and blocks.
 */
using System;
using System.Collections.Generic;
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
    /// <summary>
    /// Reuses EventMemberBase for its three accessor slots; ParseMember and PrepareAnalysis each
    /// contain three near-identical branches, one per slot, so any change to one branch usually has
    /// to be made in all six.
    /// </summary>
    internal sealed class PropertyMemberParser : EventMemberBase
    {
        /// <summary>
        /// Set once by the constructor; when false, ParseMember stops after the header and
        /// PrepareAnalysis does nothing.
        /// </summary>
        private bool parseAccessors;
        /// <summary>
        /// Each of these three fields keeps the attribute list written before one accessor; the
        /// same sections are also merged into attributeSections, so they are counted on the member
        /// as a whole.
        /// </summary>
        private AttributeSectionCollection addAttributes;
        private AttributeSectionCollection removeAttributes;
        private AttributeSectionCollection raiseAttributes;
        
        public PropertyMemberParser(ICompilationUnit unit, IRegion region, IType declaringType, AttributeSectionCollection attributes, MemberModifiers modifiers, IRegion modifiersRegion, bool parseAccessors)
        {
            // unit is dereferenced for its ProjectFile below, so a null unit throws
            // NullReferenceException here; declaringType may be null and then simply leaves
            // interfaceContentFlag alone.
            RegionStore = region;
            parentType = declaringType;
            CompilationUnitStore = unit;
            ProjectFileStore = unit.ProjectFile;

            if (declaringType != null)
            {
                if (declaringType is InterfaceDeclaration3)
                {
                    interfaceContentFlag = true;
                }
            }


            // An empty or null collection is ignored, leaving attributeSections at whatever the
            // base type holds, so later accessor attributes may become the member's only sections.
            if (attributes != null)
            {
                if (attributes.Count > 0)
                {
                    attributeSections = attributes;
                    if (attributeSections != null) attributeSections.SetParent(this);
                }
            }

            this.modifiers = modifiers;
            ModifiersRegionStore = modifiersRegion;
            
            this.parseAccessors = parseAccessors;
        }

        internal void ParseMember()
        {
            // Consumes the token that opens the declaration; the matching KeywordCode46 is
            // consumed again at the very end, after KeywordCode41, when accessors are parsed.
            CompilationUnitStore.Step(Token.KeywordCode46);
            
            ResolveMemberFullName(this);

            if (CompilationUnitStore.NextToken.Equals(Token.SeparatorCode2))
            {
                // Parameters is only replaced when a SeparatorCode2 follows the name; otherwise
                // the accessor branches below append to whatever list the base type already holds.
                Parameters = CompilationUnitStore.ParameterList(this);
            }

            if (CompilationUnitStore.NextToken.Equals(Token.KeywordCode5))
            {
                CompilationUnitStore.Step(Token.KeywordCode5);
                // The reference is stored before Parse runs, so ReturnTypeStore points at the same
                // object that Parse then fills from the token stream.
                TypeReference returnType = new TypeReference();
                ReturnTypeStore = returnType;
                returnType.Parse(CompilationUnitStore);
            }

            CompilationUnitStore.ParseImplements(this);

            // Both regions are ended at the current token before the statement terminator is
            // matched, so the header region stops at its last real token and leaves the terminator
            // out.
            if (DeclarationRegionStore != null)
            {
                CompilationUnitStore.CurrentToken.UpdateEndOfRegion(DeclarationRegionStore);
            }
            CompilationUnitStore.CurrentToken.UpdateEndOfRegion(RegionStore);

            CompilationUnitStore.MatchStatementTerminator();

            // The preprocessing state is saved after the header terminator, which places it before
            // the first accessor token.
            SavePreprocessingState(CompilationUnitStore);

            if (parseAccessors)
            {
                // Loops while the next token starts an attribute list (OperatorCode18) or is one
                // of the three accessor tokens; any other token ends the run, and the closing pair
                // is then expected.
                while (CompilationUnitStore.NextToken.Equals((IToken)Token.OperatorCode18) || CompilationUnitStore.NextToken.Equals((IToken)Token.KeywordCode0) || CompilationUnitStore.NextToken.Equals((IToken)Token.KeywordCode102) || CompilationUnitStore.NextToken.Equals((IToken)Token.KeywordCode99))
                {
                    // The region is taken before attributes are parsed, so an accessor region that
                    // is preceded by attributes starts at the attribute list, not at the accessor
                    // token.
                    IRegion accessorRegion = CompilationUnitStore.NextToken.Region;
                    // Overwritten on every pass, so after the loop SerializedRegion starts at the
                    // last accessor and, below, is stretched to the end of the whole member.
                    SerializedRegion = accessorRegion.Clone();

                    AttributeSectionCollection accessorAttributes = null;
                    // If attributes are followed by none of the three accessor tokens, this pass
                    // records nothing else and the loop condition is tested again on the next
                    // token.
                    if (CompilationUnitStore.NextToken.Equals(Token.OperatorCode18))
                    {
                        accessorAttributes = CompilationUnitStore.ParseAttributes(this);
                    }

                    if (CompilationUnitStore.NextToken.Equals(Token.KeywordCode0))
                    {
                        if (SerializedRegion == null)
                        {
                            SerializedRegion = CompilationUnitStore.NextToken.Region;
                        }

                        CompilationUnitStore.Step(Token.KeywordCode0);

                        if (accessorAttributes != null)
                        {
                            // Merging keeps a single attribute collection on the member; SetParent
                            // is called again so the merged sections point at this member.
                            addAttributes = accessorAttributes;
                            if (attributeSections != null)
                            {
                                attributeSections.AddRange(addAttributes);
                            }
                            else
                            {
                                attributeSections = addAttributes;
                            }
                            if (attributeSections != null) attributeSections.SetParent(this);
                        }

                        // Cloned from the region captured at the top of this pass; its end is
                        // moved to the block's end once the block is parsed.
                        AddRegionSlot = accessorRegion.Clone();

                        if (CompilationUnitStore.NextToken.Equals(Token.SeparatorCode2))
                        {
                            // Accessor parameters are appended to the member's own Parameters list
                            // rather than kept per accessor.
                            Parameters.AddRange(CompilationUnitStore.ParameterList(this));
                        }

                        CompilationUnitStore.Step(12);

                        BlockParser3 addBlock = new BlockParser3(this, CompilationUnitStore);

                        int tokenType = CompilationUnitStore.NextToken.Type;
                        // Statements are parsed until a token of type 13 appears or until
                        // KeywordCode41 is directly followed by this branch's own token
                        // KeywordCode0; one ParseStatements call may consume several statements,
                        // so the token type is read again after each call.
                        while (tokenType != 13 && !(CompilationUnitStore.NextToken.Equals((IToken)Token.KeywordCode41) && CompilationUnitStore.LookUpToken(1).Equals((IToken)Token.KeywordCode0)))
                        {
                            addBlock.ParseStatements(RegionStore);
                            tokenType = CompilationUnitStore.NextToken.Type;
                        }

                        AddBlockSlot = addBlock;

                        // This closing pair must follow the block; on type 13 the loop ends
                        // without it and these Step calls meet whatever token is actually there.
                        CompilationUnitStore.Step(Token.KeywordCode41);
                        CompilationUnitStore.Step(Token.KeywordCode0);

                        // Copies line, column and offset so the accessor region runs from its
                        // start (or its attributes) to where the block region ends.
                        AddRegionSlot.EndLine = addBlock.Region.EndLine;
                        AddRegionSlot.EndColumn = addBlock.Region.EndColumn;
                        AddRegionSlot.EndOffset = addBlock.Region.EndOffset;

                        CompilationUnitStore.MatchStatementTerminator();
                    }
                    else if (CompilationUnitStore.NextToken.Equals(Token.KeywordCode102))
                    {
                        // Same sequence as the KeywordCode0 branch, filling the Remove slot, the
                        // removeAttributes field and a block closed by KeywordCode41 followed by
                        // KeywordCode102.
                        CompilationUnitStore.Step(Token.KeywordCode102);

                        if (accessorAttributes != null)
                        {
                            removeAttributes = accessorAttributes;
                            if (attributeSections != null)
                            {
                                attributeSections.AddRange(removeAttributes);
                            }
                            else
                            {
                                attributeSections = removeAttributes;
                            }
                            if (attributeSections != null) attributeSections.SetParent(this);
                        }

                        RemoveRegionSlot = accessorRegion.Clone();

                        if (CompilationUnitStore.NextToken.Equals(Token.SeparatorCode2))
                        {
                            Parameters.AddRange(CompilationUnitStore.ParameterList(this));
                        }

                        CompilationUnitStore.Step(12);

                        BlockParser3 removeBlock = new BlockParser3(this, CompilationUnitStore);

                        int tokenType = CompilationUnitStore.NextToken.Type;
                        // The look-ahead pairs KeywordCode41 with KeywordCode102, so a
                        // KeywordCode41 followed by any other token is still parsed as a statement
                        // of this block.
                        while (tokenType != 13 && !(CompilationUnitStore.NextToken.Equals((IToken)Token.KeywordCode41) && CompilationUnitStore.LookUpToken(1).Equals((IToken)Token.KeywordCode102)))
                        {
                            removeBlock.ParseStatements(RegionStore);
                            tokenType = CompilationUnitStore.NextToken.Type;
                        }

                        RemoveBlockSlot = removeBlock;

                        CompilationUnitStore.Step(Token.KeywordCode41);
                        CompilationUnitStore.Step(Token.KeywordCode102);

                        RemoveRegionSlot.EndLine = removeBlock.Region.EndLine;
                        RemoveRegionSlot.EndColumn = removeBlock.Region.EndColumn;
                        RemoveRegionSlot.EndOffset = removeBlock.Region.EndOffset;

                        CompilationUnitStore.MatchStatementTerminator();
                    }
                    else if (CompilationUnitStore.NextToken.Equals(Token.KeywordCode99))
                    {
                        // Same sequence again for the RaiseEvent slot, with KeywordCode99 as both
                        // the opening token and the second token of the closing pair.
                        CompilationUnitStore.Step(Token.KeywordCode99);

                        if (accessorAttributes != null)
                        {
                            raiseAttributes = accessorAttributes;
                            if (attributeSections != null)
                            {
                                attributeSections.AddRange(raiseAttributes);
                            }
                            else
                            {
                                attributeSections = raiseAttributes;
                            }
                            if (attributeSections != null) attributeSections.SetParent(this);
                        }

                        RaiseEventRegionSlot = accessorRegion.Clone();

                        if (CompilationUnitStore.NextToken.Equals(Token.SeparatorCode2))
                        {
                            Parameters.AddRange(CompilationUnitStore.ParameterList(this));
                        }

                        CompilationUnitStore.Step(12);

                        BlockParser3 raiseBlock = new BlockParser3(this, CompilationUnitStore);

                        int tokenType = CompilationUnitStore.NextToken.Type;
                        while (tokenType != 13 && !(CompilationUnitStore.NextToken.Equals((IToken)Token.KeywordCode41) && CompilationUnitStore.LookUpToken(1).Equals((IToken)Token.KeywordCode99)))
                        {
                            raiseBlock.ParseStatements(RegionStore);
                            tokenType = CompilationUnitStore.NextToken.Type;
                        }

                        RaiseEventBlockSlot = raiseBlock;

                        CompilationUnitStore.Step(Token.KeywordCode41);
                        CompilationUnitStore.Step(Token.KeywordCode99);

                        RaiseEventRegionSlot.EndLine = raiseBlock.Region.EndLine;
                        RaiseEventRegionSlot.EndColumn = raiseBlock.Region.EndColumn;
                        RaiseEventRegionSlot.EndOffset = raiseBlock.Region.EndOffset;

                        CompilationUnitStore.MatchStatementTerminator();
                    }
                }

                // Closes the whole member: KeywordCode41 then KeywordCode46, mirroring the
                // KeywordCode46 consumed at the start of ParseMember.
                CompilationUnitStore.Step(Token.KeywordCode41);
                CompilationUnitStore.Step(Token.KeywordCode46);

                // RegionStore was ended at the header earlier; it is now widened to the closing
                // pair, so it spans the header and every accessor.
                CompilationUnitStore.CurrentToken.UpdateEndOfRegion(RegionStore);

                // Example: with accessors for KeywordCode0 then KeywordCode102, SerializedRegion
                // starts at the KeywordCode102 accessor (or its attributes) and now ends where
                // RegionStore ends.
                if (SerializedRegion != null)
                {
                    SerializedRegion.EndLine = RegionStore.EndLine;
                    SerializedRegion.EndColumn = RegionStore.EndColumn;
                    SerializedRegion.EndOffset = RegionStore.EndOffset;
                }

                CompilationUnitStore.MatchStatementTerminator();
            }
        }

        /// <summary>
        /// Expects the token stream to be positioned at the first accessor, not at the header, and
        /// stops before the closing KeywordCode41/KeywordCode46 pair without consuming it.
        /// </summary>
        internal override void PrepareAnalysis()
        {
            if (parseAccessors)
            {
                while (CompilationUnitStore.NextToken.Equals((IToken)Token.OperatorCode18) || CompilationUnitStore.NextToken.Equals((IToken)Token.KeywordCode0) || CompilationUnitStore.NextToken.Equals((IToken)Token.KeywordCode102) || CompilationUnitStore.NextToken.Equals((IToken)Token.KeywordCode99))
                {
                    IRegion accessorRegion = CompilationUnitStore.NextToken.Region;

                    // Attributes are parsed only to move past their tokens; the result is dropped,
                    // so attributeSections and the per-accessor fields keep the values ParseMember
                    // set.
                    if (CompilationUnitStore.NextToken.Equals(Token.OperatorCode18))
                    {
                        CompilationUnitStore.ParseAttributes(this);
                    }

                    if (CompilationUnitStore.NextToken.Equals(Token.KeywordCode0))
                    {
                        CompilationUnitStore.Step(Token.KeywordCode0);
                        // Replaces the slot region and, below, the block that ParseMember stored,
                        // while SerializedRegion is left unchanged.
                        AddRegionSlot = accessorRegion.Clone();

                        if (CompilationUnitStore.NextToken.Equals(Token.SeparatorCode2))
                        {
                            // The parameter list is read only to consume its tokens; unlike
                            // ParseMember, nothing is appended to Parameters.
                            CompilationUnitStore.ParameterList(this);
                        }

                        CompilationUnitStore.Step(12);

                        BlockParser3 addBlock = new BlockParser3(this, CompilationUnitStore);

                        int tokenType = CompilationUnitStore.NextToken.Type;
                        while (tokenType != 13 && !(CompilationUnitStore.NextToken.Equals((IToken)Token.KeywordCode41) && CompilationUnitStore.LookUpToken(1).Equals((IToken)Token.KeywordCode0)))
                        {
                            // Passes RegionStore.Clone() to each ParseStatements call, where
                            // ParseMember passes RegionStore itself.
                            addBlock.ParseStatements(RegionStore.Clone());
                            tokenType = CompilationUnitStore.NextToken.Type;
                        }

                        AddBlockSlot = addBlock;

                        // The accessor's own closing pair is consumed here, as in ParseMember, so
                        // the loop can move on to the next accessor token.
                        CompilationUnitStore.Step(Token.KeywordCode41);
                        CompilationUnitStore.Step(Token.KeywordCode0);

                        AddRegionSlot.EndLine = addBlock.Region.EndLine;
                        AddRegionSlot.EndColumn = addBlock.Region.EndColumn;
                        AddRegionSlot.EndOffset = addBlock.Region.EndOffset;

                        CompilationUnitStore.MatchStatementTerminator();
                    }
                    else if (CompilationUnitStore.NextToken.Equals(Token.KeywordCode102))
                    {
                        CompilationUnitStore.Step(Token.KeywordCode102);
                        // Mirrors the KeywordCode0 branch for the Remove slot, again discarding
                        // parameters and attributes and rebuilding only the region and block.
                        RemoveRegionSlot = accessorRegion.Clone();

                        if (CompilationUnitStore.NextToken.Equals(Token.SeparatorCode2))
                        {
                            CompilationUnitStore.ParameterList(this);
                        }

                        CompilationUnitStore.Step(12);

                        BlockParser3 removeBlock = new BlockParser3(this, CompilationUnitStore);

                        int tokenType = CompilationUnitStore.NextToken.Type;
                        while (tokenType != 13 && !(CompilationUnitStore.NextToken.Equals((IToken)Token.KeywordCode41) && CompilationUnitStore.LookUpToken(1).Equals((IToken)Token.KeywordCode102)))
                        {
                            removeBlock.ParseStatements(RegionStore.Clone());
                            tokenType = CompilationUnitStore.NextToken.Type;
                        }

                        RemoveBlockSlot = removeBlock;

                        CompilationUnitStore.Step(Token.KeywordCode41);
                        CompilationUnitStore.Step(Token.KeywordCode102);

                        RemoveRegionSlot.EndLine = removeBlock.Region.EndLine;
                        RemoveRegionSlot.EndColumn = removeBlock.Region.EndColumn;
                        RemoveRegionSlot.EndOffset = removeBlock.Region.EndOffset;

                        // Each accessor ends by matching a statement terminator, leaving the next
                        // token ready for the loop test.
                        CompilationUnitStore.MatchStatementTerminator();
                    }
                    else if (CompilationUnitStore.NextToken.Equals(Token.KeywordCode99))
                    {
                        CompilationUnitStore.Step(Token.KeywordCode99);
                        // Mirrors the other two branches for the RaiseEvent slot, with a block
                        // closed by KeywordCode41 followed by KeywordCode99.
                        RaiseEventRegionSlot = accessorRegion.Clone();

                        if (CompilationUnitStore.NextToken.Equals(Token.SeparatorCode2))
                        {
                            CompilationUnitStore.ParameterList(this);
                        }

                        CompilationUnitStore.Step(12);

                        BlockParser3 raiseBlock = new BlockParser3(this, CompilationUnitStore);

                        int tokenType = CompilationUnitStore.NextToken.Type;
                        while (tokenType != 13 && !(CompilationUnitStore.NextToken.Equals((IToken)Token.KeywordCode41) && CompilationUnitStore.LookUpToken(1).Equals((IToken)Token.KeywordCode99)))
                        {
                            raiseBlock.ParseStatements(RegionStore.Clone());
                            tokenType = CompilationUnitStore.NextToken.Type;
                        }

                        RaiseEventBlockSlot = raiseBlock;

                        CompilationUnitStore.Step(Token.KeywordCode41);
                        CompilationUnitStore.Step(Token.KeywordCode99);

                        // The region end comes from the block just built, so RaiseEventRegionSlot
                        // matches the newly stored RaiseEventBlockSlot.
                        RaiseEventRegionSlot.EndLine = raiseBlock.Region.EndLine;
                        RaiseEventRegionSlot.EndColumn = raiseBlock.Region.EndColumn;
                        RaiseEventRegionSlot.EndOffset = raiseBlock.Region.EndOffset;

                        CompilationUnitStore.MatchStatementTerminator();
                    }
                }
            }
        }
    }
}
