/*
 * Writes reflection-style XML describing a namespace or a type (class, interface, struct,
 * delegate, enum) taken from the Visual Studio code model. The caller must already have an open
 * element on the XmlWriter. Each method adds an "id" attribute to that element, then writes
 * topicdata, apidata and, for types, typedata children. Namespaces list their members. Types add
 * ancestors, a return type or enum members, and then file-name data through
 * GenerateReflectionFileXML. None of the methods closes the caller's element.
 */
namespace DocComments
{
	#region Using Directives

	using System;
	using System.IO;
	using System.Xml;
	using System.Globalization;
	using EnvDTE;
	using EnvDTE80;
	using TalreLio.GhostDoc;
	using TalreLio.Core.Utils;
	using TalreLio.CodeObjectModel.Reflection;

	#endregion

	internal static partial class TopicWriter
	{
		#region Namespace

		/// <summary>
		/// Lists every member of the namespace as a type reference and picks the topic file name
		/// from the naming method and the resulting path length.
		/// </summary>
		internal static void WriteNamespaceTopic(HelpFileNamingMethod namingMethod, CodeNamespace item,
			XmlWriter xmlWriter, CodeLanguage language) {
			// Attributes can only be written while the caller's start tag is still open, so the id
			// has to come before the first child element.
			xmlWriter.WriteAttributeString("id", BuildNamespaceReflectionName(item, language));

			xmlWriter.WriteStartElement("topicdata");
			xmlWriter.WriteAttributeString("group", "api");
			{
				xmlWriter.WriteEndElement();
			}

			xmlWriter.WriteStartElement("apidata");
			// Converts code-model scope separators to dots, so "A::B" is written as "A.B".
			xmlWriter.WriteAttributeString("name", item.FullName.Replace("::", "."));
			xmlWriter.WriteAttributeString("group", "namespace");
			{
				xmlWriter.WriteEndElement();
			}

			xmlWriter.WriteStartElement("elements");
			// Every member is written with a "T:" prefix. Only CodeClass2 members have their
			// generic parameters stripped, so other kinds keep any angle-bracket text.
			foreach(CodeElement element in item.Members) {
				xmlWriter.WriteStartElement("element");
				string documentationId = element.FullName.Replace("::", ".");
				
				if(element is CodeClass2) {
					int typeParametersStart = documentationId.IndexOf('<');
					
					// Requiring an index above zero leaves a name that starts with '<' unchanged.
					// "N.List<T>" becomes "N.List".
					if(typeParametersStart > 0) {
						documentationId = documentationId.Substring(0, typeParametersStart);
					}
				}
					
				xmlWriter.WriteAttributeString("api", "T:" + documentationId);
				xmlWriter.WriteEndElement();
			}

			xmlWriter.WriteEndElement();

			xmlWriter.WriteStartElement("file");

			if(namingMethod == HelpFileNamingMethod.MemberName) {
				// This path is built only to measure its length. It is never opened or written.
				string topicFile = Path.Combine(Path.GetTempPath(),
					string.Format(CultureInfo.InvariantCulture, @"TalreLio.GhostDoc`XX\html\{0}.htm",
					ReflectionUtility.GetReflectionFileName(item.FullName)));
			
				// Paths of 260 characters or more, the classic Windows path limit, fall back to a
				// name built from the full name's hash.
				if(topicFile.Length >= 260) {
					int nameHash = Math.Abs(item.FullName.GetHashCode());
					xmlWriter.WriteAttributeString("name",
						ReflectionUtility.GetReflectionFileName(nameHash.ToString(CultureInfo.InvariantCulture)));
				} else {
					xmlWriter.WriteAttributeString("name",
						ReflectionUtility.GetReflectionFileName(item.FullName));
				}
			} else {
				// Every naming method other than MemberName always uses the hashed file name,
				// whatever the path length.
				int nameHash = Math.Abs(item.FullName.GetHashCode());
				xmlWriter.WriteAttributeString("name",
					ReflectionUtility.GetReflectionFileName(nameHash.ToString(CultureInfo.InvariantCulture)));
			}
			{
				xmlWriter.WriteEndElement();
			}
		}

		#endregion

		#region Classes

