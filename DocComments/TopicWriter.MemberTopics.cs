/*
 * Builds reflection-style XML topic data for methods, constructors, properties and fields taken
 * from the Visual Studio code model. Each Write*Topic method first writes an id attribute onto the
 * element the caller already has open, then appends child elements in a fixed order: topicdata,
 * apidata, memberdata, a kind-specific element, an optional returns element. It finishes by
 * handing the member's parent, id and resolved project to GenerateReflectionFileXML.
 * GetTypeParameterNames separately flattens a type-parameter collection into a name array.
 */
using System;
using System.Collections;
using System.Xml;
using EnvDTE;
using EnvDTE80;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Utils;
using TalreLio.GhostDoc;

namespace DocComments
{
	internal static partial class TopicWriter
	{
		#region CodeModel WriteMethodTopic

		/// <summary>
		/// Serves ordinary methods as well as constructors, despite the parameter name; the
		/// constructor flag in FunctionKind decides which. The caller must have an element open,
		/// because the first write is an attribute.
		/// </summary>
		internal static void WriteMethodTopic(
			Hashtable documentingSettings,
			HelpFileNamingMethod helpFileNaming,
			CodeFunction constructor,
			XmlWriter writer,
			IProject project,
			CodeLanguage language)
		{
			var constructorId = BuildFunctionReflectionName(constructor, language);

			// Attributes can only be written before the first child element starts, so the id must
			// come before topicdata.
			writer.WriteAttributeString("id", constructorId);

			writer.WriteStartElement("topicdata");
			writer.WriteAttributeString("group", "api");

			writer.WriteEndElement();

			writer.WriteStartElement("apidata");
			try
			{
				// Reading FunctionKind is guarded; if it throws, the catch writes the same name
				// the non-constructor branch would, so apidata always gets a name.
				if ((constructor.FunctionKind & vsCMFunction.vsCMFunctionConstructor)
				    == vsCMFunction.vsCMFunctionConstructor)
				{
					writer.WriteAttributeString("name", ".ctor");
				}
				else
				{
					// Drops a generic arity suffix, for example "Convert`2" becomes "Convert". The
					// test is IndexOf > 0, so a name without a backtick, or one starting with it,
					// is kept whole.
					writer.WriteAttributeString("name",
					               constructor.Name != null && constructor.Name.IndexOf('`') > 0
					               	? constructor.Name.Substring(
					               	  	0, constructor.Name.IndexOf('`'))
					               	: constructor.Name);
				}
			}
			catch (Exception)
			{
				writer.WriteAttributeString("name",
				               constructor.Name != null && constructor.Name.IndexOf('`') > 0
				               	? constructor.Name.Substring(
				               	  	0, constructor.Name.IndexOf('`'))
				               	: constructor.Name);
			}
			writer.WriteAttributeString("group", "member");
			try
			{
				// Bitmask test: any FunctionKind containing the constructor flag gives
				// "constructor". If FunctionKind cannot be read, the subgroup falls back to
				// "method".
				writer.WriteAttributeString("subgroup",
				               (constructor.FunctionKind & vsCMFunction.vsCMFunctionConstructor)
				               != vsCMFunction.vsCMFunctionConstructor
				               	? "method"
				               	: "constructor");
			}
			catch (Exception)
			{
				writer.WriteAttributeString("subgroup", "method");
			}

			writer.WriteEndElement();

			writer.WriteStartElement("memberdata");
			writer.WriteAttributeString("visibility",
			               GetAccessModifier(CodeModelHelper.ToMemberModifiers(constructor.Access)));

			if (constructor.IsShared)
			{
				writer.WriteAttributeString("static", "true");
			}

			try
			{
				// Uses plain equality, not the mask test above, so "special" is written only when
				// FunctionKind is exactly the constructor value. Any failure is swallowed and the
				// attribute is left out.
				if (constructor.FunctionKind == vsCMFunction.vsCMFunctionConstructor)
				{
					writer.WriteAttributeString("special", "true");
				}
			}
			catch (Exception)
			{
			}

			// The overload id joins "Overload:", the parent's FullName, a dot and the member name.
			// A constructor of "Ns.Widget" gives "Overload:Ns.Widget.#ctor".
			if (HasOverloads(constructor.Parent, constructor))
			{
				var m = constructor.Name;
				try
				{
					// Uses the same exact-equality rule as the "special" attribute above; if
					// reading fails, the plain name is kept.
					if (constructor.FunctionKind == vsCMFunction.vsCMFunctionConstructor)
					{
						m = "#ctor";
					}
				}
				catch (Exception)
				{
					// ignore
				}
				writer.WriteAttributeString("overload",
				               "Overload:" + (string) ReflectionUtility.GetProperty("FullName", constructor.Parent) + "." +
				               m);
			}

			writer.WriteEndElement();

			writer.WriteStartElement("proceduredata");
			// Members declared in an interface are marked both abstract and virtual, whatever
			// their own flags say.
			if (constructor.MustImplement || constructor.Parent is CodeInterface2)
			{
				writer.WriteAttributeString("abstract", "true");
			}
			writer.WriteAttributeString("virtual", (constructor.CanOverride || constructor.Parent is CodeInterface2) ? "true" : "false");

			writer.WriteEndElement();
			// Parameter info is written only after proceduredata is closed, so it lands as a
			// sibling element rather than inside it.
			ExtractParameterInfo(constructor.Parameters, writer, project);

			// No returns element is written when Type is null or its full name is "System.Void" or
			// "void"; both spellings are checked.
			if (constructor.Type != null)
			{
				if (constructor.Type.AsFullName != "System.Void")
				{
					if (constructor.Type.AsFullName != "void")
					{
						writer.WriteStartElement("returns");
						WriteTypeRef(writer, constructor.Type);
						writer.WriteEndElement();
					}
				}
			}

			// Only the method topic passes documentingSettings and the code element itself; the
			// property and field topics pass null for both.
			GenerateReflectionFileXML(documentingSettings, helpFileNaming,
			             CodeModelHelper.GetContainingNamespace(constructor.Parent),
			             constructor,
			             constructorId,
			             constructor.Parent,
			             writer,
			             ResolveProject(constructor, project));
		}

