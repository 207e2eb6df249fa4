/*
 * Parses Visual Basic source from a token stream into the code model: Option statements, Imports,
 * root-level attributes, namespaces and type declarations, with the type bodies handed to
 * TypeDeclarationFactory. All reading goes through the TokenLookahead created in SetAnalyzer.
 * NextToken and LookUpToken peek at it, and the Step overloads consume from it, so SetAnalyzer
 * must run before parsing. Parse drives the order: it builds a root namespace, then handles
 * options, then imports, then global attributes, then namespace members, recursing through
 * NamespaceMember for nested namespaces. Results go into shared state: namespaceDeclarations,
 * typesTable, GlobalAttributes and assemblyAttributes. Most errors are logged through the
 * handled-exception service, and parsing recovers by skipping ahead with StepToTokens or
 * StepToLineEnd.
 */
using System;
using System.Globalization;
using System.Runtime;

using TalreLio.CodeObjectModel.Reflection;

namespace Parsing
{
    internal sealed class VbCodeParser : ParserBase
    {
        /// <summary>
        /// Token kinds are compared with IToken.Type. The end-of-file kind is also used for the
        /// sentinel token that SetAnalyzer gives to TokenLookahead, so reaching the end of the list
        /// reads as this type.
        /// </summary>
        private const int IdentifierTokenType = 1;
        private const int KeywordTokenType = 2;
        private const int LineTerminatorTokenType = 12;
        private const int EndOfFileTokenType = 13;

        /// <summary>
        /// Each row pairs a CLR full name with its Visual Basic keyword, e.g. "System.Int32" with
        /// "integer". Both lookups below scan the rows in order, ignore case, and return on the
        /// first match.
        /// </summary>
        private static readonly string[,] typeMaps =    {
															{ "System.Object",		"object"	},
                                                            { "System.Boolean",     "boolean"   },
                                                            { "System.Byte",        "byte"      },
                                                            { "System.Char",        "char"      },
                                                            { "System.Enum",        "enum"      },
                                                            { "System.Int32",       "integer"   },
                                                            { "System.Single",      "single"    },
                                                            { "System.Double",      "double"    },
                                                            { "System.Decimal",     "decimal"   },
                                                            { "System.String",      "string"    },
                                                            { "System.DateTime",    "date"      },
                                                            { "System.Int16",       "short"     },
                                                            { "System.Int64",       "long"      },
                                                            { "System.SByte",       "sbyte"     },
                                                            { "System.UInt16",      "ushort"    },
                                                            { "System.UInt32",      "uinteger"  },
                                                            { "System.UInt64",      "ulong"     },
        };

        #region Constructors

        /// <summary>
        /// projectFile is dereferenced for its Project, so it must not be null. SetAnalyzer also
        /// builds the token list that every Step and peek depends on.
        /// </summary>
        public VbCodeParser(IProjectFile projectFile, IAnalyzer analyzer)
		{
			this.projectFile = projectFile;
			project = projectFile.Project;
			SetAnalyzer(analyzer);
			language = ProjectLanguage.VisualBasic;
        }

        #endregion

        /// <summary>
        /// Joins the parent's qualified name and the member name with a dot, e.g. parent "Ns.C" and
        /// "M" give "Ns.C.M". With no parent the result is null, not the bare name.
        /// </summary>
        public override string GetFullQualifiedMemberName(IClassInterface parentClass, string curName)
		{
			if(parentClass != null)
				return parentClass.FullyQualifiedName + "." + curName;

            return null;
        }

        /// <summary>
        /// Drops both the token list and the analyzer. Step() dereferences tokenList, so parsing
        /// after Clear needs SetAnalyzer to be called again first.
        /// </summary>
        public override void Clear()
		{
			if(tokenList != null)
			{
				tokenList.Clear();
				tokenList = null;
			}

			if(analyzer != null)
			{
				analyzer.Clear();
				analyzer = null;
			}
		}

        /// <summary>
        /// A mismatch against the expected token is logged, not thrown, and the next token is
        /// consumed either way. Parsing therefore always advances by one, and the return value
        /// tells the caller whether the expected token was there.
        /// </summary>
        public override bool Step(IToken t)
        {
            bool t_equal = (t != null && t.Equals(NextToken));

            if (!(t_equal))
            {
                if(t != null)
                    GetHandledExceptionService().LogExceptionHandler(new ParserException(string.Format(CultureInfo.InvariantCulture, "error: identifier '{0}' expected", new object[] { t.ToString() }), this));
				else
                    GetHandledExceptionService().LogExceptionHandler(new ParserException(string.Format(CultureInfo.InvariantCulture, "error: identifier '{0}' expected", new object[] { "unknown" }), this));
			}
            this.Step();
            return t_equal;
        }

		/// <summary>
		/// At end of file, or with no next token, this returns true without consuming or logging. A
		/// missing trailing token at the end of the source is therefore not reported.
		/// </summary>
		public override bool Step(int t)
        {
			IToken tok = NextToken;
			if(tok == null || tok.Type == EndOfFileTokenType)
				return true;

			// A wrong token type is logged and then consumed anyway, as in the token overload.
			bool type_equal = (t == tok.Type);
			if(! type_equal)
			{
				GetHandledExceptionService().LogExceptionHandler((new ParserException(string.Format(CultureInfo.InvariantCulture, "error: identifier type '{0}' expected", new object[] { LexToken.GetTypeName(t) })
								, this)).ToString());
			}

			this.Step();
			// Once one line terminator is consumed, any run of further terminators goes with it.
			// Callers that expect one end of line therefore also skip blank lines.
			if(t == LineTerminatorTokenType)
				SwallowLineEnds();
			return type_equal;
		}

        /// <summary>
        /// Advances the lookahead by one token. A null from GetNext is only logged; the caller
        /// keeps going.
        /// </summary>
        public override void Step()
        {
			if(tokenList.GetNext() == null)
				GetHandledExceptionService().LogExceptionHandler(new ParserException("error: unexpected coding error : next token is null", this));
		}

        /// <summary>
        /// The analyzer is cast to PreprocessingLexer2, so these helpers need that lexer type; any
        /// other analyzer causes an InvalidCastException.
        /// </summary>
        internal void FlushAnalyzerState()
        {
			((PreprocessingLexer2)analyzer).SkipToTagStart();
		}

        internal void SetXmlLiteralContext(bool value)
        {
			((PreprocessingLexer2)analyzer).XmlLiteralContext = value;
		}

