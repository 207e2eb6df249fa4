/*
 * Both methods write the same XML fragment into an already open writer: a "containers" element
 * holding a "library" element with assembly, module and kind attributes, then optional "namespace"
 * and "type" elements, followed by a "file" element named from the HTML file path.
 * WriteProjectIndex describes a member and takes the type from the member's containing type.
 * WriteMemberIndex treats its argument as the type itself. Neither method closes an element it did
 * not open, so the caller owns the surrounding document structure.
 */
#region --- Using Directives ------------

using System.Collections;
using System.IO;
using System.Xml;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;

#endregion

namespace DocumentationMaintenance
{
	internal partial class ApiTopicWriter : AbstractService
	{
		public void WriteProjectIndex(Hashtable options, IProject reflectionProject, HelpFileNamingMethod fileNamingMethod, object member, XmlWriter writer, string htmlFile)
		{
			writer.WriteStartElement("containers");

			writer.WriteStartElement("library");

			bool hasElements = HasElements(member);
			string assemblyName = reflectionProject != null ? reflectionProject.Name : string.Empty;
			// Kind is empty without a project; with one, it is DynamicallyLinkedLibrary when the
			// project is a library or the member has no elements, and WindowsApplication
			// otherwise.
			string moduleName = reflectionProject != null ? ((reflectionProject.OutputType == ProjectOutputType.Library || !hasElements) ? "DynamicallyLinkedLibrary" : "WindowsApplication") : string.Empty;
			object assembly = SymbolReflection.ContainingAssemblyProperty().GetValue(member, null);

			// A containing assembly replaces the project name, but kind is only forced to
			// DynamicallyLinkedLibrary when there are no elements, so with elements the
			// project-based kind stays, even an empty one.
			if (assembly != null)
			{
				assemblyName = (string)SymbolReflection.NameProperty().GetValue(assembly, null);

				if (!hasElements)
				{
					moduleName = "DynamicallyLinkedLibrary";
				}
			}

			writer.WriteAttributeString("assembly", assemblyName);
			// The module attribute deliberately repeats the assembly name.
			writer.WriteAttributeString("module", assemblyName);
			writer.WriteAttributeString("kind", moduleName);

			writer.WriteEndElement();

			object ns = SymbolReflection.ContainingNamespaceProperty().GetValue(member, null);

			if (ns != null)
			{
				writer.WriteStartElement("namespace");
				writer.WriteAttributeString("api", "N:" + BuildFullName(ns));
				writer.WriteEndElement();
			}

			object type = SymbolReflection.ContainingTypeProperty().GetValue(member, null);

			if (type != null)
			{
				writer.WriteStartElement("type");
				writer.WriteAttributeString("api", "T:" + BuildFullName(type));

				byte targetType = (byte)TypeSymbolAccessor.TypeKindProperty().GetValue(type, null);

				// Type kinds 10 and 5 are written with ref false and every other kind with ref
				// true.
				if (targetType == 10 || targetType == 5)
				{
					writer.WriteAttributeString("ref", "false");
				}
				else
				{
					writer.WriteAttributeString("ref", "true");
				}

				writer.WriteEndElement();
			}

			// Closing containers here makes the attribute output that follows a sibling placed
			// before the file element.
			writer.WriteEndElement();

			WriteAttributes(writer, member);

			writer.WriteStartElement("file");

			if (fileNamingMethod == HelpFileNamingMethod.MemberName)
			{
				// Member-name naming uses the reflection file name unless the temp path it would
				// form reaches 260 characters, the classic Windows path limit. Past that limit it
				// falls back to the hash of the file name without extension.
				if (Path.Combine(Path.GetTempPath(), string.Format("TalreLio.LorvoLor`XX\\html\\{0}.htm", ReflectionUtility.GetReflectionFileName(htmlFile))).Length >= 260)
				{
					writer.WriteAttributeString("name", Path.GetFileNameWithoutExtension(htmlFile).GetHashCode().ToString());
				}
				else
				{
					writer.WriteAttributeString("name", ReflectionUtility.GetReflectionFileName(htmlFile));
				}
			}
			else
			{
				// Any other naming method always uses the hash text, which may begin with a minus
				// sign.
				writer.WriteAttributeString("name", Path.GetFileNameWithoutExtension(htmlFile).GetHashCode().ToString());
			}

			writer.WriteEndElement();
		}

		/// <summary>
		/// Builds the same fragment as WriteProjectIndex, but writes nothing between the closed
		/// containers element and the file element.
		/// </summary>
		public virtual void WriteMemberIndex(IProject reflectionProject, HelpFileNamingMethod fileNamingMethod, object type, XmlWriter writer, bool isMember, string htmlFile)
		{
			writer.WriteStartElement("containers");

			writer.WriteStartElement("library");

			bool hasElements = HasElements(type);
			string assemblyName = reflectionProject != null ? reflectionProject.Name : string.Empty;
			string moduleName = reflectionProject != null ? ((reflectionProject.OutputType == ProjectOutputType.Library || !hasElements) ? "DynamicallyLinkedLibrary" : "WindowsApplication") : string.Empty;
			object assembly = SymbolReflection.ContainingAssemblyProperty().GetValue(type, null);

			if (assembly != null)
			{
				assemblyName = (string)SymbolReflection.NameProperty().GetValue(assembly, null);

				if (!hasElements)
				{
					moduleName = "DynamicallyLinkedLibrary";
				}
			}

			writer.WriteAttributeString("assembly", assemblyName);
			writer.WriteAttributeString("module", assemblyName);
			writer.WriteAttributeString("kind", moduleName);

			writer.WriteEndElement();

			object ns = SymbolReflection.ContainingNamespaceProperty().GetValue(type, null);

			if (ns != null)
			{
				writer.WriteStartElement("namespace");
				writer.WriteAttributeString("api", "N:" + BuildFullName(ns));
				writer.WriteEndElement();
			}

			if (type != null)
			{
				writer.WriteStartElement("type");
				writer.WriteAttributeString("api", "T:" + BuildFullName(type));

				byte targetType = (byte)TypeSymbolAccessor.TypeKindProperty().GetValue(type, null);

				// Same ref rule as in WriteProjectIndex: kinds 10 and 5 get false.
				if (targetType == 10 || targetType == 5)
				{
					writer.WriteAttributeString("ref", "false");
				}
				else
				{
					writer.WriteAttributeString("ref", "true");
				}

				writer.WriteEndElement();
			}

			writer.WriteEndElement();

			writer.WriteStartElement("file");

			if (fileNamingMethod == HelpFileNamingMethod.MemberName)
			{
				// Same path-length fallback as in WriteProjectIndex, so both indexes name the same
				// file.
				if (Path.Combine(Path.GetTempPath(), string.Format("TalreLio.LorvoLor`XX\\html\\{0}.htm", ReflectionUtility.GetReflectionFileName(htmlFile))).Length >= 260)
				{
					writer.WriteAttributeString("name", Path.GetFileNameWithoutExtension(htmlFile).GetHashCode().ToString());
				}
				else
				{
					writer.WriteAttributeString("name", ReflectionUtility.GetReflectionFileName(htmlFile));
				}
			}
			else
			{
				writer.WriteAttributeString("name", Path.GetFileNameWithoutExtension(htmlFile).GetHashCode().ToString());
			}

			writer.WriteEndElement();
		}
	}
}
