/*
 * Parses a type reference from a compilation unit's token stream into this return-type object, or
 * checks whether the next tokens form a type without building one. Parse looks at the first token
 * and takes one of three paths: a tuple form whose elements become generic arguments, a predefined
 * keyword type, or a qualified name that may carry a global prefix, which ParseQualifiedName
 * handles segment by segment through the private Parse. After the name it counts asterisks as
 * pointers, may consume an OpenParen and set parsedGenericTypes, and reads array ranks in
 * ParseArrayDimensions. IsValidType walks the same grammar but only steps tokens and returns false
 * where Parse would build or throw. Every method advances cu's shared token position and stores
 * results in this instance's fields, such as the pointer count and the identifier list.
 */
namespace Parsing
{
    using System;
    using System.Collections;
    using System.Globalization;
    using System.Text;
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core.Services;

    /// <summary>
    /// A return type built from parsed tokens; the Parse methods, not the constructors, fill in its
    /// identifiers, generic arguments, pointers and array dimensions.
    /// </summary>
    internal sealed class ParsedReturnType : ReturnTypeBase
    {
        #region Public Constructors

        // <summary>
        //  Initializes a new instance of ParsedReturnType
        // </summary>
        public ParsedReturnType()
        {
            // When SqlService.UseDB is set, a record is created and its result is stored in
            // Identifier; otherwise this constructor leaves every field at its default.
            if (SqlService.UseDB)
            {
                this.Identifier = SqlService.CreateRecord((string)string.Empty);
            }
        }

        // <summary>
        //  Initializes a new instance of ParsedReturnType
        // </summary>
        // <param name="ns">namespace</param>
        public ParsedReturnType(string ns)
        {
            // With the database enabled, the namespace goes only to CreateRecord and is not stored
            // in ns; in both cases the name and pointer fields are reset afterwards.
            if (SqlService.UseDB)
            {
                this.Identifier = SqlService.CreateRecord(ns);
            }
            else
            {
                this.ns = ns;
            }

            this.fullyQualifiedName = null;
            this.numPointers = 0;
        }

        #endregion Public Constructors

        #region Internal Methods

        /// <summary>
        /// Enables rank, generics and the reset flag; tuple elements are parsed through this
        /// overload.
        /// </summary>
        internal void Parse(ICompilationUnit cu)
        {
            Parse(cu, true, true);
        }

        internal void Parse(ICompilationUnit cu, bool parseRank, bool parseGenerics)
        {
            Parse(cu, parseRank, parseGenerics, true);
        }

        /// <summary>
        /// Uses rank and generics checks; the recursive checks for tuple elements call this
        /// overload.
        /// </summary>
        internal bool IsValidType(ICompilationUnit cu)
        {
            return(IsValidType(cu, true, true));
        }

