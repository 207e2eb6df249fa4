/*
 * Parses a class-like type declaration from the unit's token stream and fills CurrentDeclaration
 * with its name, modifiers, attributes, type parameters, base types and members.
 * ParseTypeDeclaration reads the header up to the statement terminator, and ParseTypeBody must
 * follow it. ParseTypeBody registers the declaration, reads the optional inheritance clauses
 * through InternalParse, then hands each member to ParseMember until end of file or the closing
 * keyword pair. ParseMember is static and also drives SkipToNextMemberStart. It reads attributes
 * and modifiers, offers the tokens to VisualBasicParser for nested types, otherwise dispatches on
 * the keyword to a member parser, and records the result through RegisterMember.
 */
#region Using Directives

using System;

using TalreLio.CodeObjectModel.Reflection;

#endregion

namespace CodeParsing
{
	internal sealed class ClassDeclarationParser : ClassHelpTopic
	{
		#region Constants

		private const int IdentifierTokenType = 1;
		private const int KeywordTokenType = 2;
		/// <summary>
		/// Token type that ends every member loop in this class, even when no closing keyword pair
		/// has appeared.
		/// </summary>
		private const int EndOfFileTokenType = 13;

		#endregion

		#region Constructors

		public ClassDeclarationParser(IRegion region, INamespaceDeclaration namespaceDeclaration, IType parent,
			ICompilationUnit compilationUnit, AttributeSectionCollection attributes, MemberModifiers modifiers,
			IRegion modifiersRegion)
			: base(region, namespaceDeclaration, parent, compilationUnit, attributes, modifiers, modifiersRegion)
		{
			// Each class starts with System.Object in both the declaration's BaseTypes and
			// BaseTypeList, before any inheritance clause is read.
			CurrentDeclaration.BaseTypes.Add(new TypeReference("System.Object"));
			BaseTypeList.Add(new TypeReference("System.Object"));
		}


		#endregion

		#region Methods

		internal void ParseTypeDeclaration()
		{
			// The first header token's region is taken only when none is set, so a region assigned
			// earlier is kept.
			if (((IScope)CurrentDeclaration).Region == null)
				((IScope)CurrentDeclaration).Region = Unit.NextToken.Region;

			// Attribute sections are read only when the next token equals OperatorCode18, and they
			// are appended to the attributes passed to the constructor.
			if (Unit.NextToken.Equals(Token.OperatorCode18))
            	this.Attributes.AddRange(Unit.ParseAttributes(this));

			MemberModifiers parseModifiers = MemberModifiers.None;
			if (CurrentDeclaration.ModifiersRegion == null)
				CurrentDeclaration.ModifiersRegion = Unit.NextToken.Region;

			// ParseModifier returns the bits OR-ed into the modifiers field and fills
			// parseModifiers for the declaration; both merges use OR, so modifiers already present
			// are kept.
			modifiers |= Unit.ParseModifier(ref parseModifiers, CurrentDeclaration.ModifiersRegion);
			CurrentDeclaration.Modifiers |= parseModifiers;

			bool isStep = Unit.Step(Token.KeywordCode21);

			string name = string.Empty;

			// An identifier token supplies its Value as the name; any other token type falls back
			// to its OriginalValue text, so a name is produced either way.
			switch (Unit.NextToken.Type)
			{
				case IdentifierTokenType:
					name = (string)Unit.NextToken.Value;
					break;
				default:
					name = Unit.NextToken.OriginalValue;
					break;
			}

			// The full name is built from the simple name, and the identifier takes the name
			// token's region before Step moves past that token.
			FullyQualifiedName = Unit.PrepareTypeFullName(this, name);
			CurrentDeclaration.DeclarationIdentifier = IdentifierFactory.CreateIdentifier(name, Unit.NextToken.Region, this, IdentifierType.Class);

			Unit.Step();

			// Type parameters are parsed only when SeparatorCode2 is directly followed by
			// KeywordCode136.
			if (Unit.NextToken.Equals(Token.SeparatorCode2))
				if (Unit.LookUpToken(1).Equals(Token.KeywordCode136))
					Unit.ParseTypeParameters(this, CurrentDeclaration.NamespaceDeclaration);

            // TypeBodyStartRegion marks the last header token; ParseTypeBody overwrites it after
            // each inheritance clause, so it ends after the last clause.
            CurrentDeclaration.TypeBodyStartRegion = Unit.CurrentToken.Region;
            Unit.MatchStatementTerminator();
		}

