/*
 * Describes a parsed class and writes its help-topic reflection data as XML. The constructor fills
 * a TypeDeclarationModel with the region, namespace, modifiers and modifiers region. It also
 * stores the base type, compilation unit and modifiers on the class itself, and keeps attribute
 * sections only when there are any. WriteReflectionInfo writes the class's own API topic, and
 * WriteMembersReflectionInfo writes its member-list topic. Both write an id attribute first, so
 * the caller must already have an element open on the writer. Each then adds topicdata, apidata,
 * typedata and optional templates elements before handing over to the base class.
 */
using System;
using System.Xml;
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
    internal class ClassHelpTopic 
        : ClassModelBase
        , TalreLio.CodeObjectModel.Reflection.IClass
        , TalreLio.CodeObjectModel.Reflection.IClassInterface
        , TalreLio.CodeObjectModel.Reflection.IClassBase
        , TalreLio.CodeObjectModel.Reflection.IDecoration
        , System.IComparable
        , TalreLio.CodeObjectModel.Reflection.IType
        , TalreLio.CodeObjectModel.Reflection.IClassContent
        , TalreLio.CodeObjectModel.Reflection.ITypeParameters
    {
        #region Constructors and Destructors
        /// <summary>
        /// Initializes a new instance of the <see cref="ClassHelpTopic" /> class.
        /// </summary>
        public ClassHelpTopic
			(
			TalreLio.CodeObjectModel.Reflection.IRegion	region,
			TalreLio.CodeObjectModel.Reflection.INamespaceDeclaration	namespaceDeclaration,
			TalreLio.CodeObjectModel.Reflection.IType	baseType,
			TalreLio.CodeObjectModel.Reflection.ICompilationUnit	compilationUnit,
			TalreLio.CodeObjectModel.Reflection.AttributeSectionCollection attributes, 
            TalreLio.CodeObjectModel.Reflection.MemberModifiers modifiers,
			TalreLio.CodeObjectModel.Reflection.IRegion	modifiersRegion
		)
        {
            // Only when database use is switched on is a type record created, with an empty name,
            // and its id kept; otherwise DatabaseId is left untouched.
            if (TalreLio.Core.Services.SqlService.UseDB)
            {
                DatabaseId = TalreLio.Core.Services.SqlService.CreateTypeRecord(string.Empty); 
            }

            // The declaration model must exist before the next assignments, which all write into
            // it; this instance is passed in alongside the compilation unit.
            CurrentDeclaration = new TypeDeclarationModel(compilationUnit, this);

            // Set the region.
            CurrentDeclaration.Region
			= region;
            
            CurrentDeclaration.NamespaceDeclaration
			= namespaceDeclaration;
            
            CurrentDeclaration.Modifiers
			= modifiers;
            
            CurrentDeclaration.ModifiersRegion
			= modifiersRegion;
            
            ParentType = baseType;

			Unit = compilationUnit;

			// Modifiers are kept on the class as well as on the declaration, because the
			// visibility written in both reflection methods is read from this class-level value.
			Modifiers = modifiers;

			// Set this class type:
			TypeKind = TalreLio.CodeObjectModel.Reflection.ClassType.Class;

			// A null or empty collection leaves attributeSections unset; only a non-empty
			// collection is kept and re-parented to this class through SetParent.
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

		#region Member Methods

		/// <summary>
		/// Does nothing here; being virtual, derived classes can supply their own setup.
		/// </summary>
		public virtual void Initialize()
		{
		}

		public override void WriteReflectionInfo(TalreLio.CodeObjectModel.Reflection.HelpFileNamingMethod method, System.Xml.XmlWriter writer,
                                                 bool documentInheritedMembers)
		{
            // ID
            writer.WriteAttributeString("id", ReflectionName);
            writer.WriteStartElement("topicdata");
            writer.WriteAttributeString("group", "api");
            // allMembersTopicId is written only when the class has at least one inner member; for
            // a ReflectionName of X it is AllMembers.X.
            if (InnerMembers != null)
            {
                if (InnerMembers.Count > 0)
                {
                    writer.WriteAttributeString("allMembersTopicId", "AllMembers." + ReflectionName);
                }
            }
            writer.WriteEndElement();
            writer.WriteStartElement("apidata");

            // Name
            if (Name.IndexOf('`') > 0)
            {
                // The generic arity suffix is cut off, so List`1 is written as List; a name with
                // no backtick, or one starting with a backtick, is written whole.
                writer.WriteAttributeString("name", Name.Substring(0, Name.IndexOf('`')));
            }
            else
            {
                writer.WriteAttributeString("name", Name);
            }

            // Group
            writer.WriteAttributeString("group", "type");

            // Subgroup
            writer.WriteAttributeString("subgroup", "class");
            writer.WriteEndElement();
            writer.WriteStartElement("typedata");

            // Visibiility
            writer.WriteAttributeString("visibility", ClassCore.GetAccessText(Modifiers));

			// Abstract
            if (IsAbstract || IsStatic)
			{
				// A static class is written with both abstract and sealed set to true, even when
				// it is not declared abstract or sealed.
				writer.WriteAttributeString("abstract", "true");
			}

			// Sealed
            if (IsSealed || IsStatic)
			{
				writer.WriteAttributeString("sealed", "true");
			}

			// Serializable
            writer.WriteAttributeString("serializable", ReflectionMemberBase.HasNamedAttribute(this, "System.SerializableAttribute"));

			// Layout
			writer.WriteAttributeString("layout", "auto");

			// Format
			writer.WriteAttributeString("format", "ansi");
            // Layout and format are fixed values that do not depend on the class; this closes
            // typedata.
            writer.WriteEndElement();

			// Only an instance of ClassDeclaration2 counts as an interface here, and this flag is
			// passed to the base-class update below.
			bool isTypeInterface = (this is ClassDeclaration2);
			
			// Words for the basetype and interfaces.
			TalreLio.CodeObjectModel.Reflection.IParserService parserService =
			(
				TalreLio.CodeObjectModel.Reflection.IParserService
			)
			TalreLio
			.Core
			.Services
			.ServiceManager
			.Services
			.GetService
			(
				typeof(TalreLio.CodeObjectModel.Reflection.IParserService)
			);
			// The parser service comes from the service manager and is called before BaseClasses
			// is read, so the base types written next follow that update.
			parserService.UpdateBaseClasses(this, isTypeInterface);

			// Base Type.
            if (BaseClasses != null)
            {
                // Base classes are written only when BaseClasses is non-null; the final false
                // argument is passed through unchanged.
                BaseClasses.WriteReflectionInfo(writer, this, this.BaseTypes, false);
            }

            // Type Parameters.
            if (TypeParameters != null)
            {
                if (TypeParameters.Count > 0)
                {
                    // The templates element is emitted only when there is at least one type
                    // parameter, so non-generic classes get none.
                    writer.WriteStartElement("templates");
                    TypeParameters.WriteReflectionInfo(method, writer, false);
                    writer.WriteEndElement();
                }
            }
            
            // The base implementation runs last, after the typedata and templates elements are
            // closed.
            base.WriteReflectionInfo(method, writer, documentInheritedMembers);
		}

		/// <summary>
		/// The id is the prefix plus ReflectionName; with a prefix of AllMembers. it matches the
		/// allMembersTopicId written by WriteReflectionInfo.
		/// </summary>
		public override void WriteMembersReflectionInfo(
			TalreLio.CodeObjectModel.Reflection.HelpFileNamingMethod	method, 
			System.Xml.XmlWriter			writer, 
			string							prefix, 
			string							subgroup, 
			TalreLio.CodeObjectModel.Reflection.MemberCollection members, 
			TalreLio.CodeObjectModel.Reflection.MemberCollection inheritedMembers,
			bool							documentInheritedMembers)
		{
			// ID
			writer.WriteAttributeString("id", prefix + this.ReflectionName);
			// Unlike the class topic, this topicdata carries the short name, the list group, the
			// caller's subgroup and a typeTopicId pointing back to the class topic.
			writer.WriteStartElement("topicdata");

			// Name
            if (Name.IndexOf('`') > 0)
            {
                writer.WriteAttributeString("name", Name.Substring(0, Name.IndexOf('`')));
            }
            else
            {
                writer.WriteAttributeString("name", Name);
            }

			// Group
			writer.WriteAttributeString("group", "list");

			// Subgroup
			writer.WriteAttributeString("subgroup", subgroup);

			// Type parent ID
			writer.WriteAttributeString("typeTopicId", this.ReflectionName);
			writer.WriteEndElement();
			writer.WriteStartElement("apidata");

			// Name
            if (Name.IndexOf('`') > 0)
            {
                writer.WriteAttributeString("name", Name.Substring(0, Name.IndexOf('`')));
			}
			else
			{
                writer.WriteAttributeString("name", Name);
			}

			// Group
			writer.WriteAttributeString("group", "type");

			// Subgroup
			writer.WriteAttributeString("subgroup", "class");
			writer.WriteEndElement();
			writer.WriteStartElement("typedata");

			// Visibiility
            writer.WriteAttributeString("visibility", ClassCore.GetAccessText(Modifiers));

			// Abstract
            if (IsAbstract || IsStatic)
			{
				writer.WriteAttributeString("abstract", "true");
			}

			// Sealed
            if (IsSealed || IsStatic)
			{
				writer.WriteAttributeString("sealed", "true");
			}

			// Serializable
            writer.WriteAttributeString("serializable", ReflectionMemberBase.HasNamedAttribute(this, "System.SerializableAttribute"));

			// Layout
			writer.WriteAttributeString("layout", "auto");

			// Format
			writer.WriteAttributeString("format", "ansi");
			// The typedata content matches WriteReflectionInfo, including abstract and sealed
			// being forced on for static classes.
			writer.WriteEndElement();

			// Type Parameters.
            if (TypeParameters != null)
            {
                if (TypeParameters.Count > 0)
                {
                    writer.WriteStartElement("templates");
                    TypeParameters.WriteReflectionInfo(method, writer, false);
                    writer.WriteEndElement();
                }
            }

			// Base method implemetation
			base.WriteMembersReflectionInfo(method, writer, prefix, subgroup, members, inheritedMembers, documentInheritedMembers);
		}


		#endregion

    }
}