		/// <summary>
		/// Writes a class topic. Static classes are flagged as both abstract and sealed, which is
		/// how they appear in compiled metadata.
		/// </summary>
		internal static void WriteClassTopic(HelpFileNamingMethod namingMethod, CodeClass2 item,
			XmlWriter xmlWriter, IProject project, CodeLanguage language) {
			// The same docId serves as the element id and as the suffix of the all-members topic
			// id.
			string docId = GetReflectionName(item, language);

			xmlWriter.WriteAttributeString("id", docId);

			xmlWriter.WriteStartElement("topicdata");
			xmlWriter.WriteAttributeString("group", "api");

			// A null Members collection and an empty one are treated alike: neither produces an
			// allMembersTopicId.
			if(item.Members != null) {
				if(item.Members.Count > 0) {
					// For example, docId "T:N.C" yields "AllMembers.T:N.C".
					xmlWriter.WriteAttributeString("allMembersTopicId", "AllMembers." + docId);
				}
			}

			xmlWriter.WriteEndElement();

			xmlWriter.WriteStartElement("apidata");
			// Removes the generic arity suffix, so "Dictionary`2" becomes "Dictionary". A backtick
			// at index 0 is left in place.
			xmlWriter.WriteAttributeString("name",
				item.Name.IndexOf('`') > 0 ? item.Name.Substring(0, item.Name.IndexOf('`')) : item.Name);
			xmlWriter.WriteAttributeString("group", "type");
			xmlWriter.WriteAttributeString("subgroup", "class");
			xmlWriter.WriteEndElement();

			xmlWriter.WriteStartElement("typedata");
			xmlWriter.WriteAttributeString("visibility",
				GetAccessModifier(CodeModelHelper.ToMemberModifiers(item.Access)));

			// IsShared marks a static class, which gets abstract here and sealed below.
			if(item.IsAbstract || item.IsShared) {
				xmlWriter.WriteAttributeString("abstract", "true");
			}

			if(item.InheritanceKind == vsCMInheritanceKind.vsCMInheritanceKindSealed ||
				item.IsShared) {
				xmlWriter.WriteAttributeString("sealed", "true");
			}

			// Serializable, layout and format are fixed values for every class, whatever the class
			// actually declares.
			xmlWriter.WriteAttributeString("serializable", "false");
			xmlWriter.WriteAttributeString("layout", "auto");
			xmlWriter.WriteAttributeString("format", "ansi");
			{
				xmlWriter.WriteEndElement();
			}

			// Classes pass false as the last argument, and interfaces pass true. Structs also pass
			// false.
			WriteAncestors(item.Bases, xmlWriter, project, false);
			// The file name is derived from the containing namespace, the docId and the full name,
			// with the project resolved from the item and the passed project.
			GenerateReflectionFileXML(namingMethod, CodeModelHelper.GetContainingNamespace(item), docId, item.FullName,
				xmlWriter, ResolveProject(item, project));
		}

		#endregion

		#region Interfaces

		/// <summary>
		/// Writes an interface topic using the same topicdata and apidata shape as classes.
		/// </summary>
		internal static void WriteInterfaceTopic(HelpFileNamingMethod namingMethod, CodeInterface2 item, XmlWriter xmlWriter,
			IProject project, CodeLanguage language) {
			string docId = GetReflectionName(item, language);

			xmlWriter.WriteAttributeString("id", docId);

			xmlWriter.WriteStartElement("topicdata");
			xmlWriter.WriteAttributeString("group", "api");

			if(item.Members != null) {
				if(item.Members.Count > 0) {
					xmlWriter.WriteAttributeString("allMembersTopicId", "AllMembers." + docId);
				}
			}

			xmlWriter.WriteEndElement();

			xmlWriter.WriteStartElement("apidata");
			xmlWriter.WriteAttributeString("name",
				item.Name.IndexOf('`') > 0 ? item.Name.Substring(0, item.Name.IndexOf('`')) : item.Name);
			xmlWriter.WriteAttributeString("group", "type");
			xmlWriter.WriteAttributeString("subgroup", "interface");
			xmlWriter.WriteEndElement();

			xmlWriter.WriteStartElement("typedata");
			xmlWriter.WriteAttributeString("visibility",
				GetAccessModifier(CodeModelHelper.ToMemberModifiers(item.Access)));
			// Interfaces are always marked abstract and never marked sealed.
			xmlWriter.WriteAttributeString("abstract", "true");
			xmlWriter.WriteAttributeString("serializable", "false");
			xmlWriter.WriteAttributeString("layout", "auto");
			xmlWriter.WriteAttributeString("format", "ansi");
			{
				xmlWriter.WriteEndElement();
			}

			// Interface bases are written with true as the last argument, unlike classes and
			// structs.
			WriteAncestors(item.Bases, xmlWriter, project, true);
			GenerateReflectionFileXML(namingMethod, CodeModelHelper.GetContainingNamespace(item), docId, item.FullName,
				xmlWriter, ResolveProject(item, project));
		}

		#endregion

		#region Structures

