/*
 * Builds the declaration model of a class or record from a token stream held by Parser2. The
 * constructor seeds System.Object as a base. ParseTypeHeader reads attributes, modifiers, the
 * name, type parameters and an optional parameter list, and ParseTypeBody then reads base types,
 * constraints and the member list. ParseClassMember is the shared dispatcher: it inspects the next
 * tokens, creates the matching member or nested type object, registers it in the owning type's
 * collections and the parser's tables, and lets it parse itself. ParseTypeHeader must run before
 * ParseTypeBody, because it sets the isRecord flag that the body reads.
 */
using System;

using TalreLio.CodeObjectModel.Reflection;

namespace Parsing
{
	internal sealed class ClassTypeDeclaration : global::TypeDeclarationBase
	{
		/// <summary>
		/// Token type codes compared with NextToken.Type through Logger.IsType; EndOfFileTokenType
		/// is what stops the member loops.
		/// </summary>
		private const int IdentifierTokenType = 1;
		private const int KeywordTokenType = 2;
		private const int EndOfFileTokenType = 15;

		/// <summary>
		/// Set by ParseTypeHeader when the header uses "record", and read by ParseTypeBody to
		/// accept a declaration that ends with a semicolon and has no body.
		/// </summary>
		bool isRecord = false;

		public ClassTypeDeclaration(IRegion region, INamespaceDeclaration namespaceDeclaration, IType type, ICompilationUnit file, AttributeSectionCollection attributes, MemberModifiers modifiers, IRegion modifiersRegion) : base(region, namespaceDeclaration, type, file, attributes, modifiers, modifiersRegion)
		{
			// Every new declaration starts with System.Object in both the base type list and
			// Interfaces; ParseTypeBody and ProcessBaseTypes may add further entries later.
			this.DelegateDeclaration.BaseTypes.Add(new ParsedReturnType("System.Object"));
			this.Interfaces.Add(new ParsedReturnType("System.Object"));
		}