        /// <summary>
        /// Does nothing unless the next token is a line terminator. Otherwise it consumes the whole
        /// run of them.
        /// </summary>
        internal void SkipNewLines()
        {
			if(NextToken.Type == LineTerminatorTokenType)
				SwallowLineEnds();
		}

        /// <summary>
        /// Accepts an identifier or a keyword as a name. Any other token is logged and still
        /// stepped over, so the caller's position advances by exactly one token in every case.
        /// </summary>
        public override void IdentifierOrKeyword()
        {
			if(NextToken.Type == IdentifierTokenType)
			{
				this.Step(IdentifierTokenType);
				return;
			}
			if(NextToken.Type == KeywordTokenType)
			{
				this.Step(KeywordTokenType);
				return;
			}

			GetHandledExceptionService().LogExceptionHandler(new ParserException(
									"error: identifier or keyword expected"
									, this).ToString());
            this.Step();
		}

        public override string ResolveNamespaceOrTypeFullName(IdentifierCollection identifiers, bool processGenerics)
        {
			return ResolveFullName(identifiers, false, processGenerics);
        }

        /// <summary>
        /// Lets TypeReference2 read a (possibly dotted and generic) type name from the current
        /// position. Its identifiers are appended to the caller's collection, and its qualified
        /// name is returned. With processIndexers set, the last collected identifier is marked as
        /// an array access.
        /// </summary>
        private string ResolveFullName(IdentifierCollection identifierCollection, bool processIndexers, bool processGenerics)
        {
			IReturnType type = new TypeReference2();
			((TypeReference2)type).Parse(this, false, false, processGenerics);

			if(identifierCollection != null)
				identifierCollection.AddRange(type.GetAllIdentifiers());

			if(processIndexers && identifierCollection != null)
			{
				if(identifierCollection.Count > 0)
					if(identifierCollection.LastItem != null)
						identifierCollection.LastItem.Type = IdentifierType.ArrayAccess;
			}

			return type.FullyQualifiedName;
        }

        /// <summary>
        /// When the name is followed by "(Of", it is a generic method. The method first gets the
        /// bare name, because ParseTypeParameters builds the method's qualified name from it. Then
        /// the arity is appended: for "Foo(Of T, U)" this returns "Foo`2", while the method itself
        /// becomes "&lt;parent&gt;.Foo`2".
        /// </summary>
        internal string ParseQualifiedTypeName(IdentifierCollection identifiers, IMethod parentMethod, INamespaceDeclaration ns)
        {
			try
			{
				string methodFullName = ResolveNamespaceOrTypeFullName(identifiers, false);
				if(this.NextToken.Equals(LexToken.OpenParenthesis))
				{
					if(this.LookUpToken(1).Equals(LexToken.Of))
					{
						parentMethod.FullyQualifiedName = methodFullName;
						ParseTypeParameters(parentMethod, ns);
						methodFullName = methodFullName + "`" + parentMethod.TypeParameters.Count.ToString();
					}
				}
				return methodFullName;
			}
			catch (OutOfMemoryException)
			{
				throw;
			}
			catch (ParserException ex)
			{
				GetHandledExceptionService().LogExceptionHandler(new ParserException(ex.ToString()));
				throw new ParserException(string.Format(CultureInfo.InvariantCulture, "error: invalid type '{0}'", new object[] { LexToken.GetTypeName(this.NextToken.Type) })
					, this);
			}
			catch (Exception ex)
			{
				GetHandledExceptionService().LogExceptionHandler(ex);
                throw new ParserException(string.Format(CultureInfo.InvariantCulture, "error: invalid type '{0}'", new object[] { LexToken.GetTypeName(this.NextToken.Type) })
					, this);
			}
		}

		/// <summary>
		/// Maps a CLR name to its VB keyword, e.g. "system.int32" gives "integer". A null or
		/// unmapped name comes back unchanged.
		/// </summary>
		public override string GetPartTypeName(string newtype)
		{
			if(newtype != null)
			{
				int count = VbCodeParser.typeMaps.GetLength(0);
                for (int i = 0; i < count; i++)
                {
					if (String.Equals(newtype, VbCodeParser.typeMaps[i, 0],StringComparison.OrdinalIgnoreCase))
						return VbCodeParser.typeMaps[i, 1];
                }
			}
			return newtype;
		}

		/// <summary>
		/// The reverse mapping, e.g. "Integer" gives "System.Int32"; the length test skips the
		/// string compare for most rows. Unlike GetPartTypeName, an unmapped or null input yields
		/// an empty string rather than the input.
		/// </summary>
		public override string GetFullTypeName(string newtype)
		{
			if(newtype != null)
			{
                int count = VbCodeParser.typeMaps.GetLength(0);
                for (int i = 0; i < count; i++)
                {
                    string s1 = VbCodeParser.typeMaps[i, 1];
                    if (newtype.Length == s1.Length)
                    {
                        if (String.Compare(newtype, s1, StringComparison.OrdinalIgnoreCase) == 0)
                            return VbCodeParser.typeMaps[i, 0];
                    }
                }
			}
			return string.Empty;
		}

		/// <summary>
		/// Each call asks a fresh ExpressionWrapper through its IKeyWord interface whether the word
		/// is a keyword.
		/// </summary>
		public static bool IsKeywordFound(string strTerm)
		{
			try
			{
				return ((IKeyWord)new ExpressionWrapper()).IsKeyWord(strTerm);
			}
			finally
			{}
		}

		public override bool IsKeyword(string word)
		{
			try
			{
                return ((IKeyWord)new ExpressionWrapper()).IsKeyWord(word);
			}
			finally
			{}
		}

        /// <summary>
        /// Only keyword tokens can be predefined types. Their integer Value is looked up in the
        /// analyzer's keyword table.
        /// </summary>
        public override bool IsPredefinedType(IToken t)
        {
			if(t != null)
			{
				if(t.Type == KeywordTokenType)
				{
					return Analyzer.Keywords.IsType((int)t.Value);
				}
			}
			return false;
		}

