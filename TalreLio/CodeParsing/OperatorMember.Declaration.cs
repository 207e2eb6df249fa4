using System;
using System.Collections;
using System.Globalization;
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
    internal sealed class OperatorDeclaration : OperatorMember
    {
        /// <summary>
        /// Joined with the declaring type's fully qualified name and the operator's source text, so
        /// a parent named "A.B" and an operator written "+" give "A.B.+".
        /// </summary>
        private const string NameFormat = "{0}.{1}";
        /// <summary>
        /// This name and the explicit one below are stored as both OperatorIdentifier and
        /// FullyQualifiedName for conversion operators, with no parent type prefix.
        /// </summary>
        private const string ImplicitName = "op_Implicit";
        private const string ExplicitName = "op_Explicit";

        // constructor
        /// <summary>
        /// Creates a new instance of <see cref="OperatorDeclaration"/> with default values.
        /// </summary>
        public OperatorDeclaration(ICompilationUnit compilationUnit, IRegion declaringRegion, IType declaringType, AttributeSectionCollection attributes, MemberModifiers modifiers, IRegion biggerRegion)
        {
            RegionStore = declaringRegion;
            parentType = declaringType;
            CompilationUnitStore = compilationUnit;
            ProjectFileStore = compilationUnit.ProjectFile;
            // The interface flag is set only for declaring types of type InterfaceDeclaration3.
            if (declaringType is InterfaceDeclaration3)
            {
                interfaceContentFlag = true;
            }
            // Attribute sections are adopted only when the collection is non-null and non-empty,
            // and are then reparented to this declaration; otherwise attributeSections keeps
            // whatever value it already had.
            if (attributes != null)
                if (attributes.Count > 0)
                {
                    this.attributeSections = attributes;
                    if (this.attributeSections != null)
                        this.attributeSections.SetParent(this);
                }
            this.modifiers = modifiers;
            ModifiersRegionStore = biggerRegion;
            // This is the default return type, kept only when the header has no return type
            // clause.
            ReturnTypeStore = new TypeReference(@"System.Void");
            // The identifier starts with an empty name; ParseOperatorDeclaration replaces it with
            // the operator text, but ParseConversionOperator leaves it as is.
            DeclarationIdentifierStore = IdentifierFactory.CreateIdentifier(string.Empty, declaringRegion, this, IdentifierType.Operator);
        }

        /// <summary>
        /// Parses a conversion operator header and body. It reads the conversion kind, steps over
        /// two fixed keywords, and reads an optional parameter list and an optional return type
        /// with attributes. It then parses body statements until the closing form, and finally
        /// matches the statement terminator.
        /// </summary>
        internal void ParseConversionOperator()
        {
            // If neither conversion kind token is next, CastKind and both names keep their earlier
            // values.
            if (CompilationUnitStore.NextToken.Equals(Token.KeywordCode148))
            {
                // The results of Step are not used here or elsewhere in this class, so parsing
                // never branches on whether a step matched.
                bool isAdvanced = CompilationUnitStore.Step(Token.KeywordCode148);
                CastKind = OperatorConversion.Implicit;
                OperatorIdentifier = FullyQualifiedNameStore = ImplicitName;
            }
            else if (CompilationUnitStore.NextToken.Equals(Token.KeywordCode143))
            {
                bool isAdvanced = CompilationUnitStore.Step(Token.KeywordCode143);
                CastKind = OperatorConversion.Explicit;
                OperatorIdentifier = FullyQualifiedNameStore = ExplicitName;
            }

            // These two keyword steps are taken in this fixed order, after the conversion kind
            // token.
            bool advanced = CompilationUnitStore.Step(Token.KeywordCode137);
            bool advanced3 = CompilationUnitStore.Step(Token.KeywordCode28);
            if (CompilationUnitStore.NextToken.Equals(Token.SeparatorCode2))
            {
                // The region of LookUpToken(1) is collapsed to zero width at its start, so
                // parameterSpan marks a position rather than a span.
                parameterSpan = CompilationUnitStore.LookUpToken(1).Region;
                parameterSpan.EndLine = parameterSpan.StartLine;
                parameterSpan.EndColumn = parameterSpan.StartColumn;
                parameterSpan.EndOffset = parameterSpan.StartOffset;
                Parameters = CompilationUnitStore.ParameterList(this);
            }

            // The return type clause is optional. Attributes written before the type are appended
            // to any sections from the constructor, or become the sections if there were none.
            if (CompilationUnitStore.NextToken.Equals(Token.KeywordCode5))
            {
                bool advanced1 = CompilationUnitStore.Step(Token.KeywordCode5);

                if (CompilationUnitStore.NextToken.Equals(Token.OperatorCode18))
                {
                    if (attributeSections != null)
                        attributeSections.AddRange(CompilationUnitStore.ParseAttributes(this));
                    else
                        attributeSections = CompilationUnitStore.ParseAttributes(this);
                }

                // A fresh TypeReference replaces the System.Void default and parses itself from
                // the current token stream.
                ReturnTypeStore = new TypeReference();
                ((TypeReference)ReturnTypeStore).Parse(CompilationUnitStore);
            }

            // The preprocessing state is saved before the body is consumed, here and in
            // ParseOperatorDeclaration.
            SavePreprocessingState(CompilationUnitStore);

            // PrepareAnalysis takes this step only when the next token has type 12; here it is
            // taken unconditionally.
            bool advanced2 = CompilationUnitStore.Step(12);

            BlockParser3 parserDelegate = new BlockParser3(this, CompilationUnitStore);
            IToken current = CompilationUnitStore.LookUpToken(1);
            // Statements are parsed until the next token has type 13, or until it is KeywordCode41
            // and LookUpToken(1) is one of the seven listed keywords. `current` is refreshed after
            // each ParseStatements call so that the stop test sees the new position.
            while (CompilationUnitStore.NextToken.Type != 13 && (!CompilationUnitStore.NextToken.Equals(Token.KeywordCode41) || (!current.Equals(Token.KeywordCode116) && !current.Equals(Token.KeywordCode52) && !current.Equals(Token.KeywordCode137) && !current.Equals(Token.KeywordCode21) && !current.Equals(Token.KeywordCode115) && !current.Equals(Token.KeywordCode64) && !current.Equals(Token.KeywordCode73))))
            {
                parserDelegate.ParseStatements(RegionStore);
                current = CompilationUnitStore.LookUpToken(1);
            }

            // The block parser is kept as the statement block even when the loop parsed nothing.
            statementBlock = parserDelegate;

            // Only when the stop pair ends in KeywordCode137 are both of its tokens consumed as
            // this declaration's closing. For the other six keywords, the pair is left in the
            // stream.
            if (current.Equals(Token.KeywordCode137))
            {
                bool advanced4 = CompilationUnitStore.Step(Token.KeywordCode41);
                bool advanced5 = CompilationUnitStore.Step(Token.KeywordCode137);
            }

            // The declaration's region is extended to the current token before the terminator is
            // matched.
            CompilationUnitStore.CurrentToken.UpdateEndOfRegion(RegionStore);
            CompilationUnitStore.MatchStatementTerminator();
        }

        /// <summary>
        /// Parses an overloaded operator. The source text of the operator token becomes the
        /// identifier and the qualified name. The token, or its value, is kept so it can be mapped
        /// to an op_ name after the parameters are read, because the plus and minus mappings depend
        /// on the parameter count.
        /// </summary>
        internal void ParseOperatorDeclaration()
        {
            bool advanced = CompilationUnitStore.Step(Token.KeywordCode137);
            // OriginalValue keeps the operator's spelling as written; it stays the identifier if
            // no mapping below applies.
            string text = OperatorIdentifier = CompilationUnitStore.NextToken.OriginalValue;
            DeclarationIdentifierStore = IdentifierFactory.CreateIdentifier(text, RegionStore, this, IdentifierType.Operator);
            string nameFormat = NameFormat;
            object[] objArray = new object[2] { parentType.FullyQualifiedName, text };
            FullyQualifiedNameStore = string.Format(CultureInfo.InvariantCulture, nameFormat, objArray);

            object parsedValue = null;
            // For tokens of type 3, the token's Value is kept, and an int value is later looked up
            // in OperatorTable. Any other token is kept whole and compared against keyword tokens.
            if (CompilationUnitStore.NextToken.Type == 3)
                parsedValue = CompilationUnitStore.NextToken.Value;
            else
                parsedValue = CompilationUnitStore.NextToken;

            // The operator token is consumed whatever its kind.
            CompilationUnitStore.Step();

            if (CompilationUnitStore.NextToken.Equals(Token.SeparatorCode2))
            {
                parameterSpan = CompilationUnitStore.LookUpToken(1).Region;
                parameterSpan.EndLine = parameterSpan.StartLine;
                parameterSpan.EndColumn = parameterSpan.StartColumn;
                parameterSpan.EndOffset = parameterSpan.StartOffset;
                Parameters = CompilationUnitStore.ParameterList(this);
            }

            if (CompilationUnitStore.NextToken.Equals(Token.KeywordCode5))
            {
                bool advanced1 = CompilationUnitStore.Step(Token.KeywordCode5);
                if (CompilationUnitStore.NextToken.Equals(Token.OperatorCode18))
                {
                    if (attributeSections != null)
                        attributeSections.AddRange(CompilationUnitStore.ParseAttributes(this));
                    else
                        attributeSections = CompilationUnitStore.ParseAttributes(this);
                    // Unlike in ParseConversionOperator, sections gathered in the return type
                    // clause are reparented here.
                    if (attributeSections != null)
                        attributeSections.SetParent(this);
                }

                ReturnTypeStore = new TypeReference();
                ((TypeReference)ReturnTypeStore).Parse(CompilationUnitStore);
            }

            // The mapping starts from the source text. Listed keyword tokens and the spellings
            // "IsTrue" and "IsFalse" map to fixed op_ names, while int values go through
            // OperatorTable. Anything unmatched keeps the source text.
            if (parsedValue != null)
            {
                try
                {
                    string value = OperatorIdentifier;

                    if (parsedValue is IToken)
                    {
                        if (((IToken)parsedValue).Equals(Token.KeywordCode121))
                            value = "op_True";
                        else if (((IToken)parsedValue).Equals(Token.KeywordCode48))
                            value = "op_False";
                        else if (((IToken)parsedValue).Equals(Token.KeywordCode3))
                            value = "op_BitwiseAnd";
                        else if (((IToken)parsedValue).Equals(Token.KeywordCode89))
                            value = "op_BitwiseOr";
                        else if (((IToken)parsedValue).Equals(Token.KeywordCode132))
                            value = "op_ExclusiveOr";
                        else if (((IToken)parsedValue).Equals(Token.KeywordCode68))
                            value = "op_Like";
                        else if (((IToken)parsedValue).Equals(Token.KeywordCode72))
                            value = "op_Modulus";
                        else if (((IToken)parsedValue).Equals(Token.KeywordCode81))
                            value = "op_OnesComplement";
                        else if (string.Equals(((IToken)parsedValue).OriginalValue, "IsTrue"))
                            value = "op_True";
                        else if (string.Equals(((IToken)parsedValue).OriginalValue, "IsFalse"))
                            value = "op_False";
                    }
                    else if (parsedValue is int)
                    {
                        // For example, value 1 with two parameters first gets "op_UnaryNegation"
                        // from the table and is then switched to "op_Subtraction". With one
                        // parameter, or with Parameters null, it stays unary. A value absent from
                        // the table, such as 4, leaves the source text.
                        if (OperatorTable.OperatorNames.Contains(parsedValue))
                        {
                            value = OperatorTable.OperatorNames[parsedValue].ToString();

                            switch ((int)parsedValue)
                            {
                                case 0: // UnaryPlus
                                    {
                                        if (Parameters != null)
                                        {
                                            if (Parameters.Count > 1) // BinaryPlus
                                                value = "op_Addition";
                                        }

                                        break;
                                    }

                                case 1: // UnaryNegation
                                    {
                                        if (Parameters != null)
                                        {
                                            if (Parameters.Count > 1) // BinaryNegation
                                                value = "op_Subtraction";
                                        }

                                        break;
                                    }
                            }
                        }
                    }
                    // Only OperatorIdentifier is remapped; FullyQualifiedNameStore keeps the
                    // parent name plus the source text.
                    OperatorIdentifier = value;
                }
                catch (Exception) { }
            }

            SavePreprocessingState(CompilationUnitStore);

            bool advanced2 = CompilationUnitStore.Step(12);

            BlockParser3 parserDelegate = new BlockParser3(this, CompilationUnitStore);
            IToken current = CompilationUnitStore.LookUpToken(1);
            while (CompilationUnitStore.NextToken.Type != 13 && (!CompilationUnitStore.NextToken.Equals(Token.KeywordCode41) || (!current.Equals(Token.KeywordCode116) && !current.Equals(Token.KeywordCode52) && !current.Equals(Token.KeywordCode137) && !current.Equals(Token.KeywordCode21) && !current.Equals(Token.KeywordCode115) && !current.Equals(Token.KeywordCode64) && !current.Equals(Token.KeywordCode73))))
            {
                parserDelegate.ParseStatements(RegionStore);
                current = CompilationUnitStore.LookUpToken(1);
            }

            statementBlock = parserDelegate;

            if (current.Equals(Token.KeywordCode137))
            {
                bool advanced4 = CompilationUnitStore.Step(Token.KeywordCode41);
                bool advanced5 = CompilationUnitStore.Step(Token.KeywordCode137);
            }

            CompilationUnitStore.CurrentToken.UpdateEndOfRegion(RegionStore);
            CompilationUnitStore.MatchStatementTerminator();
        }

        /// <summary>
        /// Parses only a body, with no header. It uses the same stop test as the two parse methods
        /// but passes a clone of RegionStore to ParseStatements. It does not consume the closing
        /// pair, update the region end, or match a terminator.
        /// </summary>
        internal override void PrepareAnalysis()
        {
            int current = CompilationUnitStore.NextToken.Type;
            if (current == 12)
            {
                bool advanced = CompilationUnitStore.Step(12);
            }

            BlockParser3 parserDelegate = new BlockParser3(this, CompilationUnitStore);
            IToken second = CompilationUnitStore.LookUpToken(1);
            while (CompilationUnitStore.NextToken.Type != 13 && (!CompilationUnitStore.NextToken.Equals(Token.KeywordCode41) || (!second.Equals(Token.KeywordCode116) && !second.Equals(Token.KeywordCode52) && !second.Equals(Token.KeywordCode137) && !second.Equals(Token.KeywordCode21) && !second.Equals(Token.KeywordCode115) && !second.Equals(Token.KeywordCode64) && !second.Equals(Token.KeywordCode73))))
            {
                parserDelegate.ParseStatements(RegionStore.Clone());
                second = CompilationUnitStore.LookUpToken(1);
            }

            statementBlock = parserDelegate;
        }
    }

    // for mapping reasons use a sorted list
    // we go into different branches and to specify which of them we need
    // we use the sorted list to retrieve the correct string
    internal sealed class OperatorTable
    {
        /// <summary>
        /// The keys are ints, and Contains and the indexer take object keys, so the boxed int from
        /// the token's Value finds its entry directly. The keys are not contiguous; missing keys
        /// produce no mapping.
        /// </summary>
        public static SortedList OperatorNames = new SortedList();

        /// <summary>
        /// The static constructor fills the list once, before OperatorTable is first used.
        /// </summary>
        static OperatorTable()
        {
            // Keys 0 and 1 hold the unary names; their binary forms are substituted by the switch
            // in ParseOperatorDeclaration according to the parameter count.
            OperatorNames.Add(0, "op_UnaryPlus");
            OperatorNames.Add(1, "op_UnaryNegation");
            OperatorNames.Add(2, "op_Multiply");
            OperatorNames.Add(3, "op_Division");
            OperatorNames.Add(5, "op_IntegerDivision");
            OperatorNames.Add(33, "op_Concatenate");
            OperatorNames.Add(31, "op_LeftShift");
            OperatorNames.Add(32, "op_RightShift");
            OperatorNames.Add(7, "op_Equality");
            OperatorNames.Add(16, "op_Inequality");
            OperatorNames.Add(18, "op_LessThan");
            OperatorNames.Add(17, "op_GreaterThan");
            OperatorNames.Add(20, "op_GreaterThanOrEqual");
            OperatorNames.Add(19, "op_LessThanOrEqual");
        }
    }
}
