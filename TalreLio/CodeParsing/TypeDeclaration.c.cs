/*
 * Models a reflected module-kind type parsed from source and writes its reflection data as XML.
 * The constructor creates a database type record when SqlService.UseDB is set. It then builds a
 * TypeDeclarationModel holding the region, namespace, modifiers and modifiers region, and keeps
 * attribute sections only when there are some. Both writers put an id attribute on the element the
 * caller has already opened, then write topicdata, apidata and typedata child elements, and
 * finally hand over to the base class.
 */
using System;
using System.Xml;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
	internal abstract class ReflectedType : ClassModelBase, IModule, IClassInterface, IClassBase, IDecoration, IComparable, IType, IClassContent, ITypeParameters
	{
		public ReflectedType(IRegion region, INamespaceDeclaration namespaceDeclaration, IType parentType, ICompilationUnit compilationUnit, AttributeSectionCollection attributes, MemberModifiers modifiers, IRegion modifiersRegion)
		{
			if (SqlService.UseDB)
			{
				DatabaseId = SqlService.CreateTypeRecord(string.Empty);
			}
			CurrentDeclaration = (new TypeDeclarationModel(compilationUnit, this));
			CurrentDeclaration.Region = region;
			CurrentDeclaration.NamespaceDeclaration = namespaceDeclaration;
			CurrentDeclaration.Modifiers = modifiers;
			CurrentDeclaration.ModifiersRegion = modifiersRegion;
			
			ParentType = parentType;
			Unit = compilationUnit;
			Modifiers = modifiers;
			// TypeKind is fixed to Module, whatever modifiers are passed in.
			TypeKind = ClassType.Module;
			
			// A null or empty collection leaves attributeSections untouched, and SetParent runs
			// only on a collection that is kept.
			if (attributes != null)
			{
				if (attributes.Count > 0)
				{
					this.attributeSections = attributes;
					this.attributeSections.SetParent(this);
				}
			}
		}
		#region WriteReflectionInfo

		/// <summary>
		/// Writes the topicdata, apidata and typedata sections in that order, each closed by
		/// WriteEndElement before the next opens, then appends the base class output.
		/// </summary>
		public override void WriteReflectionInfo(HelpFileNamingMethod method, XmlWriter writer, Boolean documentInheritedMembers)
		{
			// This must precede the first WriteStartElement, because XmlWriter accepts attributes
			// on the open element only before any child content is written.
			writer.WriteAttributeString("id", ReflectionName);
			writer.WriteStartElement("topicdata");
			writer.WriteAttributeString("group", "api");
			// Written only when InnerMembers is non-null and non-empty; for a ReflectionName of X,
			// the value is AllMembers.X.
			if ( InnerMembers != null)
			{
				if (InnerMembers.Count > 0)
				{
				
					writer.WriteAttributeString("allMembersTopicId", string.Concat("AllMembers.", ReflectionName));
				}
			}
			writer.WriteEndElement();
			
			writer.WriteStartElement("apidata");
			// Cuts the name at its first backtick, so Foo`1 gives Foo. With no backtick, IndexOf
			// is -1, and a backtick at index 0 also fails the 0 < test, so in both cases the full
			// name is kept.
			writer.WriteAttributeString("name", 0 < Name.IndexOf('`') ? Name.Substring(0, Name.IndexOf('`')) : Name);
			writer.WriteAttributeString("group", "type");
			writer.WriteAttributeString("subgroup", "class");
				
			writer.WriteEndElement();

			writer.WriteStartElement("typedata");
			writer.WriteAttributeString("visibility", ClassCore.GetAccessText(Modifiers));
			writer.WriteAttributeString("serializable", ReflectionMemberBase.HasNamedAttribute(this, "System.SerializableAttribute"));
			// Abstract and sealed are always written as true for this type kind, regardless of
			// Modifiers.
			writer.WriteAttributeString("abstract", "true");
			writer.WriteAttributeString("sealed", "true");
			writer.WriteAttributeString("layout", "auto");
			writer.WriteAttributeString("format", "ansi");
			
			writer.WriteEndElement();
			base.WriteReflectionInfo(method, writer, documentInheritedMembers);	
		}

		
		public override void WriteMembersReflectionInfo(HelpFileNamingMethod method, XmlWriter writer, string prefix, string subgroup, MemberCollection members, MemberCollection inheritedMembers, Boolean documentInheritedMembers)
		{
			// The prefix keeps this list topic's id apart from the type topic's id, and
			// typeTopicId below points back to the type topic.
			writer.WriteAttributeString("id", string.Concat(prefix, ReflectionName));
			writer.WriteStartElement("topicdata");
			// The name is trimmed at the first backtick, as in WriteReflectionInfo.
			writer.WriteAttributeString("name", 0 < Name.IndexOf('`') ? Name.Substring(0, Name.IndexOf('`')) : Name);
			writer.WriteAttributeString("group", "list");
			writer.WriteAttributeString("subgroup", subgroup);
			writer.WriteAttributeString("typeTopicId", ReflectionName);
			writer.WriteEndElement();
			
			
			writer.WriteStartElement("apidata");
			writer.WriteAttributeString("name", 0 < Name.IndexOf('`') ? Name.Substring(0, Name.IndexOf('`')) : Name);
			writer.WriteAttributeString("group", "type");
			writer.WriteAttributeString("subgroup", "class");
			writer.WriteEndElement();
			
			writer.WriteStartElement("typedata");
			writer.WriteAttributeString("visibility", ClassCore.GetAccessText(Modifiers));
			writer.WriteAttributeString("serializable", ReflectionMemberBase.HasNamedAttribute(this, "System.SerializableAttribute"));
			// Uses the same fixed typedata values as WriteReflectionInfo, abstract and sealed
			// included.
			writer.WriteAttributeString("abstract", "true");
			writer.WriteAttributeString("sealed", "true");
			writer.WriteAttributeString("layout", "auto");
			writer.WriteAttributeString("format", "ansi");
			writer.WriteEndElement();
			// The member collections are passed through unchanged; this method writes only the
			// three header elements itself.
			base.WriteMembersReflectionInfo(method, writer, prefix, subgroup, members, inheritedMembers, documentInheritedMembers);
		}

		#endregion
	}
}