		/// <summary>
		/// Reads an accessor list in three passes: a get, then a set or init, then a second chance
		/// for a get written after the setter. Each pass parses optional attributes and modifiers
		/// first, then checks for the accessor keyword. The result code tells the caller which
		/// accessors were seen.
		/// </summary>
		public override int Accessors(IPropertyBase member, bool parseOnly)
		{
			bool foundGetter = false;
			bool foundSetter = false;
			IRegion accessorRegion = Parser2.NextToken.Region;

			// Attributes are parsed even when parseOnly is true, so their tokens are always
			// consumed; only storing them on the member is skipped.
			if (Parser2.NextToken.Equals(TokenKinds.Arrow))
			{
				AttributeSectionCollection attributes = Parser2.ParseAttributes(this);
				if (!parseOnly) { member.Attributes.AddRange(attributes); }
			}

			// parse accessor modifiers:
			IRegion modifierRegion = Parser2.NextToken.Region;
			// The first pass assigns GetModifiers before it knows whether a get follows; the third
			// pass overwrites it only when a get appears there.
			member.GetModifiers = Parser2.ParseModifier(modifierRegion);

			if (Parser2.NextToken.Equals(TokenKinds.Get))
			{
				member.GetterRegion = accessorRegion.Clone();
				foundGetter = true;
				bool found = Parser2.Step(TokenKinds.Get);
				// A semicolon means there is no body: GetBlock stays unset and GetterRegion keeps
				// only the accessor's start region.
				if (Parser2.NextToken.Equals(TokenKinds.Semicolon))
				{
					bool f = Parser2.Step(TokenKinds.Semicolon);
				}
				else
				{
					CSharpMethodBlock block = new CSharpMethodBlock(member, Parser2);
					// A Plus token followed by CloseAngle sends the body to ParseExpressionBody;
					// anything else is parsed as a block by CSharpMethodBlock.Parse.
					if (Parser2.NextToken.Equals(TokenKinds.Plus) && Parser2.LookUpToken(1).Equals(TokenKinds.CloseAngle))
					{
						ParseExpressionBody(member, block, member.Region.Clone());
					}
					else
					{
						block.Parse(member.Region.Clone());
					}
					member.GetBlock = block;
					// The getter region is stretched to the end of the parsed block, so it spans
					// from the accessor start, attributes included, to the end of its body.
					member.GetterRegion.EndLine = block.Region.EndLine;
					member.GetterRegion.EndColumn = block.Region.EndColumn;
					member.GetterRegion.EndOffset = block.Region.EndOffset;
				}
			}

			accessorRegion = Parser2.NextToken.Region;
			if (Parser2.NextToken.Equals(TokenKinds.Arrow))
			{
				AttributeSectionCollection attributes = Parser2.ParseAttributes(this);
				if (!parseOnly) { member.Attributes.AddRange(attributes); }
			}
			
			// parse accessor modifiers:
			modifierRegion = Parser2.NextToken.Region;
			member.SetModifiers = Parser2.ParseModifier(modifierRegion);
			// "init" is matched by its source text and handled exactly like set, so Step() is
			// called without a kind to consume whichever of the two is present.
			if (Parser2.NextToken.Equals(TokenKinds.Set) || Token4.CompareStrings(Parser2.NextToken.OriginalValue, "init"))
			{
				member.SetterRegion = accessorRegion.Clone();
				foundSetter = true;
				Parser2.Step();
				CSharpMethodBlock setterBlock = null;
				if (Parser2.NextToken.Equals(TokenKinds.Semicolon))
				{
					bool f = Parser2.Step(TokenKinds.Semicolon);
				}
				else
				{
					setterBlock = new CSharpMethodBlock(member, Parser2);
					if (Parser2.NextToken.Equals(TokenKinds.Plus) && Parser2.LookUpToken(1).Equals(TokenKinds.CloseAngle))
					{
						ParseExpressionBody(member, setterBlock, member.Region.Clone());
					}
					else
					{
						setterBlock.Parse(member.Region.Clone());
					}
					member.SetBlock = setterBlock;
					member.SetterRegion.EndLine = setterBlock.Region.EndLine;
					member.SetterRegion.EndColumn = setterBlock.Region.EndColumn;
					member.SetterRegion.EndOffset = setterBlock.Region.EndOffset;
				}

				// lets try and derive the setter return type
				if (setterBlock != null)
				{
					// Runs only when the setter has a body with at least one statement. It builds
					// a VariableDeclaration named "value" against that first statement. The
					// declaration's type is the property's return type passed through
					// SingletonHolder0012.Clone, or null when the property has none. Both of its
					// regions are cleared.
					if (setterBlock.Statements.Count > 0)
					{
						IReturnType returnType = member.ReturnType != null ? (IReturnType)SingletonHolder0012.Clone(member.ReturnType) : null;
						VariableDeclaration es = new VariableDeclaration(Parser2, member, returnType, setterBlock.Statements[0], false);
						es.FullyQualifiedName = "value";
						es.DeclarationIdentifier.Name = "value";
						es.DeclarationIdentifier.Region = null;
						es.Region = null;
					}
				}
			}

			// The third pass covers a get written after the setter. For example, "set; get;" finds
			// nothing in the first pass, the setter in the second and the getter here, giving 4.
			accessorRegion = Parser2.NextToken.Region;
			if (Parser2.NextToken.Equals(TokenKinds.Arrow))
			{
				AttributeSectionCollection attributes = Parser2.ParseAttributes(this);
				if (!parseOnly) { member.Attributes.AddRange(attributes); }
			}

			// parse accessor modifiers:
			modifierRegion = Parser2.NextToken.Region;
			MemberModifiers accessorModifiers = Parser2.ParseModifier(modifierRegion);
			if (Parser2.NextToken.Equals(TokenKinds.Get))
			{
				member.GetModifiers = accessorModifiers;
				member.GetterRegion = accessorRegion.Clone();
				// A get seen in both the first and third passes, as in "get; get;", throws here.
				// By then the modifiers and region from the second get have already been written.
				if (foundGetter)
				{
					throw new ParserException("error: two 'get' keywords are not allowed", Parser2);
				}
				foundGetter = true;
				bool found = Parser2.Step(TokenKinds.Get);
				if (Parser2.NextToken.Equals(TokenKinds.Semicolon))
				{
					bool f = Parser2.Step(TokenKinds.Semicolon);
				}
				else
				{
					CSharpMethodBlock block = new CSharpMethodBlock(member, Parser2);
					if (Parser2.NextToken.Equals(TokenKinds.Plus) && Parser2.LookUpToken(1).Equals(TokenKinds.CloseAngle))
					{
						ParseExpressionBody(member, block, member.Region.Clone());
					}
					else
					{
						block.Parse(member.Region.Clone());
					}
					member.GetBlock = block;
					member.GetterRegion.EndLine = block.Region.EndLine;
					member.GetterRegion.EndColumn = block.Region.EndColumn;
					member.GetterRegion.EndOffset = block.Region.EndOffset;
				}
			}
			// Only 0, 1, 2 and 4 are returned, never 3. An empty or unrecognised list returns 0
			// without throwing and leaves the remaining tokens to the caller.
			if (foundGetter && foundSetter)
			{
				return 4;//'get'+'set'
			}
			else if (foundSetter)
			{
				return 2;//'set'
			}
			else if (foundGetter)
			{
				return 1;//'get'
			}
			else
			{
				return 0;//malformed code
			}
		}