        /// <summary>
        /// Collects a run of consecutive Imports statements into one directive. The empty alias key
        /// maps to the enclosing namespace itself, so its own names resolve without an import. Each
        /// statement may list several comma-separated items. A parse error skips to the end of that
        /// statement, and the loop goes on with the next Imports.
        /// </summary>
        public override IUsing Using(INamespaceDeclaration currentNamespaceDeclaration)
        {
			// The directive's region is only set when the first token is Imports; with no imports
			// it stays null and no end-of-region updates happen.
			IRegion usingRegion = null;
			if(this.NextToken.Equals(LexToken.Imports))
				usingRegion = this.NextToken.Region;

			IUsing currentUsing = new UsingDirective(usingRegion, this, currentNamespaceDeclaration);
			UsingMember thisNamespaceUsingMember = new UsingMember(currentUsing, currentNamespaceDeclaration.FullyQualifiedName);

			currentUsing.Aliases.Add(string.Empty, thisNamespaceUsingMember);

			string keyName = string.Empty;

			// process imports in this file
			while (this.NextToken.Equals(LexToken.Imports))
			{
				try
				{
					this.Step(LexToken.Imports);

					bool moreItems;
					do
					{
						// The XML namespace form is not modelled: tokens up to the closing '>' are
						// skipped and that '>' is consumed.
						if(this.NextToken.Equals(LexToken.LessThan))
						{ // Imports <xmlns:prefix="...">
							this.StepToTokens(LexToken.GreaterThan);
							if(this.NextToken.Equals(LexToken.GreaterThan))
								this.Step(LexToken.GreaterThan);
						}
						else
						{
							// The comma that made the previous pass repeat is still unconsumed; it
							// is stepped over here, at the top of the next item.
							if(this.NextToken.Equals(LexToken.Comma))
								this.Step(LexToken.Comma);

							IdentifierCollection identifierCollection	= new IdentifierCollection();

							keyName	= ResolveNamespaceOrTypeFullName(identifierCollection, true);

							// Alias form. The left-hand identifiers are marked as an assignment,
							// and the target name's identifiers are collected and added below.
							if(this.NextToken.Equals(LexToken.Equal))
							{// Imports Alias = NamespaceName.TypeName
								// For "Imports IO = System.IO", keyName holds "IO". The target
								// "System.IO" becomes a UsingMember stored under that alias. Its
								// identifiers are recorded both on the member and in the left-hand
								// collection.
								this.Step(LexToken.Equal);
                                // A line break is tolerated after '='.
                                SkipNewLines();
								identifierCollection.SetIdentifierType(IdentifierType.Assignment);

								IdentifierCollection assignIdentifierCollection		= new IdentifierCollection();
								UsingMember assignUsingMember			= new UsingMember(currentUsing, ResolveNamespaceOrTypeFullName(assignIdentifierCollection, true), keyName);

								assignIdentifierCollection.SetIdentifierParent(assignUsingMember);
								assignIdentifierCollection.SetIdentifierType(IdentifierType.Reference);
								assignUsingMember.DeclarationIdentifiers.AddRange(assignIdentifierCollection);
								identifierCollection.AddRange(assignIdentifierCollection);

								currentUsing.Aliases.Add(keyName, assignUsingMember);
							}
							else
							{// Imports System
								// A plain import such as "Imports System" becomes an unaliased
								// UsingMember, and its identifiers are marked as references to it.
								UsingMember newUsingMember	= new UsingMember(currentUsing, keyName);

								identifierCollection.SetIdentifierParent(newUsingMember);
								identifierCollection.SetIdentifierType(IdentifierType.Reference);

								newUsingMember.DeclarationIdentifiers.AddRange(identifierCollection);
								currentUsing.Usings.Add(newUsingMember);
							}

							// After each item, the directive's region is stretched to the last
							// consumed token.
							if(usingRegion != null)
								CurrentToken.UpdateEndOfRegion(usingRegion);
						}

						moreItems = this.NextToken.Equals(LexToken.Comma);
					}
					while (moreItems);

					// Each Imports statement must end at a line terminator. Step(int) also
					// swallows the blank lines after it.
					this.Step(LineTerminatorTokenType);
				}
				catch (ParserException ex)
				{
					StepToLineEnd(ex, usingRegion);
				}
			}
			return currentUsing;
        }

        /// <summary>
        /// Consumes terminators straight from the token list, without the null check and logging
        /// that Step() does.
        /// </summary>
        private void SwallowLineEnds()
        {
            while (this.NextToken.Type == LineTerminatorTokenType)
            {
				tokenList.GetNext();
			}
		}

		/// <summary>
		/// Parses "{a, b, {c, d}}" by recursing on nested braces. One ExpressionParser2 is created
		/// lazily and then shared by every element at all nesting levels, including through the
		/// recursive calls.
		/// </summary>
		public override void ArrayInitializer(IExpression expression, object parent)
		{
			bool stepped = Step(LexToken.OpenCurlyBracket);
			if(! this.NextToken.Equals(LexToken.CloseCurlyBracket))
			{
				if(this.NextToken.Equals(LexToken.OpenCurlyBracket))
				{
					ArrayInitializer(expression, parent);
				}
				else
				{
					if(expression == null)
						expression = new ExpressionParser2(this, null);
					((ExpressionParser2)expression).ParseSafe();
				}
				while(this.NextToken.Equals(LexToken.Comma))
				{
					stepped = Step(LexToken.Comma);
					if(this.NextToken.Equals(LexToken.OpenCurlyBracket))
					{
						ArrayInitializer(expression, parent);
					}
					else
					{
						// A comma directly before '}' ends the list, so a trailing comma is
						// accepted.
						if(this.NextToken.Equals(LexToken.CloseCurlyBracket))
							break;

						if(expression == null)
							expression = new ExpressionParser2(this, null);
						((ExpressionParser2)expression).ParseSafe();
					}
				}
			}

			// Line breaks before the closing brace are allowed.
			SkipNewLines();
			stepped = Step(LexToken.CloseCurlyBracket);
		}

		/// <summary>
		/// "(a As Integer, b As String)" yields two parameters, and "()" yields an empty
		/// collection. A slot with no parameter before a comma is skipped without adding an entry.
		/// The loop stops at the first parameter that is not followed by a comma.
		/// </summary>
		public override ParameterCollection ParameterList(IMember parent)
		{
			bool stepped = Step(LexToken.OpenParenthesis);
			ParameterCollection returnValue = new ParameterCollection();
			SkipNewLines();

			while(!this.NextToken.Equals(LexToken.CloseParenthesis))
			{
				if(!(this.NextToken.Equals(LexToken.Comma)))
				{
					ParameterBuilder newParameter = new ParameterBuilder(this, parent);
					newParameter.Parse();
					returnValue.Add(newParameter);
				}

				if(!this.NextToken.Equals(LexToken.Comma))
					break;

				stepped = Step(LexToken.Comma);
				SkipNewLines();
			}
			SkipNewLines();
			stepped = Step(LexToken.CloseParenthesis);

			return returnValue;
		}

