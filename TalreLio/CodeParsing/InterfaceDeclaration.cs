/*
 * Parses a C# interface declaration into the code object model by reading the token stream held by
 * Unit. ParseTypeHeader reads attributes, modifiers, the name and type parameters.
 * ParseInterfaceBody then reads the base list, constraints and the braced body, calling
 * ParseInterfaceMemberDeclaration once per member until the closing token or end of file. Each
 * member is classified by its leading tokens as an event, indexer, method or property, registered
 * in the type's collections and the unit's member table, and then handed to its own parse method.
 */
using System;
using TalreLio.CodeObjectModel;
using TalreLio.CodeObjectModel.Reflection;
using ParserException = TalreLio.CodeObjectModel.Reflection.ParserException;

namespace CodeParsing
{
	/// <summary>
	/// Events, Methods, Properties, Indexers, Declarations and CurrentDeclaration are not declared
	/// here and are reached through InterfaceDeclaration2. Every method tests Unit.NextToken as
	/// lookahead before consuming it with Step.
	/// </summary>
	internal sealed class InterfaceDeclaration: InterfaceDeclaration2
	{
		/// <summary>
		/// These codes are compared against Unit.NextToken.Type, or against the int held in
		/// Unit.NextToken.Value once the type is KeywordTokenType.
		/// </summary>
		private const int IdentifierTokenType = 1;
		private const int KeywordTokenType = 2;
		private const int EndOfFileTokenType = 15;
		private const int ObjectKeyword = 50;
		private const int VoidKeyword = 51;
		private const int NewKeyword = 4;
		private const int EventKeyword = 61;

		/// <summary>
		/// Seeds System.Object as a base in both CurrentDeclaration.BaseTypes and BaseTypeList, so
		/// it comes before any base that ParseBaseTypes adds later.
		/// </summary>
		public InterfaceDeclaration(
			IRegion							region, 
			INamespaceDeclaration			parent, 
			IType							prnt, 
			ICompilationUnit				compUnit, 
			AttributeSectionCollection		attributes, 
			MemberModifiers					modifiers, IRegion modifierRegion): 
			base(region, parent, prnt, compUnit, attributes, modifiers, modifierRegion)
		{
			// System.Object
			CurrentDeclaration.BaseTypes.Add(new ReturnTypeParser("System.Object"));
			BaseTypeList.Add(new ReturnTypeParser("System.Object"));
		}
		
		#region Properties
		public override ClassType ClassType
		{
			get { return ClassType.Interface; }
		}				
		#endregion
		
		#region Accessors
		/// <summary>
		/// Reads up to three accessor slots: get, then set, then a get that follows the set. Each
		/// slot may carry attributes and modifiers. The result is 0 for no accessor, 1 for get
		/// only, 2 for set only and 4 for both.
		/// </summary>
		public override int Accessors(IPropertyBase member, bool parseOnly)
		{
			bool getter = false, setter = false;
			IRegion region1 = Unit.NextToken.Region;
			AttributeSectionCollection attributes;
				
			// parseOnly only suppresses storing attributes; accessor modifiers are written to
			// member in every case.
			if (Unit.NextToken.Equals(Token2.Punctuation4))
			{
				attributes = Unit.ParseAttributes(this);
				if (!parseOnly)
						member.Attributes.AddRange(attributes);
			}

			// Accessors can have modifiers like: [protected] get; (new in C#3.0)
			IRegion ModifierRegion = Unit.NextToken.Region;
			member.GetModifiers = Unit.ParseModifier(ModifierRegion);
			
			if (Unit.NextToken.Equals(Token2.ContextualGet))
			{
				// region1 was captured before the attributes and modifiers, so the getter region
				// starts there. Its end is moved to the token after get, and then the step expects
				// Token2.Punctuation9.
				member.GetterRegion = region1.Clone();
				getter = true;
				Unit.Step(Token2.ContextualGet);	
				Unit.NextToken.UpdateEndOfRegion(member.GetterRegion);
				Unit.Step(Token2.Punctuation9);
			}

			region1 = Unit.NextToken.Region;
			
			if (Unit.NextToken.Equals(Token2.Punctuation4))
			{
				attributes = Unit.ParseAttributes(this);
				if (!parseOnly)
						member.Attributes.AddRange(attributes);
			}

			// Accessors can have modifiers like: [protected] set; (new in C#3.0)
			ModifierRegion = Unit.NextToken.Region;
			member.SetModifiers = Unit.ParseModifier(ModifierRegion);
			
			if (Unit.NextToken.Equals(Token2.ContextualSet))
			{
				member.SetterRegion = region1.Clone();
				setter = true;
				Unit.Step(Token2.ContextualSet);
				Unit.NextToken.UpdateEndOfRegion(member.SetterRegion);
				Unit.Step(Token2.Punctuation9);
			}

			region1 = Unit.NextToken.Region;
				
			if (Unit.NextToken.Equals(Token2.Punctuation4))
			{
				attributes = Unit.ParseAttributes(this);
				if (!parseOnly)
						member.Attributes.AddRange(attributes);
			}

			// Accessors can have modifiers like: [protected] get; (new in C#3.0)
			ModifierRegion = Unit.NextToken.Region;
			// These replace the GetModifiers value read before the setter only when a get follows.
			MemberModifiers thirdSlotModifiers = Unit.ParseModifier(ModifierRegion);
			
			// This slot accepts only get. A get in both the first and third slots throws, but only
			// after GetModifiers and GetterRegion have already been overwritten.
			if (Unit.NextToken.Equals(Token2.ContextualGet))
			{
				member.GetModifiers = thirdSlotModifiers;
				member.GetterRegion = region1.Clone();
				if (getter)
					throw new ParserException("error: two 'get' keywords are not allowed", Unit);
				getter = true;
				Unit.Step(Token2.ContextualGet);				
				Unit.NextToken.UpdateEndOfRegion(member.GetterRegion);
				Unit.Step(Token2.Punctuation9);
			}

			// Example: 'set; get;' leaves the first slot empty and sets setter, then the third
			// slot sets getter, so the method returns 4.
			if (setter)
			{
				if (getter)
					return 4;
				return 2;
			}
			else if (getter)
				return 1;
			return 0;
		}
		#endregion
		