        /// <summary>
        /// Follows the same branches as the four-argument Parse but builds no identifiers,
        /// returning false at the first unmet expectation. Consumed tokens stay consumed, and ns,
        /// numPointers and parsedGenericTypes still change on this instance. Any exception,
        /// including a failed cast of cu to CSharpCompilationUnitParser, is swallowed and yields
        /// false.
        /// </summary>
        internal bool IsValidType(ICompilationUnit cu, bool parseRank, bool parseGenerics)
        {
            try
            {
                // Tuple form: elements up to the Colon token are checked one by one; if end of
                // file comes first, the Colon check below returns false.
                if(cu.NextToken.Equals(TokenKinds.Identifier))
                {
                    this.ns = "System.ValueTuple";
                    cu.Step(TokenKinds.Identifier);

                    while(!cu.NextToken.Equals(TokenKinds.Colon) &&
                          cu.NextToken.Type != TokenType.EndOfFile)
                    {
                        // The recursive check runs on this same instance, so asterisks found
                        // inside elements are added to this object's numPointers.
                        if(!IsValidType(cu))
                        {
                            return(false);
                        }

                        // Each element may be followed by an Identifier-type token and then an
                        // OpenBracket token; both are optional.
                        if(cu.NextToken.Type == TokenType.Identifier)
                        {
                            cu.Step(TokenType.Identifier);
                        }

                        if(cu.NextToken.Equals(TokenKinds.OpenBracket))
                        {
                            cu.Step(TokenKinds.OpenBracket);
                        }
                    }

                    if(!cu.NextToken.Equals(TokenKinds.Colon))
                    {
                        return(false);
                    }

                    cu.Step(TokenKinds.Colon);
                }
                else if(cu.NextToken.Type == TokenType.Predefined)
                {
                    if(cu.NextToken.Equals(TokenKinds.PredefinedPrefix))
                    {
                        cu.Step(TokenKinds.PredefinedPrefix);
                    }

                    // Only keywords that Keywords.IsType accepts, or Dynamic, count as types; a
                    // prefix alone is not enough.
                    if(cu.Analyzer.Keywords.IsType((Keyword)cu.NextToken.Value) ||
                       cu.NextToken.Value.Equals(Keyword.Dynamic))
                    {
                        cu.Step(TokenType.Predefined);
                    }
                    else
                    {
                        return(false);
                    }
                }
                else if((cu.NextToken.Type == TokenType.Identifier) ||
                        (cu.NextToken.Equals(TokenKinds.Global) && cu.LookUpToken(1).Equals(TokenKinds.Keyword2)))
                {
                    // Global is consumed only together with a following Keyword2, the same pair
                    // the branch condition requires when the next token is not an identifier.
                    if(cu.NextToken.Equals(TokenKinds.Global))
                    {
                        if(cu.LookUpToken(1).Equals(TokenKinds.Keyword2))
                        {
                            cu.Step(TokenKinds.Global);
                            cu.Step(TokenKinds.Keyword2);
                        }
                    }

                    if(cu.NextToken.Type == TokenType.Identifier ||
                       cu.NextToken.Type == TokenType.Predefined)
                    {
                        cu.IdentifierOrKeyword();

                        // A name followed by OpenAngle is valid only if the parser's
                        // IsGenericArgumentList accepts the list that follows.
                        if(cu.NextToken.Equals(TokenKinds.OpenAngle))
                        {
                            if(!((CSharpCompilationUnitParser)cu).IsGenericArgumentList())
                            {
                                return(false);
                            }
                        }
                    }
                    else
                    {
                        return(false);
                    }

                    // CloseParen and Keyword2 both act as segment separators, and each must be
                    // followed by another name or the type is invalid.
                    while(cu.NextToken.Equals(TokenKinds.CloseParen) ||
                          cu.NextToken.Equals(TokenKinds.Keyword2))
                    {
                        cu.Step();

                        if(cu.NextToken.Type == TokenType.Identifier ||
                           cu.NextToken.Type == TokenType.Predefined)
                        {
                            cu.IdentifierOrKeyword();

                            if(cu.NextToken.Equals(TokenKinds.OpenAngle))
                            {
                                if(!((CSharpCompilationUnitParser)cu).IsGenericArgumentList())
                                {
                                    return(false);
                                }
                            }
                        }
                        else
                        {
                            return(false);
                        }
                    }
                }
                else
                {
                    // When no name or keyword type is present, a Keyword token followed by
                    // EndOfStatement is accepted, but only while rank parsing is on.
                    if(parseRank &&
                       cu.NextToken.Equals(TokenKinds.Keyword) &&
                       cu.LookUpToken(1).Equals(TokenKinds.EndOfStatement))
                    {
                        cu.Step(TokenKinds.Keyword);
                        cu.Step(TokenKinds.EndOfStatement);
                    }
                    else
                    {
                        return(false);
                    }
                }

                // Asterisks are accepted both before and after the optional OpenParen; Parse
                // counts the later ones in ParseArrayDimensions.
                while(cu.NextToken.Equals(TokenKinds.Asterisk))
                {
                    cu.Step(TokenKinds.Asterisk);
                    this.numPointers++;
                }

                if(parseGenerics)
                {
                    if(cu.NextToken.Equals(TokenKinds.OpenParen))
                    {
                        cu.Step(TokenKinds.OpenParen);
                        this.parsedGenericTypes = true;
                    }
                }

                while(cu.NextToken.Equals(TokenKinds.Asterisk))
                {
                    cu.Step(TokenKinds.Asterisk);
                    this.numPointers++;
                }

                // Each array group is an Arrow, any number of OpenBracket tokens and a required
                // Dot; here the brackets are only skipped, while ParseArrayDimensions turns their
                // count into a rank.
                while(parseRank && cu.NextToken.Equals(TokenKinds.Arrow))
                {
                    cu.Step(TokenKinds.Arrow);

                    while(cu.NextToken.Equals(TokenKinds.OpenBracket))
                    {
                        cu.Step(TokenKinds.OpenBracket);
                    }

                    if(cu.NextToken.Equals(TokenKinds.Dot))
                    {
                        cu.Step(TokenKinds.Dot);
                    }
                    else
                    {
                        return(false);
                    }
                }

                return(true);
            }
            catch(Exception)
            {
            }

            return(false);
        }