		/// <summary>
		/// With a null identifiersList, nothing is consumed and an empty collection is returned.
		/// Otherwise each comma-separated base type is parsed, its identifiers are added as one
		/// group, and a following "(Of ...)" is parsed as type parameters.
		/// </summary>
		public override ReturnTypeCollection Inheritance(ITypeDeclaration typeDeclaration, IdentifierCollectionList identifiersList)
		{
            ReturnTypeCollection inheritanceList = new ReturnTypeCollection();

			if(identifiersList != null)
			{
				IReturnType inheritance = new TypeReference2();
				((TypeReference2)inheritance).Parse(this);
				inheritanceList.Add(inheritance);

				identifiersList.Add(inheritance.GetAllIdentifiers());

				if(this.NextToken.Equals(LexToken.OpenParenthesis))
                    if (this.LookUpToken(1).Equals(LexToken.Of))
                    {
                        // If the declaration's Parent is not an IClassInterface, a null parent is
                        // passed. ParseTypeParameters then reads the list but registers nothing.
                        this.ParseTypeParameters(typeDeclaration.Parent as IClassInterface, typeDeclaration.NamespaceDeclaration);
                    }

				while(this.NextToken.Equals(LexToken.Comma))
				{
					bool stepped = this.Step(LexToken.Comma);
					inheritance	= new TypeReference2();
					((TypeReference2)inheritance).Parse(this);
					inheritanceList.Add(inheritance);

					identifiersList.Add(inheritance.GetAllIdentifiers());

					if(this.NextToken.Equals(LexToken.OpenParenthesis))
                        if (this.LookUpToken(1).Equals(LexToken.Of))
                        {
							this.ParseTypeParameters(typeDeclaration.Parent as IClassInterface, typeDeclaration.NamespaceDeclaration);
						}
				}
			}
			return inheritanceList;
		}

		/// <summary>
		/// Async and Iterator arrive as identifiers and count as modifiers only in context. Async
		/// counts unless the next token is As, in which case it is being declared as a name.
		/// Iterator counts only when the next token is itself a modifier or Function. Other keyword
		/// tokens are mapped by their integer Value, and all other tokens give None.
		/// </summary>
		public override MemberModifiers IsModifier(IToken t)
		{
			if(t != null)
			{
				if(t.Type == IdentifierTokenType)
				{
					if(t.Equals(LexToken.Async))
					{
						if(!LookUpToken(1).Equals(LexToken.As))
							return MemberModifiers.Async;
					}
					// Comparing lengths first avoids the case-insensitive compare for most
					// identifiers.
					if(t.OriginalValue != null && t.OriginalValue.Length == "Iterator".Length)
					{
						if(String.Compare(t.OriginalValue, "Iterator", StringComparison.InvariantCultureIgnoreCase) == 0)
						{
							IToken t1 = LookUpToken(1);
							if(IsModifier(t1) != MemberModifiers.None || t1.Equals(LexToken.Function))
							{
								return MemberModifiers.Iterator;
							}
						}
					}
				}
				if(t.Type != KeywordTokenType)
					return MemberModifiers.None;

				// Keyword tokens carry an integer code in Value. The listed codes map to
				// modifiers, and any other code gives None.
				switch((int)t.Value)
				{
					case 98:
						return MemberModifiers.Partial;
					case 97:
						return MemberModifiers.Private;
					case 51:
						return MemberModifiers.Public;
					case 95:
						return MemberModifiers.Protected;
					case 107:
						return MemberModifiers.Internal;
					case 74:
						return MemberModifiers.Static;
					case 83:
						return MemberModifiers.Abstract;
					case 134:
						return MemberModifiers.Const;
					case 84:
						return MemberModifiers.Extern;
					case 108:
						return MemberModifiers.Virtual;
					case 32:
						return MemberModifiers.Unsafe;
					case 75:
						return MemberModifiers.Static;
					case 92:
						return MemberModifiers.Sealed;
					case 93:
						return MemberModifiers.ReadOnly;
					case 91:
						return MemberModifiers.Fixed;
					case 100:
						return MemberModifiers.Override;
					case 130:
						return MemberModifiers.Volatile;
					case 131:
						return MemberModifiers.Event;
					default:
						return MemberModifiers.None;
				}
			}
			return MemberModifiers.None;
		}

        /// <summary>
        /// Reads consecutive "&lt;...&gt;" blocks. Each block becomes one AttributeSection2 holding
        /// its comma-separated attributes, with an optional "target:" prefix. Sections targeting
        /// the assembly are also kept in assemblyAttributes. On an error, the block is skipped to
        /// its '&gt;' or the end of the line, and that token is consumed.
        /// </summary>
        private AttributeSectionCollection ParseAttributeSection(object parent, bool global)
        {
            AttributeSectionCollection attr = new AttributeSectionCollection();
			attr.AttributeRegion = this.NextToken.Region;

			// startToken marks where the current block began. It is refreshed after each block, so
			// a rewind only gives back the block being examined.
			IToken startToken = this.NextToken;
			while (this.NextToken.Equals(LexToken.LessThan))
			{
				IRegion start = this.NextToken.Region.Clone();
				try
				{
					AttributeSection2 attributeSection = new AttributeSection2(projectFile, start, parent);

					this.Step(LexToken.LessThan);

					this.SkipNewLines();
					while (!this.NextToken.Equals(LexToken.GreaterThan))
					{
                        AttributeTargets attributeTarget = ParseAttributeTarget();

						// In global mode, an untargeted block or a block whose target is neither
						// Assembly nor Module is not root-level. The parser rewinds to the block's
						// start and returns the sections found so far, so member parsing can read
						// that block as the attributes of a declaration.
						if (global || attributeTarget != AttributeTargets.All)
						{
							if (global && attributeTarget != AttributeTargets.Assembly && attributeTarget != AttributeTargets.Module)
							{
								SetStartToken(startToken);
								this.NextToken.UpdateEndOfRegion(attr.AttributeRegion);
								this.SwallowLineEnds();
								return attr;
							}

							attributeSection.AttributeTarget = attributeTarget;

							// step over the target and its colon
							this.Step();
							this.Step(LexToken.Colon);
						}

						attributeSection.Attributes.Add(ParseAttribute(attributeSection, parent));

						if (!this.NextToken.Equals(LexToken.Comma))
							break;
						this.Step(LexToken.Comma);
					}

					if (attributeSection.AttributeTarget == AttributeTargets.Assembly)
					{
						if (assemblyAttributes == null)
							assemblyAttributes = new AttributeSectionCollection();
                        int index = assemblyAttributes.Add(attributeSection);

                        // The project's cache entry keyed by this file's full name is reset to
                        // null whenever an assembly-level section is parsed.
                        project.AssemblyAttributesCache[projectFile.FullName] = null;
                    }

					int index1 = attr.Add(attributeSection);

					this.NextToken.UpdateEndOfRegion(start);
					this.NextToken.UpdateEndOfRegion(attr.AttributeRegion);

					// Line breaks are allowed before '>' and after it.
					this.SkipNewLines();

					this.Step(LexToken.GreaterThan);
					this.SkipNewLines();
				}
				catch(ParserException ex)
				{
					GetHandledExceptionService().LogExceptionHandler(new ParserException(ex.ToString()));
					// Recovery stops at '>' or a line terminator, and the Step below consumes
					// whichever was found.
					StepToTokens(LexToken.GreaterThan, LineTerminatorTokenType);
					this.NextToken.UpdateEndOfRegion(attr.AttributeRegion);
					Step();
				}
				startToken = this.NextToken;
				this.SwallowLineEnds();
            }

            return attr;
        }

