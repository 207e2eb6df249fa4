using System;
using System.Xml;
using System.Collections;

using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
	/// <summary>
	/// Base for parsed property declarations. Holds the optional initializer, lazily created
	/// declaration parameters and the flags written into the help-documentation XML.
	/// </summary>
	internal abstract class PropertyBase: PropertyDeclarationBase, IProperty, IInitExpression
	{
		protected bool isDefault = false;
		private ParameterCollection parameters;
		protected IExpression initExpression;
		/// <summary>
		/// Starts true, so a property counts as assigned unless a caller clears the flag.
		/// </summary>
		protected bool isAssigned = true;
		#region IProperty Members

		public virtual IExpression InitExpression
		{
			get {return initExpression;}
			set {initExpression = value;}
		}

		public ParameterCollection DeclarationParameters
		{
			get 
			{
				// Created on first read, so this getter never returns null. The setter can still
				// store null, so readers of the field must check it.
				if (parameters == null)
				{
					parameters = new ParameterCollection();
				}
				return parameters;
			}
			set
			{
				parameters=value;
			}
		}

		public bool IsAssigned
		{
			get
			{
				return isAssigned;
			}
			set
			{
				isAssigned = value;
			}

		}


		public bool IsDefault
		{
			get
			{
				return isDefault;
			}
		}

		#endregion

		public override void Cleanup()
		{
			IParserService parserService = (IParserService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IParserService));
			// Only when the parser service optimizes for memory is anything freed; under any
			// other setting the whole cleanup is skipped, including the base cleanup.
			if (parserService.Optimization != OptimizeFor.Memory)
				return;
			
			base.Cleanup();
			if (initExpression != null)
				initExpression.PartialCleanup();
			if (parameters != null)
				parameters.PartialCleanup();
		}

		#region Reflection Support

		public override string ReflectionName
		{
			get
			{
				// A member of a type is identified through the parent's qualified name plus the
				// short name. Without a parent, the property's own fully qualified name is used.
				// In both cases the value is escaped and given the "P:" prefix.
				if (parentType != null)
					return 	"P:" + DocReflectionUtility.EscapeReflectionTypeName(parentType.FullyQualifiedName + "." + Name);
				else
					return 	"P:" + DocReflectionUtility.EscapeReflectionTypeName(FullyQualifiedName);
			}
		}

		/// <summary>
		/// Write the reflection information for an element that inherits from another
		/// </summary>
		public override void WriteInheritedReflectionInfo(TalreLio.CodeObjectModel.Reflection.HelpFileNamingMethod method, XmlWriter writer)
		{
			// Only an attribute is written here, so the caller must already have opened the
			// element it belongs to; the base part is written inside that element.
			writer.WriteAttributeString("api", ReflectionName);
			
			writer.WriteStartElement("apidata");
			writer.WriteAttributeString("name", Name);
			writer.WriteAttributeString("group", "member");
			writer.WriteAttributeString("subgroup", "property");
			writer.WriteEndElement();

			writer.WriteStartElement("memberdata");
			// The visibility value comes from the modifier enum's name, so renaming enum members
			// changes the XML.
			writer.WriteAttributeString("visibility", this.modifiers.ToString());
			if (IsStatic)
				writer.WriteAttributeString("static", "true");
			writer.WriteEndElement(); //memberdata

			writer.WriteStartElement("proceduredata");
			// abstract
			if (this.IsAbstract || this.parentType is IInterface)
				writer.WriteAttributeString("abstract", "true");
			// virtual - let C# treat this as owerrides aswell (as long as it's not sealed)
			if (this.IsVirtual || parentType is IInterface || (this.IsOverride && !this.IsSealed))
				writer.WriteAttributeString("virtual", Convert.ToString(true).ToLower());
			writer.WriteEndElement(); //proceduredata


			writer.WriteStartElement("propertydata");
			// The get and set flags here and the getter and setter elements below both come from
			// CanGet and CanSet, so they always agree.
			if (this.CanGet)
				writer.WriteAttributeString("get", "true");
			if (this.CanSet)
				writer.WriteAttributeString("set", "true");
			writer.WriteEndElement(); //propertydata

			if (this.CanGet)
			{
				writer.WriteStartElement("getter");
				writer.WriteAttributeString("name", "get_" + Name);
				writer.WriteEndElement(); //getter
			}
			if (this.CanSet)
			{
				writer.WriteStartElement("setter");
				writer.WriteAttributeString("name", "set_" + Name);
				writer.WriteEndElement(); //setter
			}
			
			// returns
			if (this.ReturnType != null)
				if (this.ReturnType.FullyQualifiedName != "System.Void")
				{
					writer.WriteStartElement("returns");
					// Passing the parent type as ITypeParameters lets the return type resolve
					// generic parameters of the parent. The result is null when the parent has
					// none.
					this.ReturnType.WriteReflectionInfo(writer, this, this.parentType as ITypeParameters, true);
					writer.WriteEndElement(); //returns
				}

			// The base writes the attributes, member relationships and related topics inside the
			// caller's element.
			base.WriteInheritedReflectionInfo(method, writer); // attributes, member relationships, related topics
		}


		/// <summary>
		/// Write the reflection information for this element
		/// </summary>
		public override void WriteReflectionInfo(Hashtable fileNameHashtable, TalreLio.CodeObjectModel.Reflection.HelpFileNamingMethod method, XmlWriter writer)
		{
			// Only an attribute is written here, so the caller must already have opened the
			// element it belongs to.
			writer.WriteAttributeString("id", ReflectionName);

			#region topicdata
			writer.WriteStartElement("topicdata");
			writer.WriteAttributeString("group", "api");
			writer.WriteEndElement(); //data id="topicdata"
			#endregion

			#region apidata
			writer.WriteStartElement("apidata");
			writer.WriteAttributeString("name", Name);
			writer.WriteAttributeString("group", "member");
			writer.WriteAttributeString("subgroup", "property");
			writer.WriteEndElement();
			#endregion

			#region memberdata
			writer.WriteStartElement("memberdata");
			writer.WriteAttributeString("visibility", this.modifiers.ToString());
			if (IsStatic)
				writer.WriteAttributeString("static", "true");
			writer.WriteEndElement(); //memberdata
			#endregion

			#region proceduredata
			writer.WriteStartElement("proceduredata");
			// abstract
			if (this.IsAbstract || this.parentType is IInterface)
				writer.WriteAttributeString("abstract", "true");
			// virtual - let C# treat this as owerrides aswell (as long as it's not sealed)
			if (this.IsVirtual || parentType is IInterface || (this.IsOverride && !this.IsSealed))
				writer.WriteAttributeString("virtual", Convert.ToString(true).ToLower());
			writer.WriteEndElement(); //proceduredata
		

			writer.WriteStartElement("propertydata");
			if (this.CanGet)
				writer.WriteAttributeString("get", "true");
			if (this.CanSet)
				writer.WriteAttributeString("set", "true");
			writer.WriteEndElement(); //propertydata

			if (this.CanGet)
			{
				writer.WriteStartElement("getter");
				writer.WriteAttributeString("name", "get_" + Name);
				writer.WriteEndElement(); //getter
			}
			if (this.CanSet)
			{
				writer.WriteStartElement("setter");
				writer.WriteAttributeString("name", "set_" + Name);
				writer.WriteEndElement(); //setter
			}
            #endregion
			#region parameters

			// DeclarationParameters creates an empty collection on first read, so the null test
			// never fails. Only the Count test stops empty output.
			if (this.DeclarationParameters != null)
				if (this.DeclarationParameters.Count > 0)
					DeclarationParameters.WriteReflectionInfo(writer);
			#endregion

			// returns
			if (this.ReturnType != null)
				if (this.ReturnType.FullyQualifiedName != "System.Void")
				{
					writer.WriteStartElement("returns");
					this.ReturnType.WriteReflectionInfo(writer, this, this.parentType as ITypeParameters, true);
					writer.WriteEndElement(); //returns
				}

			base.WriteReflectionInfo(fileNameHashtable, method, writer); // attributes, member relationships, related topics
		}


		#endregion
	}
}