		#endregion

		#region CodeModel WritePropertyTopic

		/// <summary>
		/// Follows the same element order as the method topic, but never writes overload or special
		/// data.
		/// </summary>
		internal static void WritePropertyTopic(
			HelpFileNamingMethod helpFileNaming,
			CodeProperty2 property,
			XmlWriter writer,
			IProject project,
			CodeLanguage language)
		{
			var propertyId = BuildPropertyReflectionName(property, language);
			writer.WriteAttributeString("id", propertyId);

			writer.WriteStartElement("topicdata");
			writer.WriteAttributeString("group", "api");

			writer.WriteEndElement();

			writer.WriteStartElement("apidata");
			writer.WriteAttributeString("name", property.Name);
			writer.WriteAttributeString("group", "member");
			writer.WriteAttributeString("subgroup", "property");

			writer.WriteEndElement();

			writer.WriteStartElement("memberdata");
			writer.WriteAttributeString("visibility",
			               GetAccessModifier(CodeModelHelper.ToMemberModifiers(property.Access)));
			if (property.IsShared)
			{
				writer.WriteAttributeString("static", "true");
			}

			writer.WriteEndElement();

			writer.WriteStartElement("proceduredata");
			// "virtual" is "true" only for the override kind or for interface members. Other kinds
			// that are not abstract get "false".
			if (property.OverrideKind == vsCMOverrideKind.vsCMOverrideKindAbstract || property.Parent is CodeInterface2)
			{
				writer.WriteAttributeString("abstract", "true");
			}
			writer.WriteAttributeString("virtual", (property.OverrideKind == vsCMOverrideKind.vsCMOverrideKindOverride || property.Parent is CodeInterface2) ? "true" : "false");

			writer.WriteEndElement();

			writer.WriteStartElement("propertydata");
			// The get/set flags and the getter/setter elements below use the same null checks, so
			// they always agree. A property "Count" yields the names get_Count and set_Count.
			if (property.Getter != null)
			{
				writer.WriteAttributeString("get", "true");
			}

			if (property.Setter != null)
			{
				writer.WriteAttributeString("set", "true");
			}

			writer.WriteEndElement();

			if (property.Getter != null)
			{
				writer.WriteStartElement("getter");
				writer.WriteAttributeString("name", "get_" + property.Name);
				writer.WriteEndElement();
			}

			if (property.Setter != null)
			{
				writer.WriteStartElement("setter");
				writer.WriteAttributeString("name", "set_" + property.Name);
				writer.WriteEndElement();
			}

			if (property.Type != null)
			{
				if (property.Type.AsFullName != "System.Void")
				{
					if (property.Type.AsFullName != "void")
					{
						writer.WriteStartElement("returns");
						WriteTypeRef(writer, property.Type);
						writer.WriteEndElement();
					}
				}
			}

			GenerateReflectionFileXML(null, helpFileNaming, CodeModelHelper.GetContainingNamespace(property.Parent),
			             null, propertyId, property.Parent, writer, ResolveProject(property, project));
		}