		/// <summary>
		/// Must run after ParseTypeDeclaration, and adds the declaration to Declarations before any
		/// member is parsed.
		/// </summary>
		public void ParseTypeBody()
		{
			Declarations.Add(CurrentDeclaration);

			// At most one KeywordCode62 clause is read, and it must come before any number of
			// KeywordCode59 clauses.
			if (Unit.NextToken.Equals(Token.KeywordCode62))
			{
				InternalParse(Token.KeywordCode62);

                CurrentDeclaration.TypeBodyStartRegion = Unit.CurrentToken.Region;
                Unit.MatchStatementTerminator();
			}

			// A class whose full name equals RootNamespace + ".My.MyApplication", compared
			// ignoring case, also gets WindowsFormsApplicationBase as a base. For example, root
			// namespace App matches app.my.myapplication.
			if (string.Compare(FullyQualifiedName,
				string.Concat(CurrentDeclaration.ProjectFile.Project.RootNamespace, ".My.MyApplication"),
				StringComparison.OrdinalIgnoreCase) == 0)
			{
				CurrentDeclaration.BaseTypes.Add(new TypeReference("Microsoft.VisualBasic.ApplicationServices.WindowsFormsApplicationBase"));
				BaseTypeList.Add(new TypeReference("Microsoft.VisualBasic.ApplicationServices.WindowsFormsApplicationBase"));
			}

			while (Unit.NextToken.Equals(Token.KeywordCode59))
			{
				InternalParse(Token.KeywordCode59);

                CurrentDeclaration.TypeBodyStartRegion = Unit.CurrentToken.Region;
                Unit.MatchStatementTerminator();
			}

			// Members are parsed until end of file or until KeywordCode41 is followed by
			// KeywordCode21; KeywordCode41 on its own does not stop the loop.
			while (!((Unit.NextToken.Type == EndOfFileTokenType) ||
				(Unit.NextToken.Equals(Token.KeywordCode41) && Unit.LookUpToken(1).Equals(Token.KeywordCode21))))
			{
				ParseMember(Unit, this, CurrentDeclaration.NamespaceDeclaration);
			}

			// The closing pair is stepped over when present, then the declaration's region is
			// extended to end at the current token.
			bool isClassEnd = Unit.Step(Token.KeywordCode41);
			bool isClassStep = Unit.Step(Token.KeywordCode21);

			Unit.CurrentToken.UpdateEndOfRegion(CurrentDeclaration.Region);
			Unit.MatchStatementTerminator();
		}

		/// <summary>
		/// Consumes the rest of the current statement, parses members until end of file or
		/// OperatorCode18 followed by OperatorCode3, then sets the analyzer's reader back to the
		/// start of that stopping token so it is read again.
		/// </summary>
		public static void SkipToNextMemberStart(ICompilationUnit compilationUnit, IClassInterface type,
			INamespaceDeclaration namespaceDeclaration)
		{
			compilationUnit.MatchStatementTerminator();
			while (!((compilationUnit.NextToken.Type == EndOfFileTokenType) ||
				(compilationUnit.NextToken.Equals(Token.OperatorCode18) && compilationUnit.LookUpToken(1).Equals(Token.OperatorCode3))))
			{
				ParseMember(compilationUnit, type, namespaceDeclaration);
			}

			IRegion currentRegion;

			// At end of file the reader point is left unchanged.
			if (compilationUnit.NextToken.Type != EndOfFileTokenType)
			{
				currentRegion = compilationUnit.NextToken.Region;
				compilationUnit.Analyzer.SetReaderPoint(currentRegion.StartLine, currentRegion.StartColumn, currentRegion.StartOffset);
			}
		}