		/// <summary>
		/// Reads everything before the base type list: attributes, modifiers, an optional partial
		/// or record word, the type name, type parameters and an optional parameter list.
		/// </summary>
		internal void ParseTypeHeader()
		{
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

			MemberModifiers accessorModifiers = default(MemberModifiers);
			// ModifiersRegion is filled only when it is still null, so a region given to the
			// constructor is kept.
			if (this.DelegateDeclaration.ModifiersRegion == null) { this.DelegateDeclaration.ModifiersRegion = Parser2.NextToken.Region; }
			// OR-ing keeps the modifiers already passed to the constructor; the second set,
			// returned through the ref argument, is merged into DelegateDeclaration.Modifiers.
			this.modifiers = this.modifiers | Parser2.ParseModifier(ref accessorModifiers, this.DelegateDeclaration.ModifiersRegion);
			DelegateDeclaration.Modifiers = DelegateDeclaration.Modifiers | accessorModifiers;

			// At most one of partial or record is consumed here; only the record word sets
			// isRecord.
			if (Parser2.NextToken.Equals(TokenKinds.Partial))
			{
				bool partialFound = Parser2.Step(TokenKinds.Partial);
			}
			else if (Token4.CompareStrings(Parser2.NextToken.OriginalValue, "record"))
			{
				this.isRecord = true;
				Parser2.Step();
			}

			IRegion typeNameRegion = Parser2.NextToken.Region;
			string name = string.Empty;
			int type = Parser2.NextToken.Type;
			// Identifier tokens carry the name in Value; for any other token type the source text
			// in OriginalValue is used as the name.
			if (Logger.IsType(ref type, IdentifierTokenType))
			{
				name = (string)Parser2.NextToken.Value;
			}
			else
			{
				name = Parser2.NextToken.OriginalValue;
			}
			this.FullyQualifiedName = Parser2.PrepareTypeFullName(this, name);
			this.DelegateDeclaration.DeclarationIdentifier = IdentifierFactory2.Create(name, typeNameRegion, this, IdentifierType.Class);
			// The name token is consumed before the check for type parameters, so OpenAngle is
			// tested on the token after the name.
			Parser2.Step();

			if (Parser2.NextToken.Equals(TokenKinds.OpenAngle))
			{
				Parser2.ParseTypeParameters(this, DelegateDeclaration.NamespaceDeclaration);
			}

			// When a TokenKinds.Identifier token follows, it is stepped over, a parameter list is
			// read by ParseParameterList and stored with SetParameters, and then a Colon token is
			// stepped over.
			if (Parser2.NextToken.Equals(TokenKinds.Identifier))
			{
				bool b1 = Parser2.Step(TokenKinds.Identifier);
				this.SetParameters(this.ParseParameterList());
				bool b2 = Parser2.Step(TokenKinds.Colon);
			}
		}

