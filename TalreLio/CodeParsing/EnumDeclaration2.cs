namespace CodeParsing
{
    using TalreLio.CodeObjectModel.Reflection;

/// <summary>
/// Represents a C# enum.
/// </summary>
internal sealed class EnumDeclaration2 : EnumDeclaration3
{
    /// <summary>
    /// Token kinds compared against Unit.NextToken.Type; an identifier yields its parsed Value, any
    /// other kind falls back to OriginalValue.
    /// </summary>
    private const int IdentifierTokenKind = 1;
    private const int EndOfFileTokenKind = 15;

    /// <summary>
    /// Without an explicit base clause the members get System.Int32, the C# default; ParseBody
    /// replaces this only when a colon-style base token follows the name.
    /// </summary>
    private IReturnType returnType = new ReturnTypeParser("System.Int32");

    #region Constructors and Finalizer

    /// <summary>
    /// Initializes a new instance of the <see cref="EnumDeclaration2 "/> class.
    /// </summary>
    /// <param name="region">
    /// The region which the declaration of the new <see cref="EnumDeclaration2 "/> instance
    /// covers in the source code.
    /// </param>
    /// <param name="nameSpaceDeclaration">
    /// The namespace where the declaration of the new <see cref="EnumDeclaration2 "/> instance
    /// is located in the source code.
    /// </param>
    /// <param name="declaringType">
    /// The parent type of the new <see cref="EnumDeclaration2 "/> instance or <c>null</c> if the
    /// new instance is a top-level type.
    /// </param>
    /// <param name="compilationUnit">
    /// The <see cref="ICompilationUnit"/> instance containing information about the source compilation
    /// unit from which this instance was created.
    /// </param>
    /// <param name="attributes">
    /// A collection of <see cref="AttributeSection"/> instances representing all
    /// <see cref="System.Attribute"/> sections that apply to the new <see cref="EnumDeclaration2 "/> instance
    /// or <c>null</c>, if no <see cref="System.Attribute"/> sections are applied to the type.
    /// </param>
    /// <param name="modifiers">
    /// A combination of <see cref="MemberModifiers"/> values representing all
    /// modifiers that apply to the new <see cref="EnumDeclaration2 "/> instance.
    /// </param>
    /// <param name="modifiersRegion">
    /// The region covered by the modifer keywords that apply to the new
    /// <see cref="EnumDeclaration2 "/> instance in the source code.
    /// </param>
    public EnumDeclaration2(IRegion region, INamespaceDeclaration nameSpaceDeclaration,
        IType declaringType, ICompilationUnit compilationUnit, AttributeSectionCollection attributes,
        MemberModifiers modifiers, IRegion modifiersRegion)
        : base(region, nameSpaceDeclaration, declaringType, compilationUnit, attributes,
        modifiers, modifiersRegion)
    {
        // System.Enum is recorded both on the declaration model and in BaseTypeList, so either
        // lookup path sees the enum's base type.
        CurrentDeclaration.BaseTypes.Add(new ReturnTypeParser("System.Enum"));
        BaseTypeList.Add(new ReturnTypeParser("System.Enum"));
    }

    #endregion

    /// <summary>
    /// Gets the kind of this type.
    /// </summary>
    public override ClassType ClassType
    {
        get
        {
            return ClassType.Enum;
        }
    }

    #region Protected Method Overrides

    /// <summary>
    /// Parses the enum declaration header.
    /// </summary>
    internal void ParseHeader()
    {
        // Attribute sections are parsed only when the next token opens one; an empty or null
        // result leaves Attributes untouched.
        if (Unit.NextToken.Equals(Token2.Punctuation4))
        {
            AttributeSectionCollection attributeSections =
                Unit.ParseAttributes(this);

            //Sets the attributes of the declaration if they are exist
            if (attributeSections != null)
            {
                if (attributeSections.Count > 0)
                {
                    Attributes.AddRange(attributeSections);
                }
            }
        }

        MemberModifiers modifier = MemberModifiers.None;

        // A region passed to the constructor is kept; otherwise the modifiers are taken to start
        // at the current token.
        if (CurrentDeclaration.ModifiersRegion == null)
        {
            CurrentDeclaration.ModifiersRegion = Unit.NextToken.Region;
        }

        Modifiers |= Unit.ParseModifier(ref modifier, CurrentDeclaration.ModifiersRegion);
        CurrentDeclaration.Modifiers |= modifier;

        // Consumes the enum keyword, so the next token is the type name.
        Unit.Step(Token2.Keyword37);

        // Captured before stepping so the identifier region points at the name token itself.
        IRegion start = Unit.NextToken.Region;

        string name = string.Empty;

        int y = Unit.NextToken.Type;
        if (y == IdentifierTokenKind)
        {
            name = (string)Unit.NextToken.Value;
        }
        else
        {
            name = Unit.NextToken.OriginalValue;
        }

        // The full name must exist before ParseBody, because every member's name is built from it.
        this.FullyQualifiedName = Unit.PrepareTypeFullName(this, name);

        CurrentDeclaration.DeclarationIdentifier = IdentifierFactory.CreateIdentifier(
           name, start, this, IdentifierType.Type);
       
        Unit.Step(); //Parses identifier, but does not set the identifier
    }

    /// <summary>
    /// Parses the underlying type and the body of the enum.
    /// </summary>
    internal void ParseBody()
    {
        // The declaration is registered before the body is parsed, so it is listed even if member
        // parsing stops early.
        Declarations.Add(CurrentDeclaration);

        //Parses the underlying type of the enum if it is specified
        if (Unit.NextToken.Equals(Token2.Punctuation8))
        {
            Unit.Step(Token2.Punctuation8);

            integralRegion = Unit.NextToken.Region;

            returnType = new ReturnTypeParser();

            ((ReturnTypeParser)returnType).ParseTypeName(Unit, false, true);
        }

        // Step with an expected token; the opening brace must follow the name or the underlying
        // type.
        Unit.Step(Token2.Punctuation0); //Makes a step inside the enum body.

        ParseMembersDeclarations();

        // The enum's region end is set from the closing brace before that brace is consumed.
        Unit.NextToken.UpdateEndOfRegion(CurrentDeclaration.Region);

        Unit.Step(Token2.Punctuation1); //Parses the closing brace of the enum body.

        // A trailing semicolon after the enum body is optional and is consumed only when present.
        if (Unit.NextToken.Equals(Token2.Punctuation9))
        {
            Unit.Step(Token2.Punctuation9);
        }
    }

    /// <summary>
    /// Parses the members of the enum.
    /// </summary>
    private void ParseMembersDeclarations()
    {
        // Stops at the closing brace or end of file, so an unterminated body cannot loop forever.
        while (Unit.NextToken.Type != EndOfFileTokenKind &&
            !Unit.NextToken.Equals(Token2.Punctuation1))
        {
            AttributeSectionCollection attributeSections = null;
            if (Unit.NextToken.Equals(Token2.Punctuation4))
            {
                attributeSections =
                    Unit.ParseAttributes(this);
            }

            IRegion region = Unit.NextToken.Region;

            string name = Unit.NextToken.Value.ToString();

            // Each member carries the enum's underlying type, so ParseBody must set returnType
            // before this runs.
            IEnumMember enumMember = new EnumMemberDoc(
                Unit, region,
                this, attributeSections,
                this.FullyQualifiedName + "." + name,
                  this.returnType);

            enumMember.DeclarationIdentifier =
                IdentifierFactory.CreateIdentifier(
                    name, region.Clone(), enumMember, IdentifierType.Type);

            this.memberList.Add(enumMember);

            Unit.TypeMembersTable.Add(enumMember);

            // Consumes the member name; the value is read only when an assignment operator
            // follows.
            Unit.Step(IdentifierTokenKind);
            if (Unit.NextToken.Equals(Token2.Operator10))
            {
                Unit.Step(Token2.Operator10);
                ExpressionNode3 exp = new ExpressionNode3(Unit, enumMember);
                exp.ParseBlock();

                enumMember.InitExpression = exp;
            }

            //Updates the end of the enum member's region.
            Unit.CurrentToken.UpdateEndOfRegion(enumMember.Region);

            // A comma is optional, which also accepts a trailing comma before the closing brace.
            if (Unit.NextToken.Equals(Token2.Punctuation7))
            {
                Unit.Step(Token2.Punctuation7);
            }
        }
    }
    #endregion
}
}