		#region Other methods
		
		// [attributes] [modifiers] Identifier [type parameters] [:/new baseclasses] [constraints] {

		internal void	ParseTypeHeader()
		{
			AttributeSectionCollection	attributes;
			
			if (Unit.NextToken.Equals(Token2.Punctuation4))
			{
				attributes = Unit.ParseAttributes(this);
				// Attributes are added only when the collection is non-null and non-empty.
				if (attributes != null) {
					if (attributes.Count > 0)
						this.Attributes.AddRange(attributes);
				}
			}	
			MemberModifiers	classModifiers = MemberModifiers.None;
			// A ModifiersRegion that is already set is kept, so modifiers read here extend it
			// rather than restart it.
			if (CurrentDeclaration.ModifiersRegion == null)
				CurrentDeclaration.ModifiersRegion = Unit.NextToken.Region;
			// Modifiers are OR-ed into both this.modifiers and CurrentDeclaration.Modifiers, which
			// keeps any flags already present.
			this.modifiers    |= Unit.ParseModifier(ref	classModifiers, CurrentDeclaration.ModifiersRegion);
			CurrentDeclaration.Modifiers |= classModifiers;
			
			Unit.Step(Token2.Keyword48);			
			IRegion		region = Unit.NextToken.Region;
			string	fullTypeName = string.Empty;
			// An identifier token supplies its Value as the name; any other token falls back to
			// its OriginalValue text.
			int		type = Unit.NextToken.Type;
			if (type == IdentifierTokenType)
				fullTypeName = (string) Unit.NextToken.Value;
			else
				fullTypeName = Unit.NextToken.OriginalValue;
			
			this.FullyQualifiedName = Unit.PrepareTypeFullName(this, fullTypeName);
			CurrentDeclaration.DeclarationIdentifier = IdentifierFactory.CreateIdentifier(fullTypeName, region, this, IdentifierType.Declaration);
			
			Unit.Step();
			
			// type parameters part (after the type identifier)
			if (Unit.NextToken.Equals(Token2.Operator11))
				Unit.ParseTypeParameters(this, CurrentDeclaration.NamespaceDeclaration);
		}
		
		internal void	ParseInterfaceBody()
		{
			// The declaration is registered before its base list and members are parsed.
			Declarations.Add(CurrentDeclaration);
			if (Unit.NextToken.Equals(Token2.Punctuation8))
				this.ParseBaseTypes();

			if (Unit.NextToken.Equals(Token2.ContextualWhere))
				Unit.ParseGenericConstraints(this);
			
			Unit.Step(Token2.Punctuation0);
			// The loop stops at Token2.Punctuation1 or at an end-of-file token. In both cases the
			// region end is updated from that token before the closing step.
			while (!Unit.NextToken.Equals(Token2.Punctuation1))
			{
				int tokenType = Unit.NextToken.Type;
				if (tokenType == EndOfFileTokenType)
					break;
				ParseInterfaceMemberDeclaration();
			}

			Unit.NextToken.UpdateEndOfRegion(CurrentDeclaration.Region);

			Unit.Step(Token2.Punctuation1);
			
			// A Token2.Punctuation9 after the closing token is optional and is consumed only if
			// present.
			if (Unit.NextToken.Equals(Token2.Punctuation9))
			{
				Unit.Step(Token2.Punctuation9);
			}
		}
		
