/*
 * Reads a type reference from the token stream of an ICompilationUnit and records it on this
 * return type: full name, identifier parts, generic or tuple element arguments, ref and nullable
 * flags, pointer level and array dimensions. TryParseType walks the same token shapes without
 * recording anything and reports the outcome as a bool, while ParseTypeName forwards to
 * ParseTypeNameFull, which throws a ParserException on unexpected input. ParseTypeNameFull picks a
 * branch by the first token, hands qualified names to ParseTypeParts, which calls
 * ParseSingleTypePart once per part, and finishes with ParseArrayRank. Both paths advance the
 * shared parser, so each call consumes the tokens it accepts.
 */
using System;
using System.Collections;
using System.Globalization;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace CodeParsing
{
	/// <summary>
	/// Parses type references into a return type.
	/// </summary>
	internal sealed class ReturnTypeParser : ReturnTypeBase
	{
        /// <summary>
        /// Token type and keyword values compared against parser.NextToken: IdentifierTokenType and
        /// KeywordTokenType choose the main branches, EndOfFileTokenType stops the tuple loops, and
        /// ArrayKeyword is matched against a keyword token's Value.
        /// </summary>
        private const int IdentifierTokenType = 1;
        private const int KeywordTokenType = 2;
        private const int EndOfFileTokenType = 15;
        private const int ArrayKeyword = 52;

        /// <summary>
        /// Used for tuple elements; with SqlService.UseDB true a record with an empty name is
        /// created and its id kept in RecordId, otherwise nothing is set, and unlike the named
        /// constructor it leaves ArrayDimensions and PointerLevel as they are.
        /// </summary>
        public
        ReturnTypeParser()
		{
            if (SqlService.UseDB == true)
            {
                RecordId = SqlService.CreateRecord(string.Empty);
            }
		}

        /// <summary>
        /// With the database on, the name goes only to SqlService.CreateRecord and FullNameText is
        /// not set; with it off, the name is stored in FullNameText. Both cases clear array
        /// dimensions and pointer level.
        /// </summary>
        public
        ReturnTypeParser(string fullyQualifiedName)
		{
            if (SqlService.UseDB == true)
            {
                RecordId = SqlService.CreateRecord(fullyQualifiedName);
            }
            else
            {
                FullNameText = fullyQualifiedName;
            }
			ArrayDimensions = null;
			PointerLevel = 0;
		}

        /// <summary>
        /// Parses a type reference with array ranks, nullable markers and generic arguments.
        /// </summary>
        /// <param name="parser">The parser containing all information to parse from</param>
        internal void
        ParseTypeName(ICompilationUnit parser)
        {
            ParseTypeName(parser, true, true);
        } // ParseTypeName

        /// <summary>
        /// Parses a type reference.
        /// </summary>
        /// <param name="parser">The parser containing all information to parse from</param>
        /// <param name="bParseArrayRank">True to parse array ranks [], otherwise false</param>
        /// <param name="bParseNullable">True to parse a nullable marker, otherwise false</param>
        internal void
        ParseTypeName(ICompilationUnit parser, bool bParseArrayRank, bool bParseNullable)
        {
            // Generic arguments are always requested here; only direct callers of
            // ParseTypeNameFull can turn them off.
            ParseTypeNameFull(parser, bParseArrayRank, bParseNullable, true);
        } // ParseTypeName

        /// <summary>
        /// Lookahead form that accepts array ranks and nullable markers; tuple elements are checked
        /// recursively through this overload.
        /// </summary>
        internal bool
        TryParseType(ICompilationUnit parser)
        {
            return TryParseType(parser, true, true);
        }

        /// <summary>
        /// Checks whether a type reference can be parsed at the current position.
        /// </summary>
        /// <param name="parser">The parser containing all information to parse from</param>
        /// <param name="bParseArrayRank">True to accept array ranks [], otherwise false</param>
        /// <param name="bParseNullable">True to accept a nullable marker, otherwise false</param>
        internal bool
        TryParseType(ICompilationUnit parser, bool bParseArrayRank, bool bParseNullable)
        {
            // Any exception thrown while stepping, including a failed cast to CSharpParser, is
            // caught below and turned into false, so callers only ever see the bool. The parser
            // position is not restored here.
            try
            {
                // Tuple form: each element is checked recursively, an identifier after an element
                // and a Punctuation7 token between elements are skipped, and reaching end of file
                // before Punctuation3 returns false. The tuple returns at once, so no pointer,
                // nullable or array suffix is checked after it.
                if (parser.NextToken.Equals(Token2.Punctuation2))
                {
                    this.FullNameText = "System.ValueTuple";
                    parser.Step(Token2.Punctuation2);
                    while (!parser.NextToken.Equals(Token2.Punctuation3) && parser.NextToken.Type != EndOfFileTokenType)
                    {
                        if (!TryParseType(parser))
                        {
                            return false;
                        }
                        if (parser.NextToken.Type == IdentifierTokenType)
                        {
                            parser.Step(IdentifierTokenType);
                        }
                        if (parser.NextToken.Equals(Token2.Punctuation7))
                        {
                            parser.Step(Token2.Punctuation7);
                        }
                    }
                    if (!parser.NextToken.Equals(Token2.Punctuation3))
                    {
                        return false;
                    }
                    parser.Step(Token2.Punctuation3);
                    return true;
                }
                else if (parser.NextToken.Type == KeywordTokenType)
                {
                    // An optional Keyword57 is skipped, then the keyword must be a type keyword or
                    // equal ArrayKeyword; anything else fails the check.
                    if (parser.NextToken.Equals(Token2.Keyword57))
                    {
                        parser.Step(Token2.Keyword57);
                    }
                    if (parser.Analyzer.Keywords.IsType((int)parser.NextToken.Value) || object.Equals(parser.NextToken.Value, ArrayKeyword))
                    {
                        parser.Step(KeywordTokenType);
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (parser.NextToken.Type == IdentifierTokenType || (parser.NextToken.Equals(Token2.ContextualGlobal) && parser.LookUpToken(1).Equals(Token2.Operator35)))
                {
                    // A leading ContextualGlobal is consumed only together with the Operator35
                    // that follows it.
                    if (parser.NextToken.Equals(Token2.ContextualGlobal))
                    {
                        if (parser.LookUpToken(1).Equals(Token2.Operator35))
                        {
                            parser.Step(Token2.ContextualGlobal);
                            parser.Step(Token2.Operator35);
                        }
                    }
                    // Each pass takes one identifier or keyword part and optional generic
                    // arguments, and continues only if a Punctuation6 or Operator35 separator
                    // follows; a separator not followed by a name makes the next pass return
                    // false.
                    while (true)
                    {
                        if (parser.NextToken.Type != IdentifierTokenType && parser.NextToken.Type != KeywordTokenType)
                        {
                            return false;
                        }
                        parser.IdentifierOrKeyword();
                        if (parser.NextToken.Equals(Token2.Operator11) && !((CSharpParser)parser).TryParseGenericArguments())
                        {
                            return false;
                        }
                        if (!parser.NextToken.Equals(Token2.Punctuation6) && !parser.NextToken.Equals(Token2.Operator35))
                        {
                            break;
                        }
                        parser.Step();
                    }
                }
                else
                {
                    return false;
                }

                // Suffixes are checked in the same order ParseTypeNameFull and ParseArrayRank
                // consume them: Operator2 markers, one optional Operator13 when bParseNullable,
                // more Operator2 markers, then array ranks.
                while (parser.NextToken.Equals(Token2.Operator2))
                {
                    parser.Step(Token2.Operator2);
                }
                if (bParseNullable && parser.NextToken.Equals(Token2.Operator13))
                {
                    parser.Step(Token2.Operator13);
                }
                while (parser.NextToken.Equals(Token2.Operator2))
                {
                    parser.Step(Token2.Operator2);
                }
                // Each rank group may hold any number of Punctuation7 tokens but must close with
                // Punctuation5, or the check fails.
                while (bParseArrayRank && parser.NextToken.Equals(Token2.Punctuation4))
                {
                    parser.Step(Token2.Punctuation4);
                    while (parser.NextToken.Equals(Token2.Punctuation7))
                    {
                        parser.Step(Token2.Punctuation7);
                    }
                    if (parser.NextToken.Equals(Token2.Punctuation5))
                    {
                        parser.Step(Token2.Punctuation5);
                    }
                    else
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Parses a type reference.
        /// </summary>
        /// <param name="parser">The parser containing all information to parse from</param>
        /// <param name="bParseArrayRank">True to parse array ranks [], otherwise false</param>
        /// <param name="bParseNullable">True to parse a nullable marker, otherwise false</param>
        /// <param name="bParseGenericArguments">True to parse generic arguments, otherwise false</param>
        internal void
        ParseTypeNameFull(ICompilationUnit parser, bool bParseArrayRank, bool bParseNullable, bool bParseGenericArguments)
        {
			// Region of the first token, reused for identifiers created in the keyword branch so
			// they point at the keyword itself.
			IRegion region = parser.NextToken.Region;
			#region
            // Tuple: each element is parsed into its own ReturnTypeParser with all options on and
            // stored in GenericArguments in source order; an identifier after an element is
            // stepped over and not kept. Returning here skips pointer, nullable and array handling
            // and the identifier marking below.
            if (parser.NextToken.Equals(Token2.Punctuation2))
            {
                this.FullyQualifiedName = "System.ValueTuple";
                parser.Step(Token2.Punctuation2);
                while (!parser.NextToken.Equals(Token2.Punctuation3) && parser.NextToken.Type != EndOfFileTokenType)
                {
                    ReturnTypeParser element = new ReturnTypeParser();
                    element.ParseTypeName(parser);
                    GenericArguments.Add(element);
                    if (parser.NextToken.Type == IdentifierTokenType)
                    {
                        parser.Step(IdentifierTokenType);
                    }
                    if (parser.NextToken.Equals(Token2.Punctuation7))
                    {
                        parser.Step(Token2.Punctuation7);
                    }
                }
                parser.Step(Token2.Punctuation3);
                return;
            }
			#endregion
            if (parser.NextToken.Type == KeywordTokenType)
            {
				#region
                // Keyword57 only sets RefFlag; the type keyword after it is what gets resolved.
                if (parser.NextToken.Equals(Token2.Keyword57))
                {
					this.RefFlag = true;
                    parser.Step(Token2.Keyword57);
                }
                // Keyword types are mapped to their type name before resolution: int stays int, and
                // its full name is System.Int32 whatever the usings.
                if (parser.Analyzer.Keywords.IsType((int)parser.NextToken.Value))
                {
                    string typeName = KeywordNames2.GetTypeName(parser.NextToken.ToString());
                    string fullTypeName = parser.GetFullTypeName(typeName);
                    this.FullyQualifiedName = fullTypeName;
                    Identifiers.Add(TypeIdentifierFactory.Create(fullTypeName, typeName, region, IdentifierType.Type, null));
                    parser.Step(KeywordTokenType);
                }
                else if (object.Equals(parser.NextToken.Value, ArrayKeyword))
                {
                    string valueText = parser.NextToken.ToString();
                    // Upper-cases only the first character, e.g. the keyword "string" becomes
                    // "String", before resolving the full name.
                    string typeName = char.ToUpper(valueText[0], CultureInfo.InvariantCulture) + valueText.Substring(1);
                    string fullTypeName = parser.GetFullTypeName(typeName);
                    this.FullyQualifiedName = fullTypeName;
                    Identifiers.Add(TypeIdentifierFactory.Create(fullTypeName, typeName, region, IdentifierType.Type, null));
                    parser.Step(KeywordTokenType);
                }
				#endregion
            }
			else if (parser.NextToken.Type == IdentifierTokenType || (parser.NextToken.Equals(Token2.ContextualGlobal) && parser.LookUpToken(1).Equals(Token2.Operator35)))
			{
				// Qualified names go through ParseTypeParts, which adds one entry to Identifiers
				// per part.
				ParseTypeParts(parser, Identifiers, bParseGenericArguments);
			}
			else
			{
				// Anything that is not a tuple start, keyword, identifier or global prefix is
				// rejected with an exception, whereas TryParseType returns false for the same
				// input.
				throw new ParserException("error: type expected", parser);
			}

			// Counts pointer markers into PointerLevel; ParseArrayRank later adds its own count.
			while (parser.NextToken.Type != EndOfFileTokenType && parser.NextToken.Equals(Token2.Operator2))
			{
				parser.Step(Token2.Operator2);
				this.PointerLevel++;
			}

			// Only one Operator13 marker is taken; a second one is left for the caller.
			if (bParseNullable)
			{
				if (parser.NextToken.Equals(Token2.Operator13))
				{
					parser.Step(Token2.Operator13);
					this.NullableFlag = true;
				}
			}
			
			// Every recorded part is marked a class reference except the last, which becomes
			// a generic argument reference, so the type set by earlier code is replaced here.
			if (this.Identifiers != null && this.Identifiers.Count > 0) 
			{
				// Each recorded part is given this return type as its parent.
				this.Identifiers.SetIdentifierParent(this);
				this.Identifiers.SetIdentifierType(IdentifierType.Class | IdentifierType.Reference);
				this.Identifiers.LastItem.Type = IdentifierType.GenericArgument | IdentifierType.Reference;
			}
			
			// When bParseArrayRank is false, any Operator2 markers and rank groups after the
			// nullable marker stay unconsumed.
			if (bParseArrayRank)
				ParseArrayRank(parser);
		}

		/// <summary>
		/// Parses pointer markers and array ranks.
		/// </summary>
		/// <param name="parser">The parser containing all information to parse from</param>
		internal void ParseArrayRank(ICompilationUnit parser)
		{
			// Holds one rank per bracket group, in source order.
			ArrayList dims = new ArrayList();
			int pointerCount = 0;
			
			while (parser.NextToken.Equals(Token2.Operator2))
			{
				pointerCount++;
				parser.Step(Token2.Operator2);
			}

			while (parser.NextToken.Equals(Token2.Punctuation4))
			{
				parser.Step(Token2.Punctuation4);
				// A rank starts at 1 and grows by one per Punctuation7 token, so a group with no
				// separators records 1 and a group with two records 3; two such groups in that
				// order give dimensions {1, 3}.
				int num = 1;
				while (parser.NextToken.Equals(Token2.Punctuation7))
				{
					num++;
					parser.Step(Token2.Punctuation7);
				}
				dims.Add(num);
				parser.Step(Token2.Punctuation5); // []
			}
			
			// With no rank groups this stays null, so SetArrayDimensions receives null rather than
			// an empty array.
			int[] dimensions = null;
			if (dims.Count > 0) 
			{
				dimensions = new Int32[dims.Count];
			}
			for (int j = 0; j < dims.Count; j++)
			{
				dimensions[j] = (int)(dims[j]);
			}
			SetArrayDimensions(dimensions);
			// Adds the markers counted here to any PointerLevel set before this call.
			this.PointerLevel += pointerCount;
		}

        /// <summary>
        /// Parses all parts of a qualified type name.
        /// </summary>
        /// <param name="parser">The parser object containing all context information to parse from</param>
        /// <param name="identifiers">A list of identifiers</param>
        /// <param name="bParseGenericArguments">True to parse generic arguments, otherwise false</param>
        private void
        ParseTypeParts(ICompilationUnit parser, IdentifierCollection identifiers, bool bParseGenericArguments)
        {
            // Any exception from the parts, including a ParserException thrown deeper, is logged
            // through the parser's exception service and replaced by a ParserException naming the
            // type of the token the parser stopped at.
            try
            {
                if (parser.NextToken.Equals(Token2.ContextualGlobal))
                {
                    if (parser.LookUpToken(1).Equals(Token2.Operator35))
                    {
                        // The global prefix is recorded as an Extern identifier with empty names,
                        // so it keeps a place in Identifiers ahead of the first real part.
                        identifiers.Add(TypeIdentifierFactory.Create(string.Empty, string.Empty, parser.NextToken.Region, IdentifierType.Extern, null));
                        parser.Step(Token2.ContextualGlobal);
                        parser.Step(Token2.Operator35);
                    }
                }
                this.ParseSingleTypePart(parser, null, bParseGenericArguments);
                while (parser.NextToken.Equals(Token2.Punctuation6) ||
                       parser.NextToken.Equals(Token2.Operator35))
                {
                    // The no-argument Step consumes whichever of the two separators was found
                    // before the next part is parsed.
                    parser.Step();
                    IReturnType parentType = null;
                    // When the part just read had generic arguments, the state so far is cloned
                    // into parentType and this instance is reset, so the next part becomes a
                    // nested type whose ParentType holds the outer part with its arguments. The
                    // fresh Identifiers means ParseTypeNameFull later marks only the parts after
                    // this point. Without generic arguments, the next part overwrites
                    // FullyQualifiedName and joins the same Identifiers, with parentType null.
                    if (GenericArguments.Count > 0)
                    {
                        parentType = (IReturnType)Clone();
                        FullyQualifiedName = string.Empty;
                        ArrayDimensions = null;
                        PointerLevel = 0;
                        ParentType = parentType;
                        Identifiers = new IdentifierCollection();
                        GenericArguments = new ReturnTypeCollection();
                        NullableFlag = false;
                        GenericPosition = -1;
                    }
                    this.ParseSingleTypePart(parser, parentType, bParseGenericArguments);
                }
            }
            catch (Exception e)
            {
                ((CSharpParser)parser).GetExceptionService().LogExceptionHandler(e);
                throw new ParserException(string.Format(CultureInfo.InvariantCulture, "error: invalid type '{0}'", Token2.TypeName(parser.NextToken.Type)), parser);
            }
        } // ParseTypeParts

        /// <summary>
        /// Parses a single TypePart.
        /// </summary>
        /// <param name="parser">The parser object containing all context information to parse from</param>
        /// <param name="parentType">The enclosing type, or null</param>
        /// <param name="bParseGenericArguments">True to parse generic arguments, otherwise false</param>
        private void
        ParseSingleTypePart(ICompilationUnit parser, IReturnType parentType, bool bParseGenericArguments)
        {
            // gets local namespaces
            string localNamespace = this.ResolveFullName();
            // type name
            System.Text.StringBuilder typeNameBuilder = new System.Text.StringBuilder();
            // The prefix is the parent's full name when parentType is given, otherwise the result
            // of ResolveFullName when it is non-empty; a dot is added only when a prefix exists.
            if (parentType != null)
            {
                typeNameBuilder.Append(parentType.FullyQualifiedName);
            }
            else if (localNamespace != null)
            {
                if (localNamespace.Length > 0)
                {
                    typeNameBuilder.Append(localNamespace);
                }
            }
            if (typeNameBuilder != null)
            {
                if (typeNameBuilder.Length > 0)
                {
                    typeNameBuilder.Append(".");
                }
            }
            string typeName = String.Empty;
            // Keyword parts are mapped through KeywordNames2.GetTypeName; other tokens use their
            // raw Value text.
            if (parser.NextToken.Type == KeywordTokenType)
            {
                typeName = KeywordNames2.GetTypeName(parser.NextToken.ToString());
            }
            else
            {
                typeName = parser.NextToken.Value.ToString();
            }
            ITypeIdentifier typePart = null;
            typeNameBuilder.Append(typeName);
            // Each part becomes a TypeReference identifier whose full name carries the prefix, so
            // prefix N and part Map give N.Map; ParseTypeNameFull re-marks these types afterwards.
            typePart = TypeIdentifierFactory.Create(typeNameBuilder.ToString(), typeName, parser.NextToken.Region, IdentifierType.TypeReference, null);
            Identifiers.Add(typePart);

            parser.IdentifierOrKeyword();
            // This tests the ParentType already on the instance, which ParseTypeParts assigns
            // before the call after a reset; then only the short name is stored, otherwise the
            // resolved namespace prefix is kept.
            if (ParentType != null)
            {
                this.FullyQualifiedName = typeName;
            }
            else
            {
                if (localNamespace != null && localNamespace.Length > 0)
                {
                    this.FullyQualifiedName = String.Concat(localNamespace, ".", typeName);
                }
                else
                {
                    this.FullyQualifiedName = typeName;
                }
            }
            // Every part clears array and pointer data and sets ParentType, so only the last
            // part's values remain.
            ArrayDimensions = null;
            PointerLevel = 0;
            ParentType = parentType;
            // Generic arguments are parsed into GenericArguments and a backtick with the argument
            // count is appended: with two arguments the identifier name N.Map becomes N.Map`2 and
            // the identifier is marked GenericType.
            if (bParseGenericArguments)
            {
                if (parser.NextToken.Equals(Token2.Operator11))
                {
                    parser.ParseGenericArguments(GenericArguments);
                    typeNameBuilder.Append("`" + GenericArguments.Count.ToString());
                    this.FullyQualifiedName = this.ResolveFullName() + "`" + GenericArguments.Count.ToString();
                    if (typePart != null)
                    {
                        typePart.FullyQualifiedName = typeNameBuilder.ToString();
                        typePart.Type = IdentifierType.GenericType;
                    }
                }
            }
        } // ParseSingleTypePart
	}
}
