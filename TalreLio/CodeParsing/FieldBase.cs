/*
 * Shared behaviour for parsed fields: it gathers the identifiers a field refers to, orders fields,
 * frees parse data on cleanup and writes reflection XML for documentation. The initializer in
 * initExpression feeds both the identifier list and cleanup. Comparison checks decorations, then
 * the fully qualified name, then the return type, and stops at the first difference.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace CodeParsing
{
	internal abstract class FieldBase : ReflectionMemberBase, IConstant
	{
		#region Constructors
		protected FieldBase()
		{
		}
		#endregion

		/// <summary>
		/// Initializer of the field; it may be null, and then identifier gathering and cleanup skip
		/// it.
		/// </summary>
		protected IExpression initExpression;

		#region Helper methods

		#region IConstant members
		public override IdentifierCollection Identifiers
		{
			get
			{
				// Each read builds a new collection: the declaration identifier first, then the
				// return type's identifiers, then those found in the initializer.
				IdentifierCollection identifiers = new IdentifierCollection();
				identifiers.Add(this.DeclarationIdentifierStore);
				if(null != this.ReturnTypeStore)
					identifiers.AddRange(ReturnTypeStore.GetAllIdentifiers());
				if(null != initExpression)
				{
					identifiers.AddRange(GetExpressionIdentifiers(initExpression));
				}

				return identifiers;
			}
		}

		#region IInitExpression implementation
		public virtual IExpression InitExpression
		{
			get { return this.initExpression; }
			set { this.initExpression = value; }
		}
		#endregion
		#endregion

		#endregion

		#region IComparable members
		/// <summary>
		/// Evaluates this instance with the parameter instance, and returns an output.
		/// </summary>
		/// <param name="other"></param>
		/// <returns></returns>
		public virtual int CompareTo4(IField other)
		{
			// A null argument gives -1. The method returns 0 only when decorations, name and
			// return type all match.
			if(null != other)
			{
				int result = base.CompareDecorations(other);
				if(0 != result)
				{
					return result;
				}
				// Compare full name
				bool caseSensitive = false;
				if(null != ProjectFileStore.Project)
				{
					caseSensitive = ProjectFileStore.Project.CaseSensitive;
				}
				else if(null != other.ProjectFile.Project)
				{
					caseSensitive = other.ProjectFile.Project.CaseSensitive;
				}
				result = string.Compare(this.FullyQualifiedName, other.FullyQualifiedName, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
				if(0 != result)
				{
					return result;
				}

				// Compare return type
				if(null != this.ReturnType)
				{
					result = ReturnType.CompareTo(other, other.ReturnType, caseSensitive);
					if(0 != result)
					{
						return result;
					}
				}
				return 0;
			}
			return -1;
		}

		int IComparable.CompareTo(object obj)
		{
			// An argument that is not an IField becomes null through the cast and gives -1.
			return this.CompareTo4(obj as IField);
		}
		#endregion

		#region ICleanable implementation
		public override void Cleanup()
		{
			IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
			// When the parser is tuned for speed, parsed data is kept and nothing is freed.
			if(parserService.Optimization == OptimizeFor.Speed)
				return;

			base.Cleanup();

			if(null != initExpression)
				initExpression.PartialCleanup();
		}
		#endregion

		#region ISerializable members
		/// <summary>
		/// Serialize complete instance.
		/// </summary>
		public override void Serialize()
		{
			using (BinaryWriter writer = new BinaryWriter(new MemoryStream()))
			{
				base.SerializeChildren(writer);
			}
		}
		#endregion

		#region IIdentifiable implementation
		public override string ReflectionName
		{
			get
			{
				// For a field x inside type N.C, the result is "F:" followed by the escaped
				// "N.C.x". Without a parent type, the field's own fully qualified name is used.
				if(null != parentType)
				{
					return "F:" + DocReflectionUtility.EscapeReflectionTypeName(parentType.FullyQualifiedName + "." + Name);
				}
				return "F:" + DocReflectionUtility.EscapeReflectionTypeName(FullyQualifiedName);
			}
		}
		#endregion

		#region IWriteAble implementation
		public override void WriteReflectionInfo(System.Collections.Hashtable fileNameHashtable, HelpFileNamingMethod method, XmlWriter writer)
		{
			writer.WriteAttributeString("id", this.ReflectionName);
			writer.WriteStartElement("topicdata");
			writer.WriteAttributeString("group", "api");
			writer.WriteEndElement();

			writer.WriteStartElement("apidata");
			writer.WriteAttributeString("name", this.Name);
			writer.WriteAttributeString("group", "member");
			writer.WriteAttributeString("subgroup", "field");
			writer.WriteEndElement();

			writer.WriteStartElement("memberdata");
			writer.WriteAttributeString("static", "true");
			writer.WriteAttributeString("visibility", this.modifiers.ToString().ToLower());
			writer.WriteEndElement();

			writer.WriteStartElement("fielddata");
			writer.WriteAttributeString("literal", "true");
			writer.WriteAttributeString("initonly", this.IsReadonly.ToString());
			writer.WriteAttributeString("serialized", this.GetIsSerialized());
			writer.WriteEndElement();

			// return type
			if(null != this.ReturnType)
			{
				writer.WriteStartElement("returns");
				this.ReturnType.WriteReflectionInfo(writer, this, this.parentType as ITypeParameters, true);
				writer.WriteEndElement();
			}

			base.WriteReflectionInfo(fileNameHashtable, method, writer);
		}

		private string GetIsSerialized()
		{
			// Only the exact string "false" from the lookup produces "true"; any other result
			// produces "false".
			string index = ReflectionMemberBase.HasNamedAttribute(this, "System.NonSerializedAttribute");
			if(string.Equals(index, "false"))
			{
				return "true";
			}
			return "false";
		}
		#endregion
	}
}
