namespace CodeParsing
{
    using System;
    using System.Xml;

    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core.Services;

/// <summary>
/// Represents a C# interface.
/// </summary>
internal class InterfaceDeclaration2 : ClassModelBase, IInterface, IClassInterface, IClassBase,
    IDecoration, IComparable, IType, IClassContent, ITypeParameters
{
    #region Constructors and Finalizer

    /// <summary>
    /// Initializes a new instance of the <see cref="InterfaceDeclaration2 "/> class.
    /// </summary>
    /// <param name="region">
    /// The region which the declaration of the new <see cref="InterfaceDeclaration2 "/> instance covers
    /// in the source code.
    /// </param>
    /// <param name="nameSpaceDeclaration">
    /// The namespace where the declaration of the new <see cref="InterfaceDeclaration2 "/> instance
    /// is located in the source code.
    /// </param>
    /// <param name="declaringType">
    /// The parent type of the new <see cref="InterfaceDeclaration2 "/> instance or <c>null</c> if the
    /// new instance is a top-level type.
    /// </param>
    /// <param name="compilationUnit">
    /// The <see cref="ICompilationUnit"/> instance containing information about the source compilation
    /// unit from which this instance was created.
    /// </param>
    /// <param name="attributes">
    /// A collection of <see cref="AttributeSection"/> instances representing all
    /// <see cref="Attribute"/> sections that apply to the new <see cref="InterfaceDeclaration2 "/> instance
    /// or <c>null</c>, if no <see cref="Attribute"/> sections are applied to the type.
    /// </param>
    /// <param name="modifiers">
    /// A combination of <see cref="MemberModifiers"/> values representing all
    /// modifiers that apply to the new <see cref="InterfaceDeclaration2 "/> instance.
    /// </param>
    /// <param name="modifiersRegion">
    /// The region covered by the modifer keywords that apply to the new
    /// <see cref="InterfaceDeclaration2 "/> instance in the source code.
    /// </param>
    public InterfaceDeclaration2(IRegion region, INamespaceDeclaration nameSpaceDeclaration,
        IType declaringType, ICompilationUnit compilationUnit, AttributeSectionCollection attributes,
        MemberModifiers modifiers, IRegion modifiersRegion)
    {
        // A database record is created only when the service is enabled; otherwise DatabaseId
        // keeps its default.
        if (SqlService.UseDB)
        {
            DatabaseId = SqlService.CreateTypeRecord(string.Empty);
        }

        CurrentDeclaration = new TypeDeclarationModel(compilationUnit, this);
        CurrentDeclaration.Region = region;
        CurrentDeclaration.NamespaceDeclaration = nameSpaceDeclaration;
        CurrentDeclaration.Modifiers = modifiers;
        CurrentDeclaration.ModifiersRegion = modifiersRegion;
        ParentType = declaringType;
        Unit = compilationUnit;
        
        // ModifierFlags mirrors the modifiers so visibility text in the reflection output comes
        // from the same value.
        this.modifiers = modifiers;
        
        TypeKind = ClassType.Interface;
        
        // An empty collection is treated like null: no attribute list is stored and no parent is
        // set.
        if (attributes != null)
        {
            if (attributes.Count > 0)
            {
                attributeSections = attributes;
                attributeSections.SetParent(this);
            }
        }
    }

    #endregion
    #region Public Methods

    /// <summary>
    /// Create Reflection XML info for this interface.
    /// </summary>
    /// <param name="writer">XmlWriter which should create the XML.</param>
    public override void WriteReflectionInfo(HelpFileNamingMethod method, XmlWriter writer, bool documentInheritedMembers)
    {

        // Writes onto the element the caller has already opened; this method never opens or closes
        // the api element itself.
        writer.WriteAttributeString("id", this.ReflectionName);

        writer.WriteStartElement("topicdata");

        writer.WriteAttributeString("group", "api");
        // The all-members topic link appears only when there are inner members, so no empty list
        // topic is referenced.
        if ((this.InnerMembers != null))
        {
            if ((this.InnerMembers.Count > 0))
            {
                writer.WriteAttributeString("allMembersTopicId", ("AllMembers." + this.ReflectionName));
            }
        }

        writer.WriteEndElement();

        writer.WriteStartElement("apidata");
        // Generic names are cut at the backtick; for example "IList`1" becomes "IList". An index
        // of 0 or -1 keeps the whole name.
        writer.WriteAttributeString("name", ((this.Name.IndexOf('`') <= 0)
                        ? this.Name
                        : this.Name.Substring(0, this.Name.IndexOf('`'))));

        writer.WriteAttributeString("group", "type");

        writer.WriteAttributeString("subgroup", "interface");

        writer.WriteEndElement();

        writer.WriteStartElement("typedata");

        writer.WriteAttributeString("visibility", ClassCore.GetAccessText(this.modifiers));

        // Interfaces are always written as abstract, non-serializable, auto layout and ANSI
        // format, whatever the parsed modifiers say.
        writer.WriteAttributeString("abstract", "true");

        writer.WriteAttributeString("serializable", "false");

        writer.WriteAttributeString("layout", "auto");

        writer.WriteAttributeString("format", "ansi");

        writer.WriteEndElement();

        // Base classes are refreshed by the parser service just before they are written, so the
        // reflection data reflects the current resolution.
        bool isInterface = this is InterfaceDeclaration;

        ((IParserService)ServiceManager.Services.GetService(typeof(IParserService))).
            UpdateBaseClasses(this, isInterface);

        if ((this.BaseClasses != null))
        {
            this.BaseClasses.WriteReflectionInfo(writer, this, this.BaseTypes, true);
        }

        if ((this.TypeParameters != null))
        {
            if ((this.TypeParameters.Count > 0))
            {
                // The templates element is written only for a non-empty type parameter list, so
                // non-generic interfaces get no empty element.
                writer.WriteStartElement("templates");
                this.TypeParameters.WriteReflectionInfo(method, writer, false);
                writer.WriteEndElement();
            }
        }

        // The base writer runs last so member data follows the type-level elements.
        base.WriteReflectionInfo(method, writer, documentInheritedMembers);
    }

    /// <summary>
    /// Create Reflection XML info for some of the class members.
    /// </summary>
    /// <param name="writer">XmlWriter which should create the XML.</param>
    /// <param name="prefix">Class reflection XML path.</param>
    /// <param name="subgroup">Class reflection XML primary subgroup.</param>
    /// <param name="members">
    /// A <see cref="MemberCollection"/> of members which should be documented.
    /// </param>
    /// <param name="inheritedMembers">
    /// A <see cref="MemberCollection"/> containing all inherited members from all
    /// the base classes.
    /// </param>
    public override void WriteMembersReflectionInfo(HelpFileNamingMethod method, XmlWriter writer,
        string prefix, string subgroup, MemberCollection members, MemberCollection inheritedMembers,
        bool documentInheritedMembers)
    {
        // The prefix keeps list topic ids distinct from the type topic id, which typeTopicId links
        // back to.
        writer.WriteAttributeString("id", prefix + this.ReflectionName);

        writer.WriteStartElement("topicdata");
        writer.WriteAttributeString("name", ((this.Name.IndexOf('`') <= 0) ? this.Name :
            this.Name.Substring(0, this.Name.IndexOf('`'))));
        writer.WriteAttributeString("group", "list");
        writer.WriteAttributeString("subgroup", subgroup);
        writer.WriteAttributeString("typeTopicId", this.ReflectionName);
        writer.WriteEndElement();

        writer.WriteStartElement("apidata");
        writer.WriteAttributeString("name", ((this.Name.IndexOf('`') <= 0) ? this.Name :
            this.Name.Substring(0, this.Name.IndexOf('`'))));

        writer.WriteAttributeString("group", "type");

        writer.WriteAttributeString("subgroup", "interface");

        writer.WriteEndElement();

        writer.WriteStartElement("typedata");

        writer.WriteAttributeString("visibility", ClassCore.GetAccessText(this.modifiers));

        writer.WriteAttributeString("abstract", "true");

        writer.WriteAttributeString("serializable", "false");

        writer.WriteAttributeString("layout", "auto");

        writer.WriteAttributeString("format", "ansi");

        writer.WriteEndElement();

        base.WriteMembersReflectionInfo(method, writer, prefix, subgroup, members,
            inheritedMembers, documentInheritedMembers);
    }

    #endregion
}
}
