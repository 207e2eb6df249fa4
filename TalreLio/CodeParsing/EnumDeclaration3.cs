/*
 * Models an enum type and writes it out as reflection XML. The constructor records the same
 * position, namespace, modifier, parent, unit and attribute data as the delegate model, and it
 * sets the kind to Enum. The model also holds a collection of enum members and the region of the
 * integral type, which callers set through SetIntegralTypeRegion. WriteReflectionInfo writes the
 * topic, API and type elements and then the members. After that it hands over to the base class.
 */
using System;
using S = System.Xml.Serialization;
using System.Xml.Serialization;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;


using System.Xml;

namespace CodeParsing
{
	internal class EnumDeclaration3 : ClassModel, IEnum 
	{
        /// <summary>
        /// Stays null until SetIntegralTypeRegion is called; nothing in this class assigns it
        /// otherwise.
        /// </summary>
        protected IRegion integralRegion;

        /// <summary>
        /// Created at field initialization, so the base Members getter never returns null; the null
        /// check in WriteReflectionInfo only matters when an override of Members is used.
        /// </summary>
        protected EnumMemberCollection memberList = new EnumMemberCollection();

		#region Constructors
        
        public EnumDeclaration3(
			IRegion region,
			INamespaceDeclaration namespaceDeclaration,
			IType parent,
			ICompilationUnit compilationUnit,
			AttributeSectionCollection attributes,
			MemberModifiers modifiers,
			IRegion modifiersRegion
			)
		{
            // As for delegates, a type record is created only when SqlService.UseDB is on.
            if (SqlService.UseDB)
                DatabaseId = SqlService.CreateTypeRecord(String.Empty);

            CurrentDeclaration = new TypeDeclarationModel(compilationUnit, this);
            
			CurrentDeclaration.Region = region;
			CurrentDeclaration.NamespaceDeclaration = namespaceDeclaration;
			CurrentDeclaration.Modifiers = modifiers;			
			CurrentDeclaration.ModifiersRegion = modifiersRegion;
			
			ParentType = parent;
			
			Unit = compilationUnit;
			
			this.modifiers = modifiers;
			
			TypeKind = ClassType.Enum;
			
			// Empty attribute collections are neither stored nor reparented, so the field keeps
			// the base class value.
			if (attributes != null)
			{
				if (attributes.Count > 0)
				{
					this.attributeSections = attributes;
                    this.attributeSections.SetParent(this);
				}
			}			
		}		
		#endregion
        
        #region Properties
       
        public IRegion IntegralTypeRegion { get { return this.integralRegion; } }

        public void SetIntegralTypeRegion(IRegion region)
        {
            this.integralRegion = region;
        }
        
	    public virtual EnumMemberCollection Members { get { return this.memberList; } }
        
        #endregion
        #region Methods
        
        public override void WriteReflectionInfo(HelpFileNamingMethod method, System.Xml.XmlWriter writer, bool documentInheritedMembers)
        {
			writer.WriteAttributeString("id", this.ReflectionName);
			
			writer.WriteStartElement("topicdata");
            writer.WriteAttributeString("group", "api");
            writer.WriteEndElement();
            
            writer.WriteStartElement("apidata");
            // The name is written unchanged; unlike the delegate model, no arity suffix is
            // stripped.
            writer.WriteAttributeString("name", this.Name);
            writer.WriteAttributeString("group", "type");
            writer.WriteAttributeString("subgroup", "enumeration");
            writer.WriteEndElement();
            
            writer.WriteStartElement("typedata");
            writer.WriteAttributeString("visibility", ClassCore.GetAccessText(this.modifiers));
            // The sealed, layout and format values are fixed constants for every enum.
            writer.WriteAttributeString("sealed", "true");
            writer.WriteAttributeString("serializable", ReflectionMemberBase.HasNamedAttribute(this, "System.SerializableAttribute"));
            writer.WriteAttributeString("layout", "auto");
            writer.WriteAttributeString("format", "ansi");
            writer.WriteEndElement();
            
            if (this.Members != null)
            {
                // An enum with no members gets no elements element at all.
                if (this.Members.Count > 0)
                {
                    writer.WriteStartElement("elements");
                    this.Members.WriteReflectionInfo(writer); 
                    writer.WriteEndElement();
                }
            }
            
			// Base class output comes last, after the members.
			base.WriteReflectionInfo(method, writer, documentInheritedMembers);
        }
        
		#endregion
	}
}
