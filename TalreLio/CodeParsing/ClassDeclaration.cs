/*
 * Builds a class declaration by reading tokens from the parser unit into a ReflectedType. The
 * constructor seeds System.Object as the default base. ParseHeader reads attributes, modifiers and
 * the class name, then ends at a statement terminator. ParseBody registers CurrentDeclaration and
 * calls ParseClassMember for each member until the closing token pair. ParseClassMember reads a
 * member's attributes and modifiers, adjusts the access and Static flags, and hands the member to
 * a matching parser. All of these read and advance the shared Unit, so every Step changes what the
 * next check sees.
 */
using System;
using System.Collections.Generic;

using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
sealed class ClassDeclaration : ReflectedType
{
public ClassDeclaration(IRegion region, INamespaceDeclaration namespaceDeclaration, IType declaringType, ICompilationUnit compilationUnit, AttributeSectionCollection attributes, MemberModifiers modifiers, IRegion modifiersRegion) : base(region, namespaceDeclaration, declaringType, compilationUnit, attributes, modifiers, modifiersRegion)
{
	// System.Object goes into both CurrentDeclaration.BaseTypes and BaseTypeList, so each list
	// starts with it before any base clause is read.
	this.CurrentDeclaration.BaseTypes.Add(new TypeReference("System.Object"));
	this.BaseTypeList.Add(new TypeReference("System.Object"));
}
internal void ParseHeader()
{
	// Region and ModifiersRegion are set only while still null, so a value already held by
	// CurrentDeclaration is kept.
	if(this.CurrentDeclaration.Region == null)
	{
		this.CurrentDeclaration.Region = this.Unit.NextToken.Region;
	}
	if(this.Unit.NextToken.Equals(Token.OperatorCode18))
	{
		this.Attributes.AddRange(this.Unit.ParseAttributes(this));
	}
	MemberModifiers headerModifiers;
	// headerModifiers starts at zero, so CurrentDeclaration.Modifiers gains only the flags written
	// in this header, while the return value of ParseModifier is ORed into this.modifiers.
	headerModifiers = 0;
	if(this.CurrentDeclaration.ModifiersRegion == null)
	{
		this.CurrentDeclaration.ModifiersRegion = this.Unit.NextToken.Region;
	}
	this.modifiers |= this.Unit.ParseModifier(ref headerModifiers, this.CurrentDeclaration.ModifiersRegion);
	this.CurrentDeclaration.Modifiers |= headerModifiers;
	this.Unit.Step(Token.KeywordCode73);
	string name = string.Empty;
	int tokenType = this.Unit.NextToken.Type;
	// For token type 1 the name is the token's Value cast to string; any other token type uses its
	// OriginalValue text.
	if(tokenType == 1)
	{
		name = (string)this.Unit.NextToken.Value;
	}
	else
	{
		name = this.Unit.NextToken.OriginalValue;
	}
	this.FullyQualifiedName = this.Unit.PrepareTypeFullName(this,name);
	// The identifier takes the name token's region, so it must be created before the Step below
	// moves past that token.
	this.CurrentDeclaration.DeclarationIdentifier = IdentifierFactory.CreateIdentifier(name,this.Unit.NextToken.Region,this,IdentifierType.Class);
	this.Unit.Step();
	this.Unit.MatchStatementTerminator();
}
internal void ParseBody()
{
	this.Declarations.Add(this.CurrentDeclaration);
	while(true)
	{
		// The loop ends when KeywordCode41 is followed by KeywordCode73, or when the next token
		// has type 13; any other token starts a member.
		if(!this.Unit.NextToken.Equals(Token.KeywordCode41) || !this.Unit.LookUpToken(1).Equals(Token.KeywordCode73))
		{
			int tokenType = this.Unit.NextToken.Type;
			if(tokenType != 13)
			{
				this.ParseClassMember();
				continue;
			}
		}
		break;
	}
	this.Unit.Step(Token.KeywordCode41);
	this.Unit.Step(Token.KeywordCode73);
	// The end of CurrentDeclaration.Region is moved to the last consumed token, so the region
	// covers the whole class.
	this.Unit.CurrentToken.UpdateEndOfRegion(this.CurrentDeclaration.Region);
	this.Unit.MatchStatementTerminator();
}
private void ParseClassMember()
{
	IRegion startRegion = this.Unit.NextToken.Region;
	AttributeSectionCollection attributes = null;
	if(this.Unit.NextToken.Equals(Token.OperatorCode18))
	{
		attributes = this.Unit.ParseAttributes(this);
	}
	IRegion modifiersRegion = this.Unit.NextToken.Region;
	MemberModifiers declaredModifiers = this.Unit.ParseModifier(modifiersRegion);
	// declaredModifiers keeps the written flags plus a default Public and is passed to the
	// nested-type parser. memberModifiers also gains Static. For a member written with no
	// modifiers, hasNoAccessModifier becomes true and memberModifiers becomes Public | Static.
	MemberModifiers memberModifiers = declaredModifiers;
	bool hasNoAccessModifier = false;
	if((declaredModifiers & MemberModifiers.Public) != MemberModifiers.Public && (declaredModifiers & MemberModifiers.Internal) != MemberModifiers.Internal && (declaredModifiers & MemberModifiers.Protected) != MemberModifiers.Protected && (declaredModifiers & MemberModifiers.Private) != MemberModifiers.Private)
	{
		declaredModifiers |= MemberModifiers.Public;
	}
	if((memberModifiers & MemberModifiers.Public) != MemberModifiers.Public && (memberModifiers & MemberModifiers.Internal) != MemberModifiers.Internal && (memberModifiers & MemberModifiers.Protected) != MemberModifiers.Protected && (memberModifiers & MemberModifiers.Private) != MemberModifiers.Private)
	{
		hasNoAccessModifier = true;
		memberModifiers |= MemberModifiers.Public;
	}
	if((memberModifiers & MemberModifiers.Static) != MemberModifiers.Static)
	{
		memberModifiers |= MemberModifiers.Static;
	}
	MemberModifiers fieldModifiers = memberModifiers;
	if(MemberModifiers.Static == memberModifiers)
	{
		memberModifiers |= MemberModifiers.Public;
	}
	if(MemberModifiers.Static == fieldModifiers)
	{
		fieldModifiers |= MemberModifiers.Private;
	}
	// A VisualBasicParser unit may take the member as a nested type; when that call returns true,
	// the member is done.
	if(this.Unit is VisualBasicParser)
	{
		if((this.Unit as VisualBasicParser).ParseTypeDeclaration(this.CurrentDeclaration.NamespaceDeclaration,this,attributes,declaredModifiers,modifiersRegion,startRegion))
		{
			return;
		}
	}
	int tokenType = this.Unit.NextToken.Type;
	if(tokenType == 2)
	{
		int keyword = (int)this.Unit.NextToken.Value;
		int selector = keyword;
		switch(selector)
		{
			case 46:
				// Each member is added to its own list, to innerMemberCollection and to
				// Unit.TypeMembersTable before its parse call runs.
				PropertyMemberParser eventParser = new PropertyMemberParser(this.Unit,startRegion,this,attributes,memberModifiers,modifiersRegion,false);
				this.Events.Add(eventParser);
				this.innerMemberCollection.Add(eventParser);
				this.Unit.TypeMembersTable.Add(eventParser);
				eventParser.ParseMember();
				return;
			case 24:
				// Public was added earlier when hasNoAccessModifier is true, so the XOR clears it
				// before Private is set.
				if(hasNoAccessModifier)
				{
					memberModifiers ^= MemberModifiers.Public;
					memberModifiers |= MemberModifiers.Private;
				}
				FieldParser constantParser = new FieldParser(this.Unit,this,attributes,memberModifiers,modifiersRegion);
				this.Constants.Add(constantParser);
				this.innerMemberCollection.Add(constantParser);
				this.Unit.TypeMembersTable.Add(constantParser);
				constantParser.ParseConstants();
				return;
			case 31:
			case 52:
			case 116:
				// When KeywordCode79 follows one of these keywords, the member is parsed as a
				// constructor; otherwise it is parsed as a procedure.
				if(this.Unit.LookUpToken(1).Equals(Token.KeywordCode79))
				{
					ConstructorParser constructorParser = new ConstructorParser(startRegion,this,this.Unit,attributes,memberModifiers,modifiersRegion);
					this.Methods.Add(constructorParser);
					this.innerMemberCollection.Add(constructorParser);
					this.Unit.TypeMembersTable.Add(constructorParser);
					constructorParser.ParseConstructor();
					return;
				}
				else
				{
					ProcedureDeclaration procedure = new ProcedureDeclaration(this.Unit,startRegion,this,attributes,memberModifiers,modifiersRegion);
					// A non-partial procedure is registered before parsing. IsPartial is checked
					// again after parsing because the registration depends on that later value.
					bool registered = false;
					if(!procedure.IsPartial)
					{
						this.Methods.Add(procedure);
						this.innerMemberCollection.Add(procedure);
						this.Unit.TypeMembersTable.Add(procedure);
						registered = true;
					}
					procedure.ParseDeclaration(this.CurrentDeclaration.NamespaceDeclaration);
					if(procedure.IsPartial)
					{
						// A partial procedure with no Block goes only into
						// PartialMethodDeclarations.
						if(procedure.Block == null)
						{
							this.PartialMethodDeclarations.Add(procedure);
							return;
						}
					}
					// The registered flag stops a procedure that was added before parsing from
					// being added a second time.
					if(registered)
					{
						return;
					}
					this.Methods.Add(procedure);
					this.innerMemberCollection.Add(procedure);
					this.Unit.TypeMembersTable.Add(procedure);
					return;
				}
			case 96:
				PropertyMember2 property = new PropertyMember2(this.Unit,startRegion,this,attributes,memberModifiers,modifiersRegion);
				this.Properties.Add(property);
				this.innerMemberCollection.Add(property);
				this.Unit.TypeMembersTable.Add(property);
				property.ParseProperty();
				return;
			case 34:
				if(hasNoAccessModifier)
				{
					memberModifiers ^= MemberModifiers.Public;
					memberModifiers |= MemberModifiers.Private;
				}
				FieldDeclaration2 field = new FieldDeclaration2(this.Unit,startRegion,this,attributes,fieldModifiers,modifiersRegion);
				field.Parse();
				return;
			default:
				// A keyword that names a type is skipped.
				if(this.Unit.Analyzer.Keywords.IsType(keyword))
				{
					this.Unit.Step();
					return;
				}
				// Any other keyword that is not a type stops parsing with a ParserException.
				throw new ParserException("error: class member expected",this.Unit);
		}
	}
	if(this.Unit.NextToken.Equals(Token.CustomIdentifier))
	{
		// A CustomIdentifier token is consumed first, and the member is then parsed as an event
		// with the last constructor argument set to true.
		this.Unit.Step(Token.CustomIdentifier);
		PropertyMemberParser eventParser = new PropertyMemberParser(this.Unit,startRegion,this,attributes,memberModifiers,modifiersRegion,true);
		this.Events.Add(eventParser);
		this.innerMemberCollection.Add(eventParser);
		this.Unit.TypeMembersTable.Add(eventParser);
		eventParser.ParseMember();
		return;
	}
	int nextTokenType = this.Unit.NextToken.Type;
	if(nextTokenType == 1)
	{
		if(hasNoAccessModifier)
		{
			memberModifiers ^= MemberModifiers.Public;
			memberModifiers |= MemberModifiers.Private;
		}
		// Fields get fieldModifiers, the copy of memberModifiers taken after Static was added.
		FieldDeclaration2 field = new FieldDeclaration2(this.Unit,startRegion,this,attributes,fieldModifiers,modifiersRegion);
		field.Parse();
		return;
	}
	// Any token that matches none of the cases above raises the same "class member expected"
	// error.
	throw new ParserException("error: class member expected",this.Unit);
}
}
}