		/// <summary>
		/// Reads base types, an optional record terminator, generic constraints and then members
		/// until the closing token or end of file.
		/// </summary>
		internal void ParseTypeBody()
		{
			// The declaration is registered in DeclaredTypes before any member is parsed.
			DeclaredTypes.Add(this.DelegateDeclaration);
			if (Parser2.NextToken.Equals(TokenKinds.Arrow2))
			{
				this.ParseBaseTypes();
			}

			if (this.isRecord)
			{
				// A record ending with a semicolon gets its region end moved to that semicolon and
				// returns at once, so no constraints or members are parsed.
				if (Parser2.NextToken.Equals(TokenKinds.Semicolon))
				{
					Parser2.NextToken.UpdateEndOfRegion(this.DelegateDeclaration.Region);
					bool f = Parser2.Step(TokenKinds.Semicolon);
					return;
				}
			}

			// where T : type, new()
			if (Parser2.NextToken.Equals(TokenKinds.Where))
			{
				Parser2.ParseGenericConstraints(this);
			}

			// Visual Basic .NET / C# Extension
			if (SingletonHolder117.Compare(this.FullyQualifiedName, SingletonHolder067.Concat(this.DelegateDeclaration.ProjectFile.Project.RootNamespace, ".My.MyApplication"), StringComparison.OrdinalIgnoreCase) == 0)
			{
				this.DelegateDeclaration.BaseTypes.Add(new ParsedReturnType("Microsoft.VisualBasic.ApplicationServices.WindowsFormsApplicationBase"));
				this.Interfaces.Add(new ParsedReturnType("Microsoft.VisualBasic.ApplicationServices.WindowsFormsApplicationBase"));
			}

			// The body start region is taken from the token that is stepped over as Keyword just
			// below.
			this.DelegateDeclaration.TypeBodyStartRegion = Parser2.NextToken.Region;
			bool found = Parser2.Step(TokenKinds.Keyword);

			// Each iteration hands the next member to ParseClassMember; the loop ends at an
			// EndOfStatement token or at end of file.
			while (!Parser2.NextToken.Equals(TokenKinds.EndOfStatement))
			{
				int type = Parser2.NextToken.Type;
				if (Logger.IsType(ref type, EndOfFileTokenType))
				{
					break;
				}
				ParseClassMember(Parser2, this, this.DelegateDeclaration.NamespaceDeclaration);
			}
			// The region end is updated before the closing token is stepped over, so that token is
			// included in the region. A single trailing semicolon is then consumed if present.
			Parser2.NextToken.UpdateEndOfRegion(this.DelegateDeclaration.Region);
			bool f1 = Parser2.Step(TokenKinds.EndOfStatement);
			if (Parser2.NextToken.Equals(TokenKinds.Semicolon))
			{
				bool f = Parser2.Step(TokenKinds.Semicolon);
			}
		}

		/// <summary>
		/// Parses members until end of file, a closing token, or the OpenAngle then Dot token pair,
		/// then moves the reader back to the start of the stopping token so the caller reads it
		/// again.
		/// </summary>
		public static void ParseUntilTypeMember(ICompilationUnit parser, IClassInterface typeDeclaration, INamespaceDeclaration namespaceDeclaration)
		{
			while (true)
			{
				int type = parser.NextToken.Type;
				if (Logger.IsType(ref type, EndOfFileTokenType))
				{
					break;
				}
				else if (parser.NextToken.Equals(TokenKinds.OpenAngle) && parser.LookUpToken(1).Equals(TokenKinds.Dot))
				{
					break;
				}
				else if (parser.NextToken.Equals(TokenKinds.EndOfStatement))
				{
					break;
				}
				ParseClassMember(parser, typeDeclaration, namespaceDeclaration);
			}

			// When parsing stopped at end of file the reader is not moved; otherwise it is rewound
			// to the start line, column and offset of the stopping token.
			int endType = parser.NextToken.Type;
			if (!Logger.IsType(ref endType, EndOfFileTokenType))
			{
				IRegion region = parser.NextToken.Region;
				parser.Analyzer.SetReaderPoint(region.StartLine, region.StartColumn, region.StartOffset);
			}
		}

