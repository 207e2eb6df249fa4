/*
 * Models a field member for the code object model. It keeps the field's initializer and creation
 * expressions and an assigned flag, gathers identifiers from the declaration, the return type and
 * both expressions, orders fields, and writes documentation reflection XML. Fields are ordered by
 * decorations first, then by full name under the project's case rule, then by return type. The two
 * XML writers emit the same topic, api, member, field and returns elements and differ only in the
 * attribute that names the entry and the base method they finish with. Cleanup does nothing when
 * the parser service is set to optimize for speed.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
	internal abstract class FieldMemberBase : ReflectionMemberBase, TalreLio.CodeObjectModel.Reflection.IField, TalreLio.CodeObjectModel.Reflection.IMember, TalreLio.CodeObjectModel.Reflection.IDecoration, IComparable, TalreLio.CodeObjectModel.Reflection.IClassContent, TalreLio.CodeObjectModel.Reflection.IReturnTypeContent, TalreLio.CodeObjectModel.Reflection.IDeclarationIdentifier, TalreLio.CodeObjectModel.Reflection.IScope, TalreLio.CodeObjectModel.Reflection.IInitExpression, TalreLio.CodeObjectModel.Reflection.ICreationExpression
	{
		protected TalreLio.CodeObjectModel.Reflection.IExpression initializerValue;

		protected TalreLio.CodeObjectModel.Reflection.IExpression creationValue;

		/// <summary>
		/// Starts as true; within this class only the IsAssigned setter changes it.
		/// </summary>
		protected bool assignedFlag = true;

		protected FieldMemberBase()
		{
		}

		public override TalreLio.CodeObjectModel.Reflection.IdentifierCollection Identifiers
		{
			get
			{
				// A new collection is built on every read, in a fixed order: the declaration
				// identifier, then return type identifiers, then initializer identifiers, then
				// creation expression identifiers.
				TalreLio.CodeObjectModel.Reflection.IdentifierCollection identifierCollection = new TalreLio.CodeObjectModel.Reflection.IdentifierCollection();
				identifierCollection.Add(DeclarationIdentifierStore);
				if (ReturnTypeStore != null)
				{
					identifierCollection.AddRange(ReturnTypeStore.GetAllIdentifiers());
				}
				if (initializerValue != null)
				{
					identifierCollection.AddRange(GetExpressionIdentifiers(initializerValue));
				}
				if (creationValue != null)
				{
					identifierCollection.AddRange(GetExpressionIdentifiers(creationValue));
				}
				return identifierCollection;
			}
		}

		public virtual TalreLio.CodeObjectModel.Reflection.IExpression InitExpression
		{
			get
			{
				return initializerValue;
			}
			set
			{
				initializerValue = value;
			}
		}

		public virtual TalreLio.CodeObjectModel.Reflection.IExpression CreationExpression
		{
			get
			{
				return creationValue;
			}
			set
			{
				creationValue = value;
			}
		}

		public bool IsAssigned
		{
			get
			{
				return assignedFlag;
			}
			set
			{
				assignedFlag = value;
			}
		}

		public virtual int CompareFields(TalreLio.CodeObjectModel.Reflection.IField field)
		{
			// A null argument, which also results when IComparable.CompareTo gets a non-field,
			// returns -1, so this field sorts before it.
			if (field != null)
			{
				int num = base.CompareDecorations(field);
				if (num != 0)
				{
					return num;
				}
				// Case sensitivity comes from this field's project, else from the other field's
				// project, else it stays off. For example, "N.C.Count" and "N.C.count" compare as
				// 0 under OrdinalIgnoreCase and go on to the return type check.
				bool caseSensitive = false;
				if (ProjectFileStore.Project != null)
				{
					caseSensitive = ProjectFileStore.Project.CaseSensitive;
				}
				else if (field.ProjectFile.Project != null)
				{
					caseSensitive = field.ProjectFile.Project.CaseSensitive;
				}
				StringComparison stringComparison = caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
				num = string.Compare(FullyQualifiedNameStore, field.FullyQualifiedName, stringComparison);
				if (num != 0)
				{
					return num;
				}
				// The return type is compared only when this field has one; if only the other
				// field has a return type, the result stays 0.
				if (ReturnType != null)
				{
					num = ReturnType.CompareTo((TalreLio.CodeObjectModel.Reflection.IReturnTypeContent)field, ((TalreLio.CodeObjectModel.Reflection.IReturnTypeContent)field).ReturnType, caseSensitive);
					if (num != 0)
					{
						return num;
					}
				}
				return 0;
			}
			return -1;
		}

		public override void Cleanup()
		{
			TalreLio.CodeObjectModel.Reflection.IParserService parserService = (TalreLio.CodeObjectModel.Reflection.IParserService)(object)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IParserService));
			// Under speed optimization the early return skips both the base cleanup and the
			// initializer's partial cleanup.
			if (parserService.Optimization == TalreLio.CodeObjectModel.Reflection.OptimizeFor.Speed)
			{
				return;
			}
			base.Cleanup();
			// Only the initializer gets a partial cleanup; the creation expression is left as is.
			if (initializerValue != null)
			{
				initializerValue.PartialCleanup();
			}
		}

		public override void Serialize()
		{
		}

		/// <summary>
		/// With a parent type, the id is "F:" plus the parent's full name, a dot and the simple
		/// name. For example, a field Count in type N.C gives "F:N.C.Count" before
		/// EscapeReflectionTypeName is applied.
		/// </summary>
		public override string ReflectionName
		{
			get
			{
				if (parentType != null)
				{
					return string.Concat("F:", DocReflectionUtility.EscapeReflectionTypeName(string.Concat(parentType.FullyQualifiedName, ".", Name)));
				}
				// Without a parent type the stored fully qualified name is used as is, after
				// escaping.
				return string.Concat("F:", DocReflectionUtility.EscapeReflectionTypeName(FullyQualifiedName));
			}
		}

		public override void WriteInheritedReflectionInfo(HelpFileNamingMethod method, System.Xml.XmlWriter writer)
		{
			// Inherited entries are keyed by an "api" attribute, whereas WriteReflectionInfo
			// writes an "id" attribute with the same value.
			writer.WriteAttributeString("api", ReflectionName);
			writer.WriteStartElement("topicdata");
			writer.WriteAttributeString("group", "api");
			writer.WriteEndElement();
			writer.WriteStartElement("apidata");
			writer.WriteAttributeString("name", Name);
			writer.WriteAttributeString("group", "member");
			writer.WriteAttributeString("subgroup", "field");
			writer.WriteEndElement();
			writer.WriteStartElement("memberdata");
			if (IsStatic)
			{
				writer.WriteAttributeString("static", "true");
			}
			writer.WriteAttributeString("visibility", ClassCore.GetAccessText(modifiers));
			writer.WriteEndElement();
			writer.WriteStartElement("fielddata");
			// The literal attribute is written as "false" for every field.
			writer.WriteAttributeString("literal", "false");
			System.Xml.XmlWriter xmlWriter2 = writer;
			string name = "initonly";
			bool flag = IsReadonly;
			// XmlConvert.ToString gives lowercase "true" or "false".
			xmlWriter2.WriteAttributeString(name, System.Xml.XmlConvert.ToString(flag));
			writer.WriteAttributeString("serialized", GetSerializedValue());
			writer.WriteEndElement();
			if (ReturnType != null)
			{
				writer.WriteStartElement("returns");
				// parentType is passed only if it implements ITypeParameters; otherwise the "as"
				// cast passes null.
				ReturnType.WriteReflectionInfo(writer, this, parentType as TalreLio.CodeObjectModel.Reflection.ITypeParameters, true);
				writer.WriteEndElement();
			}
			// The base output is written after the field-specific elements, so it follows them in
			// the XML.
			base.WriteInheritedReflectionInfo(method, writer);
		}

		public override void WriteReflectionInfo(System.Collections.Hashtable fileNameHashtable, HelpFileNamingMethod method, System.Xml.XmlWriter writer)
		{
			writer.WriteAttributeString("id", ReflectionName);
			writer.WriteStartElement("topicdata");
			writer.WriteAttributeString("group", "api");
			writer.WriteEndElement();
			writer.WriteStartElement("apidata");
			writer.WriteAttributeString("name", Name);
			writer.WriteAttributeString("group", "member");
			writer.WriteAttributeString("subgroup", "field");
			writer.WriteEndElement();
			writer.WriteStartElement("memberdata");
			if (IsStatic)
			{
				writer.WriteAttributeString("static", "true");
			}
			writer.WriteAttributeString("visibility", ClassCore.GetAccessText(modifiers));
			writer.WriteEndElement();
			writer.WriteStartElement("fielddata");
			writer.WriteAttributeString("literal", "false");
			System.Xml.XmlWriter xmlWriter2 = writer;
			string name = "initonly";
			bool flag = IsReadonly;
			xmlWriter2.WriteAttributeString(name, System.Xml.XmlConvert.ToString(flag));
			writer.WriteAttributeString("serialized", GetSerializedValue());
			writer.WriteEndElement();
			if (ReturnType != null)
			{
				writer.WriteStartElement("returns");
				ReturnType.WriteReflectionInfo(writer, this, parentType as TalreLio.CodeObjectModel.Reflection.ITypeParameters, true);
				writer.WriteEndElement();
			}
			base.WriteReflectionInfo(fileNameHashtable, method, writer);
		}

		private string GetSerializedValue()
		{
			// The field reports "true" only when this lookup returns exactly "false"; any other
			// result, null included, gives "false".
			string text = ReflectionMemberBase.HasNamedAttribute(this, "System.NonSerializedAttribute");
			if (string.Equals(text, "false"))
			{
				return "true";
			}
			return "false";
		}

		int IComparable.CompareTo(object obj)
		{
			return CompareFields(obj as TalreLio.CodeObjectModel.Reflection.IField);
		}
	}
}