		#endregion

		#region CodeModel WriteFieldTopic

		/// <summary>
		/// Field topic: it writes fielddata in place of proceduredata and uses no accessor or
		/// parameter data.
		/// </summary>
		internal static void WriteFieldTopic(
			HelpFileNamingMethod helpFileNaming,
			CodeVariable field,
			XmlWriter writer,
			IProject project,
			CodeLanguage language)
		{
			// The id comes from GetReflectionName, not from a Build* helper as for methods and
			// properties.
			var fieldId = GetReflectionName(field, language);
			writer.WriteAttributeString("id", fieldId);
			writer.WriteStartElement("topicdata");
			writer.WriteAttributeString("group", "api");
			writer.WriteEndElement();

			writer.WriteStartElement("apidata");
			writer.WriteAttributeString("name", field.Name);
			writer.WriteAttributeString("group", "member");
			writer.WriteAttributeString("subgroup", "field");
			writer.WriteEndElement();

			writer.WriteStartElement("memberdata");
			writer.WriteAttributeString("visibility", GetAccessModifier(CodeModelHelper.ToMemberModifiers(field.Access)));
			if (field.IsShared)
			{
				writer.WriteAttributeString("static", "true");
			}

			writer.WriteEndElement();

			writer.WriteStartElement("fielddata");
			// "literal" is always written, as either true or false.
			if (field.IsConstant)
			{
				writer.WriteAttributeString("literal", "true");
			}
			else
			{
				writer.WriteAttributeString("literal", "false");
			}
			// "initonly" is "true" only when the field is a CodeVariable2 whose ConstKind has the
			// ReadOnly bit; a plain CodeVariable always gets "false". "serialized" is written as
			// "true" for every field.
			writer.WriteAttributeString("initonly", (field is CodeVariable2 && (((CodeVariable2) field).ConstKind & vsCMConstKind.vsCMConstKindReadOnly) == vsCMConstKind.vsCMConstKindReadOnly) ? "true" : "false");
			writer.WriteAttributeString("serialized", "true");


			writer.WriteEndElement();

			// Unlike methods and properties, there is no void check here; any non-null Type
			// produces a returns element.
			if (field.Type != null)
			{
				writer.WriteStartElement("returns");
				WriteTypeRef(writer, field.Type);
				writer.WriteEndElement();
			}

			GenerateReflectionFileXML(null, helpFileNaming, CodeModelHelper.GetContainingNamespace(field.Parent),
			             null, fieldId, field.Parent, writer, ResolveProject(field, project));
		}

		#endregion

		#region Type parameters

		/// <summary>
		/// Returns an empty array when the argument or its TypeParameters collection is null.
		/// Otherwise the array matches the collection's Count, filled in index order.
		/// </summary>
		internal static string[] GetTypeParameterNames(ITypeParameters typeParameters)
		{
			if (typeParameters != null)
			{
				var parameters = typeParameters.TypeParameters;
				if (parameters != null)
				{
					var count = parameters.Count;
					var names = new string[count];
					for (var i = 0; i < count; i++)
					{
						names[i] = parameters[i].Name;
					}
					return names;
				}
			}
			return new string[0];
		}

		#endregion
	}
}