		/// <summary>
		/// Consumes the Arrow2 token and reads the inheritance list. It then tags every collected
		/// identifier chain and extends BaseTypesDeclarationRegion to the last consumed token.
		/// </summary>
		private void ParseBaseTypes()
		{
			bool f = Parser2.Step(TokenKinds.Arrow2);
			this.DelegateDeclaration.BaseTypesDeclarationRegion = Parser2.NextToken.Region;
			IdentifierCollectionList baseTypeIdentifiers = new IdentifierCollectionList();
			ReturnTypeCollection retrunTypeCollection = Parser2.Inheritance(this.DelegateDeclaration, baseTypeIdentifiers);
			// Each identifier chain is marked External and its parent is set to this declaration.
			// Only the last item of a chain also gets InstancePostExecute OR-ed onto its existing
			// type.
			for (int i = 0; i < baseTypeIdentifiers.Count; i++)
			{
				IdentifierCollection idc = baseTypeIdentifiers[i];
				idc.SetIdentifierType(IdentifierType.External);
				if (idc.LastItem != null)
				{
					idc.LastItem.Type = idc.LastItem.Type | IdentifierType.InstancePostExecute;
				}
				idc.SetIdentifierParent(this);
			}
			this.DelegateDeclaration.BaseIdentifiers.AddRange(baseTypeIdentifiers);

			this.ProcessBaseTypes(retrunTypeCollection);

			Parser2.CurrentToken.UpdateEndOfRegion(this.DelegateDeclaration.BaseTypesDeclarationRegion);
		}

