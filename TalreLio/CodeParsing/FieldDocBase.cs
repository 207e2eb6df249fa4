/*
 * Writes a field's reflection data as XML. The reflection name is "F:" plus an escaped name, built
 * from the parent type's name and the member name when a parent is set. WriteReflectionInfo adds
 * an id to an element the caller already opened, then emits topicdata, apidata, memberdata,
 * fielddata, an optional returns block and an empty value element, and finally hands the same name
 * on for file naming.
 */
using System;
using System.Xml;
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
	/// <summary>
	/// Represents a single element required for an enum member 
	/// </summary>
	internal abstract class FieldDocBase : FieldBase, IEnumMember
	{
		/// <summary>
		/// Default Contructor
		/// </summary>
		protected FieldDocBase()
		{
		}

		#region variables and properties

		/// <summary>
		/// Reflection file name used for file name generation
		/// </summary>
		public override String ReflectionName
		{
			get
			{
				// Example: parent "N.Color" and name "Red" escape "N.Color.Red" and prefix "F:".
				if (parentType != null)
					return "F:" + DocReflectionUtility.EscapeReflectionTypeName(parentType.FullyQualifiedName + "." + Name);
				return "F:" + DocReflectionUtility.EscapeReflectionTypeName(FullyQualifiedName);
			}
		}

		#endregion

		/// <summary>
		/// Write out the header file for Reflection information
		/// </summary>
		/// <param name="fileNameHashtable">filename collision hashtable</param>
		/// <param name="method">Help file naming method</param>
		/// <param name="writer">SandCastle information writer</param>
		public override void WriteReflectionInfo(System.Collections.Hashtable fileNameHashtable, HelpFileNamingMethod method, XmlWriter writer)
		{
			// This attribute lands on whatever element the caller left open.
			writer.WriteAttributeString("id", ReflectionName);

			//======================== <topicdata> ==============================
			writer.WriteStartElement("topicdata");
			writer.WriteAttributeString("group", "api");
			writer.WriteEndElement();
			//===================================================================


			//========================= <apidata> ===============================
			writer.WriteStartElement("apidata");
			writer.WriteAttributeString("name", Name);
			writer.WriteAttributeString("group", "member");
			writer.WriteAttributeString("subgroup", "field");
			writer.WriteEndElement();
			//=====================================================================



			//======================== <memberdata> ===============================
			writer.WriteStartElement("memberdata");
			writer.WriteAttributeString("visibility", ClassCore.GetAccessText(Modifiers));
			// Static here, and literal below, are written as true whatever Modifiers holds.
			writer.WriteAttributeString("static", "true");
			writer.WriteEndElement();
			//====================================================================

			//============================ <fielddata> ===========================
			writer.WriteStartElement("fielddata");
			writer.WriteAttributeString("literal", "true");
			writer.WriteAttributeString("initonly", IsReadonly.ToString().ToLower());
			writer.WriteAttributeString("serialized", NeedsSerialization());
			writer.WriteEndElement();

			//<returns>
			if (ReturnType != null)
			{
				writer.WriteStartElement("returns");
				writer.WriteStartElement("type");
				// The type written is the parent type's reflection name rather than ReturnType's,
				// so the member reports its enclosing type.
				writer.WriteAttributeString("api", ((IClassBase)(object)parentType).ReflectionName);
				writer.WriteAttributeString("ref", "false");
				writer.WriteEndElement();
				writer.WriteEndElement();
			}

			//<value>
			writer.WriteStartElement("value");
			writer.WriteEndElement();
			//====================================================================
			WriteReflectionFileInfo(fileNameHashtable, method, writer, this.ReflectionName);
		}

		private string NeedsSerialization()
		{
			// Only the exact string "false" maps to "true"; any other result, null included, maps
			// to "false".
			string attributeValue = ReflectionMemberBase.HasNamedAttribute(this, "System.NonSerializedAttribute");
			if (attributeValue == "false")
				return "true";
			return "false";
		}
	}
}