        internal void Parse(ICompilationUnit cu, bool parseRank, bool parseGenerics, bool resetFlag)
        {
            // The region is captured before any token is consumed, so identifiers for predefined
            // types start at the first token, which is the predefined prefix when one is present.
            IRegion region = cu.NextToken.Region;

            // Tuple form: each element is parsed by a new ParsedReturnType with all options on and
            // stored as a generic argument, while ns is set to System.ValueTuple.
            if(cu.NextToken.Equals(TokenKinds.Identifier))
            {
                this.ns = "System.ValueTuple";
                cu.Step(TokenKinds.Identifier);

                while(!cu.NextToken.Equals(TokenKinds.Colon) && cu.NextToken.Type != TokenType.EndOfFile)
                {
                    ParsedReturnType item = new ParsedReturnType();
                    item.Parse(cu);
                    this.GenericArguments.Add(item);

                    if(cu.NextToken.Type == TokenType.Identifier)
                    {
                        cu.Step(TokenType.Identifier);
                    }

                    if(cu.NextToken.Equals(TokenKinds.OpenBracket))
                    {
                        cu.Step(TokenKinds.OpenBracket);
                    }
                }

                // This branch returns early, so it skips the pointer loop and the identifier
                // typing below; only the OpenParen flag and the array dimensions follow the Colon.
                cu.Step(TokenKinds.Colon);

                if(parseGenerics)
                {
                    if(cu.NextToken.Equals(TokenKinds.OpenParen))
                    {
                        cu.Step(TokenKinds.OpenParen);
                        this.parsedGenericTypes = true;
                    }
                }

                if(parseRank)
                {
                    // parseGenerics is passed as ParseArrayDimensions' resetFlag, so an OpenParen
                    // after the dimensions is consumed only when generics are parsed.
                    this.ParseArrayDimensions(cu, parseGenerics);
                }

                return;
            }
            else if(cu.NextToken.Type == TokenType.Predefined)
            {
                if(cu.NextToken.Equals(TokenKinds.PredefinedPrefix))
                {
                    this.hasPredefinedPrefix = true;
                    cu.Step(TokenKinds.PredefinedPrefix);
                }

                // Type keywords are lower-cased and mapped through KeywordTable, and
                // cu.GetFullTypeName resolves the result. A predefined token that is neither a
                // type keyword nor Dynamic is not consumed, adds no identifier, and raises no
                // error.
                if(cu.Analyzer.Keywords.IsType((Keyword)cu.NextToken.Value))
                {
                    string name = KeywordTable.GetTypeName(cu.NextToken.Value.ToString().ToLower(CultureInfo.InvariantCulture));
                    string fqn  = cu.GetFullTypeName(name);
                    this.FullyQualifiedName = fqn;
                    this.Identifiers.Add((IIdentifier)IdentifierFactory.CreateIdentifier(fqn, name, region, IdentifierType.ReturnType, null));
                    cu.Step(TokenType.Predefined);
                }
                else if(cu.NextToken.Value.Equals(Keyword.Dynamic))
                {
                    // Dynamic is not looked up in KeywordTable; its name is the keyword text with
                    // the first letter upper-cased, so "dynamic" becomes "Dynamic".
                    string strVal = cu.NextToken.Value.ToString();
                    char first    = char.ToUpper(strVal[0], CultureInfo.InvariantCulture);
                    string name   = string.Concat(first.ToString(), strVal.Substring(1));
                    string fqn    = cu.GetFullTypeName(name);
                    this.FullyQualifiedName = fqn;
                    this.Identifiers.Add((IIdentifier)IdentifierFactory.CreateIdentifier(fqn, name, region, IdentifierType.ReturnType, null));
                    cu.Step(TokenType.Predefined);
                }
            }
            else if(cu.NextToken.Type == TokenType.Identifier || (cu.NextToken.Equals(TokenKinds.Global) && cu.LookUpToken(1).Equals(TokenKinds.Keyword2)))
            {
                // resetFlag is handed to ParseQualifiedName as its parseGenerics argument, so it
                // decides whether an OpenAngle list after each name segment is parsed.
                this.ParseQualifiedName(cu, this.Identifiers, resetFlag);
            }
            else
            {
                throw new ParserException("error: type expected", cu);
            }

            // Counts pointer asterisks that directly follow the name; the loop also stops at end
            // of file.
            while(cu.NextToken.Type != TokenType.EndOfFile && cu.NextToken.Equals(TokenKinds.Asterisk))
            {
                cu.Step(TokenKinds.Asterisk);
                this.numPointers++;
            }

            if(parseGenerics)
            {
                if(cu.NextToken.Equals(TokenKinds.OpenParen))
                {
                    cu.Step(TokenKinds.OpenParen);
                    this.parsedGenericTypes = true;
                }
            }

            // Every collected identifier is parented to this object and typed Class and Reference,
            // then the last one is retyped GenericArgument and Reference. For segments A and B, A
            // stays Class|Reference and B becomes GenericArgument|Reference.
            if(this.Identifiers != null)
            {
                if(this.Identifiers.Count > 0)
                {
                    this.Identifiers.SetIdentifierParent(this);
                    this.Identifiers.SetIdentifierType(IdentifierType.Class | IdentifierType.Reference);
                    this.Identifiers.LastItem.Type = IdentifierType.GenericArgument | IdentifierType.Reference;
                }
            }

            if(parseRank)
            {
                this.ParseArrayDimensions(cu, parseGenerics);
            }
        }