		/// <summary>
		/// Parses one member of typeDeclaration. Attributes and modifiers are read first. Then the
		/// keyword dispatch, the record word, a destructor or a same-named identifier can each
		/// settle the member early. Any other member goes through return-type parsing, where the
		/// token after the name picks an operator, indexer, fixed field, method, property or field.
		/// Every created object is added to the type's lists and usually to parser.TypeMembersTable
		/// before it parses itself.
		/// </summary>
		internal static void ParseClassMember(ICompilationUnit parser, IClassInterface typeDeclaration, INamespaceDeclaration namespaceDeclaration)
		{
			// Returns without consuming anything at a closing token; the calling loops test that
			// same token to stop.
			if (parser.NextToken.Equals(TokenKinds.EndOfStatement))
			{
				return;
			}
			bool handled = false;
			IRegion region = parser.NextToken.Region;
			AttributeSectionCollection attributes = null;
			if (parser.NextToken.Equals(TokenKinds.Arrow))
			{
				attributes = parser.ParseAttributes(typeDeclaration);
			}
			IRegion modifiersRegion = parser.NextToken.Region;
			MemberModifiers modifiers = parser.ParseModifier(modifiersRegion);
			// Members with no access modifier default to Private. For example, "static int x;"
			// yields Static plus Private, while "protected internal" keeps both flags and gains
			// nothing.
			if ((modifiers & MemberModifiers.Public) != MemberModifiers.Public
				&& (modifiers & MemberModifiers.Internal) != MemberModifiers.Internal
				&& (modifiers & MemberModifiers.Protected) != MemberModifiers.Protected
				&& (modifiers & MemberModifiers.Private) != MemberModifiers.Private)
			{
				modifiers = modifiers | MemberModifiers.Private;
			}
			// A leading new token is consumed here and is not recorded in the modifiers.
			if (parser.NextToken.Equals(TokenKinds.New))
			{
				bool f = parser.Step(TokenKinds.New);
			}

			int type = parser.NextToken.Type;
			// Keyword tokens other than value 52 are dispatched by their value. Nested types come
			// from ClassFactory and go into InnerTypeMembers; the CreateEnum and CreateDelegate
			// branches also add theirs to parser.TypesTable.
			if (Logger.IsType(ref type, KeywordTokenType) && (int)parser.NextToken.Value != 52 && !parser.NextToken.Equals(TokenKinds.New))
			{
				handled = true;
				int keyword = (int)parser.NextToken.Value;
				switch (keyword)
				{
					case 60:
						FieldParser constant = new FieldParser(parser, region, (IType)typeDeclaration, attributes, modifiers, modifiersRegion);
						typeDeclaration.Constants.Add(constant);
						typeDeclaration.InnerMembers.Add(constant);
						parser.TypeMembersTable.Add(constant);
						constant.Parse();
						break;
					case 61:
						EventDeclaration eventDeclaration = new EventDeclaration(parser, region, (IType)typeDeclaration, attributes, modifiers, modifiersRegion);
						typeDeclaration.Events.Add(eventDeclaration);
						typeDeclaration.InnerMembers.Add(eventDeclaration);
						parser.TypeMembersTable.Add(eventDeclaration);
						eventDeclaration.Parse();
						break;
					case 54:
						OperatorDeclaration implicitOperator = new OperatorDeclaration(parser, region, (IType)typeDeclaration, attributes, modifiers, modifiersRegion, OperatorConversion.Implicit);
						typeDeclaration.Operators.Add(implicitOperator);
						typeDeclaration.InnerMembers.Add(implicitOperator);
						parser.TypeMembersTable.Add(implicitOperator);
						implicitOperator.ParseConversion();
						break;
					case 53:
						OperatorDeclaration explicitOperator = new OperatorDeclaration(parser, region, (IType)typeDeclaration, attributes, modifiers, modifiersRegion, OperatorConversion.Explicit);
						typeDeclaration.Operators.Add(explicitOperator);
						typeDeclaration.InnerMembers.Add(explicitOperator);
						parser.TypeMembersTable.Add(explicitOperator);
						explicitOperator.ParseConversion();
						break;
					case 47:
						ClassTypeDeclaration innerClass = ClassFactory.CreateClass(region, namespaceDeclaration, typeDeclaration, parser, attributes, modifiers, modifiersRegion);
						typeDeclaration.InnerClasses.Add(innerClass);
						((IClassBase)typeDeclaration).InnerTypeMembers.Add(innerClass);
						break;
					case 43:
						StructDeclaration innerStruct = ClassFactory.CreateInterface(region, namespaceDeclaration, typeDeclaration, parser, attributes, modifiers, modifiersRegion);
						typeDeclaration.InnerStructs.Add(innerStruct);
						((IClassBase)typeDeclaration).InnerTypeMembers.Add(innerStruct);
						break;
					case 48:
						InterfaceDeclaration3 innerInterface = ClassFactory.CreateStruct(region, namespaceDeclaration, typeDeclaration, parser, attributes, modifiers, modifiersRegion);
						typeDeclaration.InnerClasses.Add(innerInterface);
						((IClassBase)typeDeclaration).InnerTypeMembers.Add(innerInterface);
						break;
					case 37:
						StructDeclaration2 innerEnum = ClassFactory.CreateEnum(region, namespaceDeclaration, typeDeclaration, parser, attributes, modifiers, modifiersRegion);
						typeDeclaration.InnerEnums.Add(innerEnum);
						((IClassBase)typeDeclaration).InnerTypeMembers.Add(innerEnum);
						parser.TypesTable.Add(innerEnum);
						break;
					case 49:
						EnumDeclaration2 innerDelegate = ClassFactory.CreateDelegate(region, namespaceDeclaration, typeDeclaration, parser, attributes, modifiers, modifiersRegion);
						typeDeclaration.InnerDelegates.Add(innerDelegate);
						((IClassBase)typeDeclaration).InnerTypeMembers.Add(innerDelegate);
						parser.TypesTable.Add(innerDelegate);
						break;
					default:
						// A keyword the analyzer reports as a type keyword leaves handled false
						// and falls through to return-type parsing; any other keyword throws.
						if (parser.Analyzer.Keywords.IsType(keyword))
						{
							handled = false;
							break;
						}
						throw new ParserException("error: class member expected", parser);
				}
			}
			else if (Token4.CompareStrings(parser.NextToken.OriginalValue, "record"))
			{
				handled = true;
				ClassTypeDeclaration record = ClassFactory.CreateClass(region, namespaceDeclaration, typeDeclaration, parser, attributes, modifiers, modifiersRegion);
				typeDeclaration.InnerClasses.Add(record);
				((IClassBase)typeDeclaration).InnerTypeMembers.Add(record);
			}
			else if (parser.NextToken.Equals(TokenKinds.ContextualKeyword) && parser.LookUpToken(1).Equals(TokenKinds.Keyword2))
			{
				handled = false;
			}
			else if (parser.NextToken.Equals(TokenKinds.Tilde))
			{
				handled = true;
				// Unlike the other branches, the destructor is not given modifiersRegion.
				DestructorDeclaration destructor = new DestructorDeclaration(parser, region, typeDeclaration, attributes, modifiers);
				typeDeclaration.Methods.Add(destructor);
				typeDeclaration.InnerMembers.Add(destructor);
				parser.TypeMembersTable.Add(destructor);
				destructor.Parse();
			}
			else
			{
				type = parser.NextToken.Type;
				// An identifier followed by a TokenKinds.Identifier token is compared ordinally,
				// so case-sensitively, with the type's DisplayName. In a type shown as "Widget", a
				// member starting with "Widget" builds a CSharpMethod, while "widget" builds an
				// EntryPointMethod.
				if (Logger.IsType(ref type, IdentifierTokenType) && parser.LookUpToken(1).Equals(TokenKinds.Identifier))
				{
					handled = true;
					if (SingletonHolder117.Compare(Queue.AsString(parser.NextToken.Value), ((IType)typeDeclaration).DisplayName, StringComparison.Ordinal) == 0)
					{
						CSharpMethod constructor = new CSharpMethod(region, typeDeclaration, parser, attributes, modifiers, modifiersRegion);
						typeDeclaration.Methods.Add(constructor);
						typeDeclaration.InnerMembers.Add(constructor);
						parser.TypeMembersTable.Add(constructor);
						constructor.Parse();
					}
					else
					{
						EntryPointMethod method = new EntryPointMethod(parser, region, (IType)typeDeclaration, attributes, modifiers, modifiersRegion);
						typeDeclaration.Methods.Add(method);
						typeDeclaration.InnerMembers.Add(method);
						parser.TypeMembersTable.Add(method);
						method.Parse();
					}
				}
			}

			if (handled)
			{
				return;
			}

			// Every remaining case parses a return type first; the token after it, and after the
			// name, chooses the member kind.
			ParsedReturnType returnType = new ParsedReturnType();
			returnType.Parse(parser);
			if (parser.NextToken.Equals(TokenKinds.Operator))
			{
				OperatorDeclaration operatorDeclaration = new OperatorDeclaration(parser, region, (IType)typeDeclaration, attributes, modifiers, modifiersRegion, returnType);
				typeDeclaration.Operators.Add(operatorDeclaration);
				typeDeclaration.InnerMembers.Add(operatorDeclaration);
				parser.TypeMembersTable.Add(operatorDeclaration);
				operatorDeclaration.Parse();
				return;
			}
			// An indexer is recognised right after the return type when no name precedes This or
			// Arrow.
			if (parser.NextToken.Equals(TokenKinds.This) || parser.NextToken.Equals(TokenKinds.Arrow))
			{
				IndexerDeclaration indexer = new IndexerDeclaration(parser, region, (IType)typeDeclaration, attributes, modifiers, modifiersRegion, returnType);
				typeDeclaration.Indexers.Add(indexer);
				typeDeclaration.InnerMembers.Add(indexer);
				parser.TypeMembersTable.Add(indexer);
				indexer.Parse();
				return;
			}

			IdentifierCollection identifiers = new IdentifierCollection();
			ClassBaseCollection classBases = new ClassBaseCollection();
			IReturnType explicitInterface = null;
			// ParseTypeName also fills identifiers, any explicit interface type and classBases;
			// the last identifier in the chain is then retagged as Class.
			string name = ((CSharpCompilationUnitParser)parser).ParseTypeName(identifiers, typeDeclaration, out explicitInterface, classBases, namespaceDeclaration);
			if (identifiers.LastItem != null)
			{
				identifiers.LastItem.Type = IdentifierType.Class;
			}

			// The fixed check comes before the indexer check, because both test for Arrow; a fixed
			// member followed by Arrow therefore becomes a field.
			if ((modifiers & MemberModifiers.Fixed) == MemberModifiers.Fixed && parser.NextToken.Equals(TokenKinds.Arrow))
			{
				CSharpControlField fixedField = new CSharpControlField(parser, region, typeDeclaration, attributes, modifiers, modifiersRegion, returnType, Queue.AsString(name), identifiers);
				typeDeclaration.Fields.Add(fixedField);
				typeDeclaration.InnerMembers.Add(fixedField);
				parser.TypeMembersTable.Add(fixedField);
				fixedField.Parse();
				return;
			}
			if (parser.NextToken.Equals(TokenKinds.This) || parser.NextToken.Equals(TokenKinds.Arrow))
			{
				IndexerDeclaration indexer = new IndexerDeclaration(parser, region, (IType)typeDeclaration, attributes, modifiers, modifiersRegion, returnType, identifiers, explicitInterface);
				typeDeclaration.Indexers.Add(indexer);
				typeDeclaration.InnerMembers.Add(indexer);
				parser.TypeMembersTable.Add(indexer);
				indexer.Parse();
				return;
			}
			if (parser.NextToken.Equals(TokenKinds.Identifier) || parser.NextToken.Equals(TokenKinds.OpenAngle))
			{
				EntryPointMethod method = new EntryPointMethod(parser, region, (IType)typeDeclaration, attributes, modifiers, modifiersRegion, returnType, Queue.AsString(name), identifiers, explicitInterface, classBases);
				// The method parses itself before it is registered, so IsPartial and Block are
				// known. A partial method without a block is stored only in
				// PartialMethodDeclarations, not in Methods, InnerMembers or TypeMembersTable.
				method.ParseMember();
				if (method.IsPartial && method.Block == null)
				{
					typeDeclaration.PartialMethodDeclarations.Add(method);
					return;
				}
				typeDeclaration.Methods.Add(method);
				typeDeclaration.InnerMembers.Add(method);
				parser.TypeMembersTable.Add(method);
				return;
			}
			// A Keyword token, or Plus followed by CloseAngle, after the name makes the member a
			// property.
			if (parser.NextToken.Equals(TokenKinds.Keyword) || (parser.NextToken.Equals(TokenKinds.Plus) && parser.LookUpToken(1).Equals(TokenKinds.CloseAngle)))
			{
				PropertyParser property = new PropertyParser(parser, region, typeDeclaration, attributes, modifiers, modifiersRegion, returnType, Queue.AsString(name), identifiers, explicitInterface);
				typeDeclaration.Properties.Add(property);
				typeDeclaration.InnerMembers.Add(property);
				parser.TypeMembersTable.Add(property);
				property.ParseAccessors();
				return;
			}
			// OpenBracket, Semicolon or Plus after the name makes the member a field; any other
			// token ends in the exception below.
			if (parser.NextToken.Equals(TokenKinds.OpenBracket) || parser.NextToken.Equals(TokenKinds.Semicolon) || parser.NextToken.Equals(TokenKinds.Plus))
			{
				CSharpControlField field = new CSharpControlField(parser, region, typeDeclaration, attributes, modifiers, modifiersRegion, returnType, Queue.AsString(name), identifiers);
				typeDeclaration.Fields.Add(field);
				typeDeclaration.InnerMembers.Add(field);
				parser.TypeMembersTable.Add(field);
				field.Parse();
				return;
			}
			throw new ParserException("error: '(', '{', 'this' or ',' expected", parser);
		}