		public override AttributeSectionCollection ParseAttributes(object parent)
        {
			return ParseAttributeSection(parent, false);
		}

        /// <summary>
        /// Does nothing for a null member or when the next token is not Implements. Each
        /// comma-separated interface member name is parsed as a type reference and its identifiers
        /// are passed to the member. On a parse error, tokens are skipped up to the line
        /// terminator, which is left unconsumed.
        /// </summary>
        public override void ParseImplements(IMember member)
        {
            if (member != null)
            {
                try
                {
                    if (this.NextToken.Equals(LexToken.Implements))
                    {
                        this.Step(LexToken.Implements);
                        IReturnType interfaceName = new TypeReference2();
                        ((TypeReference2)interfaceName).Parse(this, false, true);
                        member.ProcessImplementsIdentifiers(interfaceName.GetAllIdentifiers());

                        while (this.NextToken.Equals(LexToken.Comma))
                        {
                            this.Step(LexToken.Comma);

                            interfaceName = new TypeReference2();
                            ((TypeReference2)interfaceName).Parse(this, false, true);
                            member.ProcessImplementsIdentifiers(interfaceName.GetAllIdentifiers());
                        }
                    }
                }
                catch (ParserException ex)
                {
                    GetHandledExceptionService().LogExceptionHandler(new ParserException(ex.ToString()));
                    StepToTokens(LineTerminatorTokenType);
                }
            }
        }

        /// <summary>
        /// Handles one top-level item: attributes, then modifiers, then either a nested Namespace
        /// block or a type declaration. It returns false when nothing could be parsed or after an
        /// error, which makes Parse stop reading members.
        /// </summary>
        public override bool NamespaceMember(INamespaceDeclaration currentNamespaceDeclaration)
        {
            IRegion startRegion = this.NextToken.Region;
            AttributeSectionCollection attributes = null;

            // parse optional attribute section(s)
            while (this.NextToken.Equals(LexToken.LessThan))
            {
                attributes = ParseAttributes(currentNamespaceDeclaration);
                this.SwallowLineEnds();
            }

            // parse various type declarations
            MemberModifiers modifier	= MemberModifiers.None;
            IRegion modifierRegion		= this.NextToken.Region;
            modifier					= this.ParseModifier(modifierRegion);

			// Public is added unless Partial or Public is already present. No modifiers gives
			// Public, and "Partial" alone stays Partial.
			if( ( (modifier & MemberModifiers.Partial) != MemberModifiers.Partial) && ( (modifier & MemberModifiers.Public) != MemberModifiers.Public) )
				modifier				= modifier | MemberModifiers.Public;

			try
			{
                // MemoryFailPoint checks that about 2 MB can be allocated before the member is
                // parsed. If not, it throws InsufficientMemoryException, which is rethrown below.
                // It is disposed in the finally block.
                MemoryFailPoint memoryFailPoint = new MemoryFailPoint(2);
                try
                {
					if (currentNamespaceDeclaration != null)
					{
						if(this.NextToken.Equals(LexToken.Namespace))
						{
							this.Step(LexToken.Namespace);

							bool globalValidation	= true;
                            IdentifierCollection identifierCollection = new IdentifierCollection();
                            string namespaceName = ResolveNamespaceOrTypeFullName(identifierCollection, true);
                            // A namespace nested inside a non-root namespace is prefixed with the
                            // outer name: "Namespace Inner" inside "Ns" gives "Ns.Inner". In that
                            // case the root-namespace prefix below is skipped.
                            if (currentNamespaceDeclaration.FullyQualifiedName != namespaceName
                                && currentNamespaceDeclaration.FullyQualifiedName != (project != null ? project.RootNamespace : parserService.GlobalNamespace))
                            {
                                namespaceName = currentNamespaceDeclaration.FullyQualifiedName + "." + namespaceName;
                                globalValidation = false;
                            }

							if(identifierCollection != null)
							{
                                if (identifierCollection.Count > 0)
                                {
                                    if (identifierCollection[0].Type == IdentifierType.NamespaceAlias)
                                    {
                                        globalValidation = false;
                                    }
                                }
                            }

							// At root level, a non-empty project RootNamespace is prepended unless
							// the name already equals it. With root "App", "Namespace Data"
							// becomes "App.Data", while "Namespace App" stays "App". A name whose
							// first identifier is a NamespaceAlias is left as written.
							if(globalValidation && project != null)
							{
								if(project.RootNamespace.Length > 0)
								{
									if(! namespaceName.Equals(project.RootNamespace) )
									{
										if(project.RootNamespace != parserService.GlobalNamespace)
											namespaceName = project.RootNamespace + "." + namespaceName;
									}
								}
							}

							identifierCollection.SetIdentifierType(IdentifierType.Namespace);

							INamespaceDeclaration namespaceDeclaration = new NamespaceDeclaration(projectFile, startRegion, currentNamespaceDeclaration, namespaceName, this, identifierCollection);
							identifierCollection.SetIdentifierParent(namespaceDeclaration);
							identifierCollection.LastItem.Definition = namespaceDeclaration;
							this.namespaceDeclarations.Add(namespaceDeclaration);
							currentNamespaceDeclaration.NamespaceDeclarations.Add(namespaceDeclaration);
							this.CurrentToken.UpdateEndOfRegion(namespaceDeclaration.Region);

                            Step(LineTerminatorTokenType);

							// Imports at the top of the namespace body are parsed before its
							// members.
							namespaceDeclaration.Using = this.Using(namespaceDeclaration);

							// Members are read recursively until "End Namespace" or end of file. A
							// failed member ends the loop, and the End and Namespace steps below
							// then log any mismatch.
							while (this.NextToken.Type != EndOfFileTokenType
								&& !(this.NextToken.Equals(LexToken.End) && this.LookUpToken(1).Equals(LexToken.Namespace)))
							{
								if(!NamespaceMember(namespaceDeclaration))
									break;
							}

                            this.Step(LexToken.End);
                            this.Step(LexToken.Namespace);

							this.CurrentToken.UpdateEndOfRegion(startRegion);

							this.Step(LineTerminatorTokenType);
							return true;
						}
					}

					return ParseTypeMember(currentNamespaceDeclaration, null, attributes, modifier, modifierRegion, startRegion);
                }
                finally
                {
                    if (memoryFailPoint != null)
                        memoryFailPoint.Dispose();
                }
			}
			catch(InsufficientMemoryException)
			{
				throw;
			}
			catch(OutOfMemoryException)
			{
				throw;
			}
			catch(ParserException ex)
			{
				// Keeps the inner exception's stack trace when there is one. After logging, the
				// rest of the file is skipped, so one fatal error ends member parsing.
				ex.InnerCallStack = (ex.InnerException != null) ?
								ex.InnerException.StackTrace : ex.StackTrace;
				GetHandledExceptionService().LogExceptionHandler(ex.ToString());
                StepToTokens(EndOfFileTokenType);
			}
			catch(Exception ex)
			{
				ParserException newEx = new ParserException(ex.ToString(), this)
								{InnerCallStack = ex.StackTrace};
				GetHandledExceptionService().LogExceptionHandler(newEx.ToString());
                StepToTokens(EndOfFileTokenType);
			}

			return false;
		}