		/// <summary>
		/// Writes a structure topic; structs are always marked sealed regardless of their
		/// declaration.
		/// </summary>
		internal static void WriteStructTopic(HelpFileNamingMethod namingMethod, CodeStruct2 item,
			XmlWriter xmlWriter, IProject project, CodeLanguage language) {
			string docId = GetReflectionName(item, language);

			xmlWriter.WriteAttributeString("id", docId);

			xmlWriter.WriteStartElement("topicdata");
			xmlWriter.WriteAttributeString("group", "api");

			if(item.Members != null) {
				if(item.Members.Count > 0) {
					xmlWriter.WriteAttributeString("allMembersTopicId", "AllMembers." + docId);
				}
			}

			xmlWriter.WriteEndElement();

			xmlWriter.WriteStartElement("apidata");
			xmlWriter.WriteAttributeString("name",
				item.Name.IndexOf('`') > 0 ? item.Name.Substring(0, item.Name.IndexOf('`')) : item.Name);
			xmlWriter.WriteAttributeString("group", "type");
			xmlWriter.WriteAttributeString("subgroup", "structure");
			xmlWriter.WriteEndElement();

			xmlWriter.WriteStartElement("typedata");
			xmlWriter.WriteAttributeString("visibility",
				GetAccessModifier(CodeModelHelper.ToMemberModifiers(item.Access)));
			// Sealed is fixed for structs, while classes derive it from the inheritance kind and
			// IsShared.
			xmlWriter.WriteAttributeString("sealed", "true");
			xmlWriter.WriteAttributeString("serializable", "false");
			xmlWriter.WriteAttributeString("layout", "auto");
			xmlWriter.WriteAttributeString("format", "ansi");
			{
				xmlWriter.WriteEndElement();
			}

			// Struct bases go through the same call as classes, with false as the last argument.
			WriteAncestors(item.Bases, xmlWriter, project, false);
			GenerateReflectionFileXML(namingMethod, CodeModelHelper.GetContainingNamespace(item), docId, item.FullName,
				xmlWriter, ResolveProject(item, project));
		}

		#endregion

		#region Delegates

		/// <summary>
		/// Writes a delegate topic. No ancestors and no allMembersTopicId are written, and the name
		/// is written unchanged, without stripping a backtick suffix.
		/// </summary>
		internal static void WriteDelegateTopic(HelpFileNamingMethod namingMethod, CodeDelegate2 item, XmlWriter xmlWriter,
			IProject project, CodeLanguage language) {
			string docId = GetReflectionName(item, language);

			xmlWriter.WriteAttributeString("id", docId);

			xmlWriter.WriteStartElement("topicdata");
			xmlWriter.WriteAttributeString("group", "api");
			{
				xmlWriter.WriteEndElement();
			}

			xmlWriter.WriteStartElement("apidata");
			xmlWriter.WriteAttributeString("name", item.Name);
			xmlWriter.WriteAttributeString("group", "type");
			xmlWriter.WriteAttributeString("subgroup", "delegate");
			xmlWriter.WriteEndElement();

			xmlWriter.WriteStartElement("typedata");
			xmlWriter.WriteAttributeString("visibility",
				GetAccessModifier(CodeModelHelper.ToMemberModifiers(item.Access)));
			// Delegates are always marked sealed.
			xmlWriter.WriteAttributeString("sealed", "true");
			xmlWriter.WriteAttributeString("serializable", "false");
			xmlWriter.WriteAttributeString("layout", "auto");
			xmlWriter.WriteAttributeString("format", "ansi");
			{
				xmlWriter.WriteEndElement();
			}

			// The returns element is written only when the code model supplies a type, so a null
			// Type leaves no returns element at all.
			if(item.Type != null) {
				xmlWriter.WriteStartElement("returns");
				WriteTypeRef(xmlWriter, item.Type);

				{
					xmlWriter.WriteEndElement();
				}
			}

			// File naming is shared with the other type topics, so delegate topics follow the same
			// naming method.
			GenerateReflectionFileXML(namingMethod, CodeModelHelper.GetContainingNamespace(item), docId, item.FullName,
				xmlWriter, ResolveProject(item, project));
		}

		#endregion

		#region Enumerations

		/// <summary>
		/// Writes an enumeration topic whose members are written as elements rather than linked
		/// through an all-members topic.
		/// </summary>
		internal static void WriteEnumTopic(HelpFileNamingMethod namingMethod, CodeEnum item, XmlWriter xmlWriter,
			IProject project, CodeLanguage language) {
			string docId = GetReflectionName(item, language);
			xmlWriter.WriteAttributeString("id", docId);

			xmlWriter.WriteStartElement("topicdata");
			xmlWriter.WriteAttributeString("group", "api");
			{
				xmlWriter.WriteEndElement();
			}

			xmlWriter.WriteStartElement("apidata");
			xmlWriter.WriteAttributeString("name", item.Name);
			xmlWriter.WriteAttributeString("group", "type");
			xmlWriter.WriteAttributeString("subgroup", "enumeration");
			xmlWriter.WriteEndElement();

			xmlWriter.WriteStartElement("typedata");
			xmlWriter.WriteAttributeString("visibility",
				GetAccessModifier(CodeModelHelper.ToMemberModifiers(item.Access)));
			// Enums are always marked sealed and share the fixed serializable, layout and format
			// values.
			xmlWriter.WriteAttributeString("sealed", "true");
			xmlWriter.WriteAttributeString("serializable", "false");
			xmlWriter.WriteAttributeString("layout", "auto");
			xmlWriter.WriteAttributeString("format", "ansi");
			{
				xmlWriter.WriteEndElement();
			}

			// Enum members are written through WriteElements before the file data; enums write no
			// ancestors.
			WriteElements(item.Members, xmlWriter, project, language);
			GenerateReflectionFileXML(namingMethod, CodeModelHelper.GetContainingNamespace(item), docId, item.FullName,
				xmlWriter, ResolveProject(item, project));
		}

		#endregion
	}
}