		/// <summary>
		/// Steps over the Plus and CloseAngle tokens and parses one conditional expression into a
		/// single statement, which is appended to block.
		/// </summary>
		private void ParseExpressionBody(IMember member, CSharpMethodBlock block, IRegion region)
		{
			bool equalsFound = Parser2.Step(TokenKinds.Plus);
			bool arrowFound = Parser2.Step(TokenKinds.CloseAngle);
			StatementParser2 statement = new StatementParser2(member, Parser2, null);
			// A semicolon right after those tokens yields a statement with no expression.
			if (!Parser2.NextToken.Equals(TokenKinds.Semicolon))
			{
				ExpressionParser expression = new ExpressionParser(Parser2, statement);
				expression.ParseConditionalExpression();
				statement.Expressions.Add(expression);
			}
			// Both the statement's region and the region passed by the caller are extended to the
			// semicolon token before it is consumed.
			Parser2.NextToken.UpdateEndOfRegion(statement.Region);
			Parser2.NextToken.UpdateEndOfRegion(region);
			bool semicolonFound = Parser2.Step(TokenKinds.Semicolon);
			block.Statements.Add(statement);
		}

		/// <summary>
		/// Always parses one parameter first, so the result never has zero entries, then parses one
		/// more for each OpenBracket token. For example, three parameters take the initial call
		/// plus two loop passes.
		/// </summary>
		public ParameterCollection ParseParameterList()
		{
			ParameterCollection parameters = new ParameterCollection();
			ParameterParser parameter = new ParameterParser(Parser2, (IClass)this);
			parameter.ParseParameter();
			parameters.Add(parameter);
			while (Parser2.NextToken.Equals(TokenKinds.OpenBracket))
			{
				bool f = Parser2.Step(TokenKinds.OpenBracket);
				parameter = new ParameterParser(Parser2, (IClass)this);
				parameter.ParseParameter();
				parameters.Add(parameter);
			}
			return parameters;
		}
	}
}