		private void ParseInterfaceMemberDeclaration()
		{
			if (Unit.NextToken.Equals(Token2.Punctuation1)) 
				return;
			bool		isLooping = false;
			IRegion		attributesRegion	= Unit.NextToken.Region;
			AttributeSectionCollection			attributes			= new AttributeSectionCollection();
			if (Unit.NextToken.Equals(Token2.Punctuation4))
				attributes = Unit.ParseAttributes(this);
			IRegion				ModifierRegion = Unit.NextToken.Region;
			MemberModifiers		modifiers = Unit.ParseModifier(ModifierRegion);		
			// When none of Public, Internal, ProtectedInternal or Protected is set, Public is
			// added. Example: modifiers of None become Public.
			if ((modifiers & MemberModifiers.Public) != MemberModifiers.Public &&
				(modifiers & MemberModifiers.Internal) != MemberModifiers.Internal && 
				(modifiers & MemberModifiers.ProtectedInternal) != MemberModifiers.ProtectedInternal && 
				(modifiers & MemberModifiers.Protected) != MemberModifiers.Protected)
				modifiers |= MemberModifiers.Public;
			
			IdentifierCollection	returnType2;
			// isLooping stays false for non-keyword tokens, for the NewKeyword value and for
			// keywords that Keywords.IsType accepts, so all of these go on to the type-name path.
			// Any other keyword throws, except EventKeyword.
			if (Unit.NextToken.Type == KeywordTokenType)
			{
				if ((int) Unit.NextToken.Value != NewKeyword)
				{
					isLooping = true;
					int intWord = (int) Unit.NextToken.Value;
					switch (intWord)
					{
						case EventKeyword:
							// Each member is added to this type's list, to innerMemberCollection
							// and to Unit.TypeMembersTable before its own parse call consumes the
							// rest of its tokens.
							EventMember	interfaceEvent = new 
								EventMember(Unit, 
								attributesRegion, 
								this, 
								attributes, 
								modifiers, ModifierRegion);
							this.Events.Add(interfaceEvent);
							innerMemberCollection.Add(interfaceEvent);
							Unit.TypeMembersTable.Add(interfaceEvent);
							interfaceEvent.ParseEvent();
							return;
						default:
							if (Unit.Analyzer.Keywords.IsType(intWord))
							{
								isLooping = false;
							}
							else
								throw new ParserException("error: interface member expected", Unit); 
							break;
					}
				}
			}
			else if (Unit.NextToken.Equals(Token2.ContextualGlobal))
			{
				if (Unit.LookUpToken(1).Equals(Token2.Operator35))
					isLooping = false;
			}
			if (!isLooping)
			{
				ReturnTypeParser	returnType1 = new ReturnTypeParser();
				// The type is parsed first. If Token2.Keyword0 or Token2.Punctuation4 follows
				// directly, the member is an indexer whose only type information is returnType1.
				returnType1.ParseTypeName(Unit);
				if (Unit.NextToken.Equals(Token2.Keyword0) || 
					Unit.NextToken.Equals(Token2.Punctuation4))
				{
					PropertyIndexer	interfaceIndexer = new PropertyIndexer(Unit, attributesRegion, 
						this, 
						attributes, 
						modifiers, 
						ModifierRegion, 
						returnType1);
					this.Indexers.Add(interfaceIndexer);
					innerMemberCollection.Add(interfaceIndexer);
					Unit.TypeMembersTable.Add(interfaceIndexer);
					interfaceIndexer.ParseIndexer();
					return;
				}
				string returnTypeName;
				returnType2 = new IdentifierCollection();
				IReturnType returnType3 = null;
				ClassBaseCollection methodGenericConstraints = new ClassBaseCollection();
				// ResolveOuterTypeName reads the dotted member name into returnType2, an explicit
				// owner type into returnType3 and any method constraints. The name's last
				// identifier is then marked as the declaration.
				returnTypeName = ((CSharpParser)Unit).ResolveOuterTypeName(returnType2, this, out returnType3, methodGenericConstraints, CurrentDeclaration.NamespaceDeclaration);
				returnType2.LastItem.Type = IdentifierType.Declaration;
				
				// The same indexer check runs again after the name, for an indexer that follows a
				// qualified name, and this time returnType2 and returnType3 are passed as well.
				if (Unit.NextToken.Equals(Token2.Keyword0) || Unit.NextToken.Equals(Token2.Punctuation4))
				{
					PropertyIndexer	interfaceIndexer = new 
						PropertyIndexer(Unit, attributesRegion, this, attributes, modifiers, ModifierRegion, returnType1, returnType2, returnType3);
					this.Indexers.Add(interfaceIndexer);
					innerMemberCollection.Add(interfaceIndexer);
					Unit.TypeMembersTable.Add(interfaceIndexer);
					interfaceIndexer.ParseIndexer();
					return;
				}
				else if (Unit.NextToken.Equals(Token2.Punctuation2) || 
					Unit.NextToken.Equals(Token2.Operator11))
				{
					// Reached when Token2.Punctuation2 or Token2.Operator11 follows the name, and
					// only the signature is parsed.
					MethodDeclaration interfaceMethod = new MethodDeclaration(Unit, attributesRegion, this, attributes, modifiers, ModifierRegion, returnType1, returnTypeName.ToString(), returnType2, returnType3, methodGenericConstraints);
					this.Methods.Add(interfaceMethod);
					innerMemberCollection.Add(interfaceMethod);
					Unit.TypeMembersTable.Add(interfaceMethod);
					interfaceMethod.ParseSignature();
					return;
				}
				else if (Unit.NextToken.Equals(Token2.Punctuation0) || 
					(Unit.NextToken.Equals(Token2.Operator10) && Unit.LookUpToken(1).Equals(Token2.Operator12)))
				{
					// Reached when Token2.Punctuation0 follows, or when Token2.Operator10 is
					// followed by Token2.Operator12 one token later.
					PropertyDeclaration interfaceProperty = new 
					PropertyDeclaration(Unit, 
						attributesRegion, 
						this, 
						attributes, 
						modifiers, 
						ModifierRegion, 
						returnType1, 
						returnTypeName.ToString(), 
						returnType2, 
						returnType3);
					this.Properties.Add(interfaceProperty);
					innerMemberCollection.Add(interfaceProperty);
					Unit.TypeMembersTable.Add(interfaceProperty);
					interfaceProperty.Parse();
					return;
				}
				else
					throw new ParserException("error: '(', '{', 'this' or ',' expected", Unit);
			}
		}
		