		/// <summary>
		/// Reads one inheritance clause introduced by keyword, records the region of its base list,
		/// and closes that region at the last consumed token.
		/// </summary>
		private void InternalParse(Token keyword)
		{
			Unit.Step(keyword);

			CurrentDeclaration.BaseTypesDeclarationRegion = Unit.NextToken.Region;

			//
			// Inheritance:
			//
			IdentifierCollectionList implementsIdentifierCollection = new IdentifierCollectionList();
			ReturnTypeCollection implementedInterfaces = Unit.Inheritance(CurrentDeclaration, implementsIdentifierCollection);
			// Each identifier chain is marked Interface, and its last item also gets the Class
			// flag. The final name carries both flags while the qualifier items stay Interface
			// only.
			for (int index = 0; index < implementsIdentifierCollection.Count; index++)
			{
				IdentifierCollection identifierCollection = implementsIdentifierCollection[index];
				identifierCollection.SetIdentifierType(IdentifierType.Interface);
				if (identifierCollection.LastItem != null)
					identifierCollection.LastItem.Type |= IdentifierType.Class;
				identifierCollection.SetIdentifierParent(this);
			}
			CurrentDeclaration.BaseIdentifiers.AddRange(implementsIdentifierCollection);

            AddBaseTypes(implementedInterfaces);

			// Both clause kinds add to the base types, but only KeywordCode59 clauses add to
			// BaseInterfaces.
			if (keyword.Equals(Token.KeywordCode59))
				CurrentDeclaration.BaseInterfaces.AddRange(implementedInterfaces);

			Unit.CurrentToken.UpdateEndOfRegion(CurrentDeclaration.BaseTypesDeclarationRegion);
		}