        /// <summary>
        /// Dispatches on the declaration keyword to the matching factory method. When currentClass
        /// is given, the new type is also listed as one of its nested types. In this method only
        /// enums and delegates are added to typesTable, and an interface is created without being
        /// listed on currentClass. It returns false when the next token starts no type declaration.
        /// </summary>
        internal bool ParseTypeMember(INamespaceDeclaration currentNamespaceDeclaration, IClassInterface currentClass, AttributeSectionCollection attributes, MemberModifiers modifier, IRegion modifierRegion, IRegion startRegion)
        {
            if (this.NextToken.Equals(LexToken.Enum))
			{
                EnumBuilder newEnum = TypeDeclarationFactory.CreateEnum(startRegion, currentNamespaceDeclaration, currentClass, this, attributes, modifier, modifierRegion);
				this.typesTable.Add(newEnum);

				if(currentClass != null)
				{
					currentClass.InnerEnums.Add(newEnum);
					currentClass.InnerTypeMembers.Add(newEnum);
				}

                return true;
			}

			if(this.NextToken.Equals(LexToken.Structure))
			{
                StructBuilder newStruct = TypeDeclarationFactory.CreateStruct(startRegion, currentNamespaceDeclaration, currentClass, this, attributes, modifier, modifierRegion);

				if(currentClass != null)
				{
					currentClass.InnerStructs.Add(newStruct);
					currentClass.InnerTypeMembers.Add(newStruct);
				}
                return true;
			}

			if(this.NextToken.Equals(LexToken.Class))
			{
                ClassBuilder newClass = TypeDeclarationFactory.CreateClass(startRegion, currentNamespaceDeclaration, currentClass, this, attributes, modifier, modifierRegion);

				if(currentClass != null)
				{
					currentClass.InnerClasses.Add(newClass);
					currentClass.InnerTypeMembers.Add(newClass);
				}
                 return true;
			}

			if(this.NextToken.Equals(LexToken.Module))
			{
                ModuleBuilder newModule = TypeDeclarationFactory.CreateModule(startRegion, currentNamespaceDeclaration, currentClass, this, attributes, modifier, modifierRegion);

				if(currentClass != null)
				{
					currentClass.InnerClasses.Add(newModule);
					currentClass.InnerTypeMembers.Add(newModule);
				}
                 return true;
			}

			if(this.NextToken.Equals(LexToken.Interface))
			{
                ClassDeclaration2 newInterface = TypeDeclarationFactory.CreateInterface(startRegion, currentNamespaceDeclaration, currentClass, this, attributes, modifier, modifierRegion);
                return true;
			}

            if (this.NextToken.Equals(LexToken.Delegate))
            {
                DelegateBuilder newDelegate = TypeDeclarationFactory.CreateDelegate(startRegion, currentNamespaceDeclaration, currentClass, this, attributes, modifier, modifierRegion);

				this.typesTable.Add(newDelegate);
                if (currentClass != null)
                {
					currentClass.InnerDelegates.Add(newDelegate);
					currentClass.InnerTypeMembers.Add(newDelegate);
                }
                return true;
            }

			return false;
		}

		/// <summary>
		/// Handles "Option Explicit|Strict On|Off", "Option Compare Binary|Text" and "Option Infer
		/// On|Off". The names are matched by comparing token values with lowercase strings, and
		/// each part is optional. The region spans the whole statement, and any colons or line
		/// breaks after it are consumed.
		/// </summary>
		private void ParseOptionDirective()
		{
			this.compilationOptionsRegion		= this.NextToken.Region;

			this.Step(LexToken.Option);
			if( object.Equals(NextToken.Value, "explicit") || object.Equals(NextToken.Value, "strict") )
			{
				this.Step(IdentifierTokenType);
				if (this.NextToken.Equals(LexToken.On) || object.Equals(NextToken.Value, "off"))
					this.Step();
			}

			if( object.Equals(NextToken.Value, "compare") )
			{
				this.Step(IdentifierTokenType);
				if (object.Equals(NextToken.Value, "binary") || object.Equals(NextToken.Value, "text"))
					this.Step(IdentifierTokenType);
			}

			if( object.Equals(NextToken.Value, "infer") )
			{
				this.Step(IdentifierTokenType);
				if (this.NextToken.Equals(LexToken.On) || object.Equals(NextToken.Value, "off"))
					this.Step();
			}

			this.CurrentToken.UpdateEndOfRegion(this.compilationOptionsRegion);
			MatchStatementTerminator();
        }