		private void ParseBaseTypes()
		{
			// BaseTypesDeclarationRegion starts at the first token after Token2.Punctuation8 and
			// is extended to the last consumed token at the end.
			Unit.Step(Token2.Punctuation8);
			IRegion	identifierRegion = Unit.NextToken.Region;
			CurrentDeclaration.BaseTypesDeclarationRegion = identifierRegion.Clone();
			string name;
			IdentifierCollection identifiers;
			
			int tokenType = Unit.NextToken.Type;
			if (tokenType == KeywordTokenType)
			{
				// A leading keyword is accepted only if it is ObjectKeyword or VoidKeyword, and it
				// is stored as a single Class identifier.
				if ((int) Unit.NextToken.Value != ObjectKeyword 
				    && (int) Unit.NextToken.Value != VoidKeyword)
					throw new ParserException("error: interface type expected", Unit);
				name = Unit.NextToken.Value.ToString();
				CurrentDeclaration.BaseTypes.Add(new ReturnTypeParser(name));
				BaseTypeList.Add(new ReturnTypeParser(name));
				identifiers = new IdentifierCollection();
				identifiers.Add(TypeIdentifierFactory.Create(name, name, identifierRegion, IdentifierType.Class, this));
				CurrentDeclaration.BaseIdentifiers.Add(identifiers);
				Unit.Step();
				// Without a following Token2.Punctuation7 the method returns here, before
				// Inheritance runs and before the region end is updated.
				if (!Unit.NextToken.Equals(Token2.Punctuation7))
					return;
				Unit.Step(Token2.Punctuation7);
			} 
			else if (Unit.NextToken.Equals(Token2.ContextualGlobal))
			{
				// A leading global qualifier is consumed only when Token2.Operator35 follows it;
				// otherwise the token is left for Inheritance.
				if (Unit.LookUpToken(1).Equals(Token2.Operator35))
				{
					Unit.Step(Token2.ContextualGlobal);
					Unit.Step(Token2.Operator35);
				}
			}
			
			IdentifierCollectionList	identifierCollectionList = new IdentifierCollectionList();
			ReturnTypeCollection classBases = Unit.Inheritance(CurrentDeclaration, identifierCollectionList);
			
			// Every parsed base name is retyped as Interface, its last identifier is also flagged
			// BaseTypeName, and its parent is set to this declaration.
			for (int i = 0; i < identifierCollectionList.Count; i++)
			{
				IdentifierCollection	coll = identifierCollectionList[i];
				coll.SetIdentifierType(IdentifierType.Interface);
				coll.LastItem.Type |= IdentifierType.BaseTypeName;
				coll.SetIdentifierParent(this);
			}
			
			CurrentDeclaration.BaseIdentifiers.AddRange(identifierCollectionList);
			AddBaseTypes(classBases);
			
			Unit.CurrentToken.UpdateEndOfRegion(CurrentDeclaration.BaseTypesDeclarationRegion);			
		}
		#endregion
	}
}