		internal static void ParseMember(ICompilationUnit compilationUnit, IClassInterface type,
			INamespaceDeclaration namespaceDeclaration)
		{
			// The member region starts before any attributes, so it covers the member's attribute
			// sections.
			IRegion memberRegion = compilationUnit.NextToken.Region;

			AttributeSectionCollection attributes = null;
			if (compilationUnit.NextToken.Equals(Token.OperatorCode18))
				attributes = compilationUnit.ParseAttributes(type);

			IRegion modifiersRegion = compilationUnit.NextToken.Region;
			MemberModifiers modifiers = compilationUnit.ParseModifier(modifiersRegion);

			// With no Public, Internal, Protected or Private modifier the member defaults to
			// Public. isDefaultAccess records this so the field and constant branches can switch
			// it to Private.
			bool isDefaultAccess = false;
			if ((modifiers & MemberModifiers.Public) != MemberModifiers.Public &&
				(modifiers & MemberModifiers.Internal) != MemberModifiers.Internal &&
				(modifiers & MemberModifiers.Protected) != MemberModifiers.Protected &&
				(modifiers & MemberModifiers.Private) != MemberModifiers.Private)
			{
				isDefaultAccess = true;
				modifiers |= MemberModifiers.Public;
			}

			// Nested type declarations are tried first, and the method returns when the
			// VisualBasicParser reports that it parsed one.
			VisualBasicParser parser = compilationUnit as VisualBasicParser;
			if (parser != null &&
				parser.ParseTypeDeclaration(namespaceDeclaration, type, attributes, modifiers, modifiersRegion, memberRegion))
				return;

			if (compilationUnit.NextToken.Type == KeywordTokenType)
			{
				int keyword = (int)compilationUnit.NextToken.Value;
				switch (keyword)
				{
					case 46:
						PropertyMemberParser eventMember = new PropertyMemberParser(compilationUnit, memberRegion, type,
							attributes, modifiers, modifiersRegion, false);
						type.Events.Add(eventMember);
						RegisterMember(compilationUnit, type, eventMember);
						eventMember.ParseMember();
						return;

					case 24:
						if (isDefaultAccess)
							modifiers = (modifiers ^ MemberModifiers.Public) | MemberModifiers.Private;
						FieldParser constant = new FieldParser(compilationUnit, type, attributes, modifiers, modifiersRegion);
						type.Constants.Add(constant);
						RegisterMember(compilationUnit, type, constant);
						constant.ParseConstants();
						return;

					case 148:
					case 143:
						OperatorDeclaration conversionOperator = new OperatorDeclaration(compilationUnit, memberRegion, type,
							attributes, modifiers, modifiersRegion);
						type.Operators.Add(conversionOperator);
						RegisterMember(compilationUnit, type, conversionOperator);
						conversionOperator.ParseConversionOperator();
						return;

					case 137:
						OperatorDeclaration operatorDeclaration = new OperatorDeclaration(compilationUnit, memberRegion, type,
							attributes, modifiers, modifiersRegion);
						type.Operators.Add(operatorDeclaration);
						RegisterMember(compilationUnit, type, operatorDeclaration);
						operatorDeclaration.ParseOperatorDeclaration();
						return;

					case 31:
					case 52:
					case 116:
						// For these three keywords, KeywordCode79 as the following token selects a
						// constructor; otherwise the member is parsed as a procedure.
						if (compilationUnit.LookUpToken(1).Equals(Token.KeywordCode79))
						{
							ConstructorParser constructor = new ConstructorParser(memberRegion, type, compilationUnit,
								attributes, modifiers, modifiersRegion);
							type.Methods.Add(constructor);
							RegisterMember(compilationUnit, type, constructor);
							constructor.ParseConstructor();
							return;
						}

						ProcedureDeclaration procedure = new ProcedureDeclaration(compilationUnit, memberRegion, type,
							attributes, modifiers, modifiersRegion);
						bool isRegistered = false;
						// A non-partial procedure is registered before its declaration is parsed.
						// A partial one waits: without a Block it goes only to
						// PartialMethodDeclarations, and with a Block it is registered afterwards.
						if (!procedure.IsPartial)
						{
							type.Methods.Add(procedure);
							RegisterMember(compilationUnit, type, procedure);
							isRegistered = true;
						}

						procedure.ParseDeclaration(namespaceDeclaration);

						if (procedure.IsPartial && procedure.Block == null)
						{
							type.PartialMethodDeclarations.Add(procedure);
							return;
						}

						if (!isRegistered)
						{
							type.Methods.Add(procedure);
							RegisterMember(compilationUnit, type, procedure);
						}
						return;

					case 96:
						PropertyMember2 property = new PropertyMember2(compilationUnit, memberRegion, type,
							attributes, modifiers, modifiersRegion);
						type.Properties.Add(property);
						RegisterMember(compilationUnit, type, property);
						property.ParseProperty();
						return;

					case 34:
						if (isDefaultAccess)
							modifiers = (modifiers ^ MemberModifiers.Public) | MemberModifiers.Private;
						// This branch and the identifier branch add nothing to the type's lists or
						// to TypeMembersTable themselves.
						FieldDeclaration2 keywordField = new FieldDeclaration2(compilationUnit, memberRegion, type,
							attributes, modifiers, modifiersRegion);
						keywordField.Parse();
						return;

					default:
						// A type keyword at member position is skipped.
						if (compilationUnit.Analyzer.Keywords.IsType(keyword))
						{
							compilationUnit.Step();
							return;
						}
						// Any other keyword at member position ends parsing with a
						// ParserException.
						throw new ParserException("error: class member expected", compilationUnit);
				}
			}

			// CustomIdentifier is consumed first, and the event parser gets true for its last
			// argument, where the keyword branch passes false.
			if (compilationUnit.NextToken.Equals(Token.CustomIdentifier))
			{
				compilationUnit.Step(Token.CustomIdentifier);
				PropertyMemberParser customEvent = new PropertyMemberParser(compilationUnit, memberRegion, type,
					attributes, modifiers, modifiersRegion, true);
				type.Events.Add(customEvent);
				RegisterMember(compilationUnit, type, customEvent);
				customEvent.ParseMember();
				return;
			}

			// A plain identifier at member position is parsed as a field, with the same Private
			// default as the constant branch.
			if (compilationUnit.NextToken.Type == IdentifierTokenType)
			{
				if (isDefaultAccess)
					modifiers = (modifiers ^ MemberModifiers.Public) | MemberModifiers.Private;
				FieldDeclaration2 field = new FieldDeclaration2(compilationUnit, memberRegion, type,
					attributes, modifiers, modifiersRegion);
				field.Parse();
				return;
			}

			throw new ParserException("error: class member expected", compilationUnit);
		}

		/// <summary>
		/// Every member registered here is added both to the type's InnerMembers and to the
		/// unit-wide TypeMembersTable.
		/// </summary>
		private static void RegisterMember(ICompilationUnit compilationUnit, IClassInterface type, IMember member)
		{
			type.InnerMembers.Add(member);
			compilationUnit.TypeMembersTable.Add(member);
		}

		#endregion
	}
}