        /// <summary>
        /// Parses a type reference at the current position with all of TypeReference2's optional
        /// flags turned on.
        /// </summary>
        internal IReturnType CreateReturnType()
        {
			TypeReference2 returnType = new TypeReference2();
            returnType.Parse(this, true, true, true);
			return returnType;
        }

        #region Parse Methods

        /// <summary>
        /// The order of steps follows the file layout: root namespace, Option statements, root
        /// Imports, global attributes, then members until end of file. XML comment parents are
        /// resolved in the finally block, so this also happens when parsing throws.
        /// </summary>
        public override void Parse()
        {
            try
            {
				assemblyAttributes = null;
				// The root namespace is named after the project's RootNamespace, or the parser
				// service's global namespace when there is no project.
				INamespaceDeclaration currentNamespaceDeclaration = new NamespaceDeclaration(projectFile, null, (project != null ? project.RootNamespace : parserService.GlobalNamespace), this, null);
				namespaceDeclarations.Add(currentNamespaceDeclaration);
				SwallowLineEnds();

				// parse option statements
				while (this.NextToken.Equals(LexToken.Option))
				{
					try
					{
						this.ParseOptionDirective();
					}
					catch(ParserException ex)
					{
						StepToLineEnd(ex, null);
					}
				}

                // parse imports at root level
                currentNamespaceDeclaration.Using = Using(currentNamespaceDeclaration);

                AttributeSectionCollection attributes;

				while (this.NextToken.Equals(LexToken.LessThan))
				{
					// The offset is taken before each pass. The loop stops if a pass collects
					// nothing or if the global attribute region ends exactly at that offset, which
					// guards against repeating over the same block.
					int offset = NextToken.Region.EndOffset;
					// parse attributes at root level
					attributes = ParseAttributeSection(currentNamespaceDeclaration, true);

					if(attributes == null || attributes.Count <= 0)
						break;

					GlobalAttributes.AddRange(attributes);
					SwallowLineEnds();
					if (GlobalAttributes.AttributeRegion == null || offset == GlobalAttributes.AttributeRegion.EndOffset)
						break;
				}

				while(NextToken != null && NextToken.Type != EndOfFileTokenType)
				{
					// When a member fails, the rest of the file is skipped so the EOF check below
					// is not reached with tokens left over.
					if(!NamespaceMember(currentNamespaceDeclaration))
					{
						if(NextToken != null && NextToken.Type != EndOfFileTokenType)
							StepToTokens(EndOfFileTokenType);
						break;
					}
				}

				if(NextToken != null)
					if(NextToken.Type != EndOfFileTokenType)
						throw new ParserException("error: EOF expected", this);
            }
            finally
            {
                ResolveXmlCommentParents();
            }
        }

        /// <summary>
        /// A statement ends at a line terminator, a colon, end of file or a comment. None of these
        /// is consumed here.
        /// </summary>
        public override bool IsStatementTerminator()
        {
            IToken t = this.NextToken;
            return t.Type == LineTerminatorTokenType ||
				t.Equals(LexToken.Colon) ||
				t.Type == EndOfFileTokenType ||
				t.Equals(LexToken.Comment);
		}

        /// <summary>
        /// Consumes any run of colons and line terminators, including none. A comment or end of
        /// file is left in place.
        /// </summary>
        public override void MatchStatementTerminator()
        {
            IToken t = NextToken;

            while(t.Equals(LexToken.Colon) || t.Type == LineTerminatorTokenType)
            {
                Step();
                t = NextToken;
            }
        }

        /// <summary>
        /// Parses "(Of T, U)" and renames the owner to carry its arity. Class "Ns.List" with one
        /// parameter becomes "Ns.List`1", and its parameter becomes "Ns.List`1.T". A method's
        /// qualified name must still be its bare name on entry, because it is rebuilt as
        /// "&lt;parent&gt;.&lt;name&gt;`n". With a null parent the list is consumed and discarded.
        /// When parent is not null, ns must not be null, since each parameter is also added to
        /// ns.Unit.TypesTable.
        /// </summary>
        public override void ParseTypeParameters(ITypeParameters parent, INamespaceDeclaration ns)
        {
			bool stepped = Step(LexToken.OpenParenthesis);
            stepped = Step(LexToken.Of);

		    SkipNewLines();

			ClassBaseCollection names = new ClassBaseCollection();

			while(!this.NextToken.Equals(LexToken.CloseParenthesis))
			{
				TypeParameterDeclaration3 name = new TypeParameterDeclaration3();
				name.Parse(parent, this, ns);
				names.Add(name);

				if(!this.NextToken.Equals(LexToken.Comma))
					break;

				stepped = Step(LexToken.Comma);
				SkipNewLines();
			}

			SkipNewLines();
			stepped = Step(LexToken.CloseParenthesis);
			if(parent != null)
			{
			    int count = names.Count;
			    string parentName = String.Empty;
			    // need rename of parent
			    IClassInterface parentClass = parent as IClassInterface;
                if (parentClass != null)
				{
					parentClass.FullyQualifiedName = parentClass.FullyQualifiedName + "`" + count.ToString();
					parentName = parentClass.FullyQualifiedName;
				}
				else
				{
					IMethod parentMethod = parent as IMethod;
                    if (parentMethod != null)
					{
						// parentName stays empty if parent is neither a class nor a method, so
						// parameters are named ".T".
						parentMethod.FullyQualifiedName = ((IMember)parentMethod).Parent.FullyQualifiedName + "." + parentMethod.FullyQualifiedName + "`" + count.ToString();
						parentName = parentMethod.FullyQualifiedName;
					}
				}

			    for (int i = 0; i < count; i++)
			    {
			        IClassBase @base = names[i];
			        @base.FullyQualifiedName = parentName + "." + @base.Name;
			        ITypeParameter parameter = TypeDeclarationFactory.CreateTypeParameter(this, parent, ns, @base);
                    parent.TypeParameters.Add(parameter);
			        ns.Unit.TypesTable.Add(parameter);
			    }
			}
        }