        internal void ParseArrayDimensions(ICompilationUnit cu)
        {
            this.ParseArrayDimensions(cu, false);
        }

        /// <summary>
        /// Reads leading asterisks, then Arrow groups as ranks: each group starts at rank 1, adds
        /// one per OpenBracket and ends at a Dot. For example, Arrow Dot followed by Arrow
        /// OpenBracket OpenBracket Dot gives dimensions {1, 3}. With no group, null is passed to
        /// SetArrayDimensions.
        /// </summary>
        internal void ParseArrayDimensions(ICompilationUnit cu, bool resetFlag)
        {
            ArrayList rankList = new ArrayList();
            int count = 0;

            while(cu.NextToken.Equals(TokenKinds.Asterisk))
            {
                count++;
                cu.Step(TokenKinds.Asterisk);
            }

            while(cu.NextToken.Equals(TokenKinds.Arrow))
            {
                cu.Step(TokenKinds.Arrow);

                int rank = 1;

                while(cu.NextToken.Equals(TokenKinds.OpenBracket))
                {
                    rank++;
                    cu.Step(TokenKinds.OpenBracket);
                }

                rankList.Add(rank);
                cu.Step(TokenKinds.Dot);
            }

            int[] arrayDimensions = rankList.Count > 0 ? new int[rankList.Count] : null;
            int index             = 0;

            while(index < rankList.Count)
            {
                arrayDimensions[index] = (int)rankList[index];
                index++;
            }

            this.SetArrayDimensions(arrayDimensions);
            // Adds the asterisks counted here to the pointer count collected earlier in Parse,
            // so asterisks consumed before this call are kept.
            this.numPointers += count;

            // When resetFlag is set, an OpenParen after the dimensions is consumed and recorded in
            // parsedGenericTypes.
            if(resetFlag)
            {
                if(cu.NextToken.Equals(TokenKinds.OpenParen))
                {
                    cu.Step(TokenKinds.OpenParen);
                    this.parsedGenericTypes = true;
                }
            }
        }

        #endregion Internal Methods

        #region Private Methods

        /// <summary>
        /// Parses a name segment by segment: the first segment goes to the private Parse with no
        /// container, and each CloseParen or Keyword2 separator starts another. Any exception,
        /// including a ParserException thrown inside, is logged through the parser's
        /// handled-exception service and replaced by a ParserException naming the token type found
        /// at the point of failure.
        /// </summary>
        private void ParseQualifiedName(ICompilationUnit cu, IdentifierCollection identifiers, bool parseGenerics)
        {
            try
            {
                if(cu.NextToken.Equals(TokenKinds.Global))
                {
                    if(cu.LookUpToken(1).Equals(TokenKinds.Keyword2))
                    {
                        // A global prefix is recorded as an empty identifier of type
                        // OpenGenericArgumentListDelimiter at the Global token's region; both
                        // tokens are consumed after that.
                        identifiers.Add((IIdentifier)IdentifierFactory.CreateIdentifier(string.Empty, string.Empty, cu.NextToken.Region, IdentifierType.OpenGenericArgumentListDelimiter, null));
                        cu.Step(TokenKinds.Global);
                        cu.Step(TokenKinds.Keyword2);
                    }
                }

                this.Parse(cu, null, parseGenerics);

                while(cu.NextToken.Equals(TokenKinds.CloseParen) || cu.NextToken.Equals(TokenKinds.Keyword2))
                {
                    cu.Step();

                    IReturnType returnType = null;

                    // if this is a generic type, clone our current data
                    if(this.GenericArguments.Count > 0)
                    {
                        returnType = (IReturnType)Clone();

                        this.FullyQualifiedName = string.Empty;
                        this.fullyQualifiedName = null;
                        this.numPointers        = 0;
                        this.previousReturnType = returnType;

                        this.Identifiers        = new IdentifierCollection();
                        this.GenericArguments   = new ReturnTypeCollection();

                        this.parsedGenericTypes = false;
                        this.currentIndex       = -1;
                    }

                    this.Parse(cu, returnType, parseGenerics);
                }
            }
            catch(Exception ex)
            {
                ((CSharpCompilationUnitParser)cu).GetHandledExceptionService().LogExceptionHandler(ex);
                throw new ParserException(string.Format(CultureInfo.CurrentCulture, "error: invalid type '{0}'", new object[] { TokenKinds.GetTokenTypeName(cu.NextToken.Type) }), cu);
            }
        }