        /// <summary>
        /// Appends each type argument of "(Of A, B)" to returnTypes. An empty slot before a comma
        /// adds no entry, and line breaks are allowed after commas and before ')'.
        /// </summary>
        public override void ParseGenericArguments(ReturnTypeCollection returnTypes)
        {
			bool stepped = Step(LexToken.OpenParenthesis);
            stepped = Step(LexToken.Of);

			SkipNewLines();

			while(!this.NextToken.Equals(LexToken.CloseParenthesis))
			{
				if(!this.NextToken.Equals(LexToken.Comma))
				{
					IReturnType name = new TypeReference2();
					((TypeReference2)name).Parse(this);
					returnTypes.Add(name);
				}

				if(!this.NextToken.Equals(LexToken.Comma))
					break;

				stepped = Step(LexToken.Comma);
				SkipNewLines();
			}

			SkipNewLines();
			stepped = Step(LexToken.CloseParenthesis);
        }

        public override void ParseGenericConstraints(ITypeParameters parent)
        {
        }

        /// <summary>
        /// Accepts tokens (compared with Equals) and int token types in one list. It steps at least
        /// once unless already at end of file, so the token that is next on entry is never treated
        /// as the match. It stops with the match as the next token, not consumed, or at end of
        /// file. Parser exceptions raised while stepping are logged and end the skip.
        /// </summary>
        public override void StepToTokens(params object[] tokens)
        {
            try
            {
                int c = tokens.Length;
                bool found = false;

                while (!found && this.NextToken.Type != EndOfFileTokenType)
                {
                    this.Step();
                    for (int i = 0; i < c; i++)
                    {
                        IToken token = tokens[i] as IToken;
                        if (token != null)
                        {
                            if (this.NextToken.Equals(token))
                            {
                                found = true;
                            }
                        }

                        if (tokens[i] is int)
                        {
                            if (this.NextToken.Type.Equals(tokens[i]))
                            {
                                found = true;
                            }
                        }
                    }
                }
            }
            catch (ParserException ex)
            {
                GetHandledExceptionService().LogExceptionHandler(new ParserException(ex.ToString()));
            }
        }

        /// <summary>
        /// Recovery for one statement: log, skip to a colon or line terminator, stretch the given
        /// region to the last skipped token, consume the terminator, then any blank lines.
        /// </summary>
        public override void StepToLineEnd(ParserException ex, IRegion region)
        {
            GetHandledExceptionService().LogExceptionHandler(ex);
            this.StepToTokens(LexToken.Colon, LineTerminatorTokenType);
            if (region != null)
                this.CurrentToken.UpdateEndOfRegion(region);
            Step();
            this.SwallowLineEnds();
        }
        #endregion

        /// <summary>
        /// Points the analyzer's Unit back at this parser and creates a fresh lookahead whose
        /// end-of-file sentinel is a LexToken of the EOF type. With a null analyzer only the field
        /// is cleared, and the old token list is kept.
        /// </summary>
        public override void SetAnalyzer(IAnalyzer analyzer)
		{
			this.analyzer = analyzer;
			if(analyzer != null)
			{
				this.analyzer.Unit = this;
                this.tokenList = new TokenLookahead(this.analyzer, new LexToken(EndOfFileTokenType, null));
			}
		}

		/// <summary>
		/// Only looks at the next token and consumes nothing. An identifier "assembly" in any case
		/// gives Assembly, and a keyword with code 73 gives Module; anything else gives All, which
		/// callers treat as "no target".
		/// </summary>
		private AttributeTargets ParseAttributeTarget()
        {
            if (this.NextToken.Type == IdentifierTokenType)
            {
				if (((string)this.NextToken.Value).ToLowerInvariant() == "assembly")
					return AttributeTargets.Assembly;

                return AttributeTargets.All;
            }

			if (this.NextToken.Type == KeywordTokenType)
			{
                if ((int)this.NextToken.Value == 73)
					return AttributeTargets.Module;

				return AttributeTargets.All;
			}

			return AttributeTargets.All;
        }

		/// <summary>
		/// Reads the attribute name, then an optional argument list. "Name := value" is recognised
		/// by an identifier or keyword followed by ':' and '='. It becomes a MemberInitialization
		/// expression whose children are a field-reference name and the value expression. Named and
		/// positional arguments both go into PositionalArguments, in source order. Expressions are
		/// parented to the given parent, or to the attribute when the parent is null.
		/// </summary>
		private AttributeSection2.AttributeInfo ParseAttribute(IAttributeSection section, object parent)
        {
			AttributeSection2.AttributeInfo attribute = new AttributeSection2.AttributeInfo(section);
			attribute.Name = ResolveNamespaceOrTypeFullName(attribute.DeclarationIdentifiers, true);
            attribute.DeclarationIdentifiers.SetIdentifierParent(attribute);
			if(this.NextToken.Equals(LexToken.OpenParenthesis))
			{
				bool stepped = Step(LexToken.OpenParenthesis);
				SkipNewLines();
				while(!this.NextToken.Equals(LexToken.CloseParenthesis))
				{
					if((this.NextToken.Type == IdentifierTokenType || this.NextToken.Type == KeywordTokenType)
						&& LookUpToken(1).Equals(LexToken.Colon) && LookUpToken(2).Equals(LexToken.Equal))
					{// here it is member initialization of attribute: Name := value
						ExpressionParser2 attributeInitlization = new ExpressionParser2(this, parent == null ? (object)attribute : parent );
						attributeInitlization.ExpressionType = ExpressionType.MemberInitialization;

						ExpressionParser2 fieldInitialization = new ExpressionParser2(this, attributeInitlization);
						fieldInitialization.ExpressionType = ExpressionType.SimpleName;
						fieldInitialization.Identifiers.Add(new NamedIdentifier(this.NextToken.OriginalValue, this.NextToken.Region, fieldInitialization, IdentifierType.FieldReference));
						attributeInitlization.InnerExpressions.Add(fieldInitialization);

						this.IdentifierOrKeyword();
						stepped = this.Step(LexToken.Colon);
						stepped = this.Step(LexToken.Equal);

						ExpressionParser2 initValueExpression = new ExpressionParser2(this, attributeInitlization);
						initValueExpression.ParseSafe();

						attributeInitlization.InnerExpressions.Add(initValueExpression);
						attribute.PositionalArguments.Add(attributeInitlization);

						SkipNewLines();
					}
					else
					{
						ExpressionParser2 defaultExpression = new ExpressionParser2(this, parent == null ? (object)attribute : parent );
						defaultExpression.ParseSafe();

						attribute.PositionalArguments.Add(defaultExpression);
					}

					if(! this.NextToken.Equals(LexToken.Comma))
						break;

					stepped = Step(LexToken.Comma);
					SkipNewLines();
				}
				SkipNewLines();
				stepped = Step(LexToken.CloseParenthesis);
			}

			return attribute;
		}
	}
}