        /// <summary>
        /// Consumes one name segment and builds the identifier's full name from the container's
        /// name, or else from the name already on this object, joined with a dot. If
        /// GetFullyQualifiedName returns "A" and the token is "B", the identifier gets "A.B", and
        /// FullyQualifiedName becomes "A.B" unless previousReturnType is set.
        /// </summary>
        private void Parse(ICompilationUnit cu, IReturnType container, bool parseGenerics)
        {
            string existingFqn = this.GetFullyQualifiedName();
            StringBuilder partialTypeName = new StringBuilder();

            if(container != null)
            {
                partialTypeName.Append(((IClassContent)container).FullyQualifiedName);
            }
            else if(existingFqn != null)
            {
                if(existingFqn.Length > 0)
                {
                    partialTypeName.Append(existingFqn);
                }
            }

            if(partialTypeName != null)
            {
                if(partialTypeName.Length > 0)
                {
                    partialTypeName.Append(".");
                }
            }

            string strVal = string.Empty;

            if(cu.NextToken.Type == TokenType.Predefined)
            {
                // Predefined keywords inside a qualified name are mapped through KeywordTable, as
                // in the public Parse.
                strVal = KeywordTable.GetTypeName(cu.NextToken.Value.ToString().ToLower(CultureInfo.InvariantCulture));
            }
            else
            {
                strVal = cu.NextToken.Value.ToString();
            }

            ITypeIdentifier strIdent = null;

            partialTypeName.Append(strVal);
            strIdent = IdentifierFactory.CreateIdentifier(partialTypeName.ToString(), strVal, cu.NextToken.Region, IdentifierType.Class, null);
            this.Identifiers.Add((IIdentifier)strIdent);

            cu.IdentifierOrKeyword();

            // previousReturnType still holds the value left by the previous segment or by the
            // reset in ParseQualifiedName; when it is set, FullyQualifiedName keeps only the short
            // name while the identifier keeps the prefixed one.
            if(this.previousReturnType != null)
            {
                this.FullyQualifiedName = strVal;
            }
            else
            {
                if(existingFqn != null)
                {
                    if(existingFqn.Length > 0)
                    {
                        this.FullyQualifiedName = string.Concat(existingFqn, ".", strVal);
                    }
                    else
                    {
                        this.FullyQualifiedName = strVal;
                    }
                }
                else
                {
                    this.FullyQualifiedName = strVal;
                }
            }

            // The lower-case name field and the pointer count are cleared on each segment, so only
            // asterisks after the last segment are counted. previousReturnType then records this
            // segment's container for the next call.
            this.fullyQualifiedName = null;
            this.numPointers        = 0;
            this.previousReturnType = container;

            if(parseGenerics)
            {
                // An OpenAngle list is parsed into GenericArguments, and its count is appended
                // with a backtick to both names, so two arguments turn a partial name "A.List"
                // into "A.List`2". The segment's identifier then takes that name and the
                // GenericArgument type.
                if(cu.NextToken.Equals(TokenKinds.OpenAngle))
                {
                    cu.ParseGenericArguments(this.GenericArguments);

                    partialTypeName.Append(string.Concat("`", this.GenericArguments.Count.ToString()));
                    this.FullyQualifiedName = string.Concat(this.GetFullyQualifiedName(), "`", this.GenericArguments.Count.ToString());

                    if(strIdent != null)
                    {
                        strIdent.FullyQualifiedName = partialTypeName.ToString();
                        ((IIdentifier)strIdent).Type = IdentifierType.GenericArgument;
                    }
                }
            }
        }

        #endregion Private Methods
    }
}
