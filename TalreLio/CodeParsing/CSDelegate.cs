/*
 * Builds the code model of a delegate type and writes it out as reflection XML.
 * DelegateDeclaration stores where the declaration sits and which modifiers and attributes it has.
 * It also holds a synthetic Invoke method that carries the delegate's return type, type parameters
 * and parameters. DelegateParser adds System.Delegate as the base type and fills the model from
 * the compilation unit's token stream in two calls. ParseDeclaration reads the attributes,
 * modifiers, return type, name and type parameters. ParseSignature must come after it, since it
 * uses the Invoke method that only ParseDeclaration creates.
 */
using System;
using System.Xml.Serialization;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using Reflection = TalreLio.CodeObjectModel.Reflection;


using System.Collections.Generic;

namespace CodeParsing
{	
	/// <summary>
	/// Delegate model. Its signature lives on the synthetic Invoke method, not on the type itself.
	/// </summary>
	internal class DelegateDeclaration : ClassModel, IDelegate
	{
        /// <summary>
        /// ParseDeclaration sets this to the same object as the Invoke method's return type, but
        /// the ReturnType setter can later replace it on its own.
        /// </summary>
        protected IReturnType invokeReturnType;
        protected bool eventHandlerFlag;
        /// <summary>
        /// Synthetic method named "Invoke" that holds the type parameters, parameters and
        /// constraints. It stays null until ParseDeclaration runs.
        /// </summary>
        protected IMethod invokeDeclaration;
        
		#region Constructors
		
		public DelegateDeclaration(
			IRegion region,
			INamespaceDeclaration namespaceDeclaration,
			IType parent,
			ICompilationUnit compilationUnit,
			AttributeSectionCollection attributes,
			MemberModifiers modifiers,
			IRegion modifiersRegion
			)
		{
            // A type record is only created when SqlService.UseDB is on; otherwise DatabaseId
            // keeps whatever the base class gives it.
            if (SqlService.UseDB)
                DatabaseId = SqlService.CreateTypeRecord(String.Empty);

            // CurrentDeclaration must exist before the lines below set its properties and before
            // DelegateParser's constructor adds to its base types.
            CurrentDeclaration = new TypeDeclarationModel(compilationUnit, this);

            CurrentDeclaration.Region = region;
            CurrentDeclaration.NamespaceDeclaration = namespaceDeclaration;
            CurrentDeclaration.Modifiers = modifiers;   
            CurrentDeclaration.ModifiersRegion = modifiersRegion;  
			
			ParentType = parent;
			
			Unit = compilationUnit;
			
			// Modifiers are kept both on the declaration and on the type; ParseDeclaration later
			// ORs the parsed modifiers into each, so these values are never cleared.
			this.modifiers = modifiers;
            
			TypeKind = ClassType.Delegate;			
			
			// An empty attribute collection is not stored and not reparented, so the attribute field
			// keeps whatever value the base class gives it.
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
        
        public virtual IReturnType ReturnType 
        { 
            get { return this.invokeReturnType; } 
            set { this.invokeReturnType = value; } 
        }
        
        /// <summary>
        /// Invoke method
        /// </summary>
        public virtual IMethod InvokeMethod 
        {
            get { return this.invokeDeclaration; }
        }
        
        public virtual bool IsEventHandler
        {
            get { return this.eventHandlerFlag; }
            set { this.eventHandlerFlag = value; }
        }
        
        #endregion
        
        #region Methods
        
        public override void WriteReflectionInfo(Reflection.HelpFileNamingMethod method, System.Xml.XmlWriter writer, bool documentInheritedMembers)
        {
			// XmlWriter needs attributes before any child content, so the id goes onto the
			// caller's open element first.
			writer.WriteAttributeString("id", this.ReflectionName);
			
			writer.WriteStartElement("topicdata");
            writer.WriteAttributeString("group", "api");
            writer.WriteEndElement();
            
            writer.WriteStartElement("apidata");
            // The generic arity suffix is removed, so "Handler`2" is written as "Handler"; IndexOf
            // returns -1 or 0 when there is no backtick or it comes first, and then the name is
            // kept whole.
            writer.WriteAttributeString("name", ((this.Name.IndexOf('`') <= 0) ? this.Name : this.Name.Substring(0, this.Name.IndexOf('`'))));
            writer.WriteAttributeString("group", "type");
            writer.WriteAttributeString("subgroup", "delegate");
            writer.WriteEndElement();
            
            writer.WriteStartElement("typedata");
            writer.WriteAttributeString("visibility", ClassCore.GetAccessText(this.modifiers));
            // The sealed, layout and format values are fixed constants for every delegate.
            writer.WriteAttributeString("sealed", "true");
            writer.WriteAttributeString("serializable", ReflectionMemberBase.HasNamedAttribute(this, "System.SerializableAttribute"));
            writer.WriteAttributeString("layout", "auto");
            writer.WriteAttributeString("format", "ansi");
            writer.WriteEndElement();
            
            // A templates element is written only when the Invoke method has at least one type
            // parameter.
            if (invokeDeclaration != null)
            {
                if (invokeDeclaration.TypeParameters != null)
                {
                    if (invokeDeclaration.TypeParameters.Count > 0)
                    {
                        writer.WriteStartElement("templates");
                        invokeDeclaration.TypeParameters.WriteReflectionInfo(method, writer, false);
                        writer.WriteEndElement();
                    }
                }

                // Parameters are written directly into the current element, with no wrapping
                // element of their own.
                if (invokeDeclaration.Parameters != null)
                    invokeDeclaration.Parameters.WriteReflectionInfo(writer);
            }
            
            if (this.ReturnType != null)
            {
                // Delegates whose return type is System.Void get no returns element; the test
                // compares the fully qualified name.
                if (this.ReturnType.FullyQualifiedName != "System.Void")
                {
                    writer.WriteStartElement("returns");
                    // The Invoke method and the parent type are passed as context for writing the
                    // return type.
                    this.ReturnType.WriteReflectionInfo(writer, this.invokeDeclaration as IReturnTypeContent, this.ParentType as ITypeParameters, true);
                    writer.WriteEndElement();
                }
            }
            
			// Base class output is appended after the delegate-specific elements.
			base.WriteReflectionInfo(method, writer, documentInheritedMembers);
        }
        
		#endregion
	}

	internal sealed class DelegateParser : DelegateDeclaration
	{
		#region Constructors

		public DelegateParser(
			IRegion region,
			INamespaceDeclaration namespaceDeclaration,
			IType parent,
			ICompilationUnit compilationUnit,
			AttributeSectionCollection attributes,
			MemberModifiers modifiers,
			IRegion modifiersRegion
			)
			: base(region, namespaceDeclaration, parent, compilationUnit, attributes, modifiers, modifiersRegion)
		{
			// Two separate ReturnTypeParser instances are made, one for the declaration's base
			// types and one for the type's base list.
			CurrentDeclaration.BaseTypes.Add(new ReturnTypeParser("System.Delegate"));
			BaseTypeList.Add(new ReturnTypeParser("System.Delegate"));
		}

		#endregion

		#region Methods

		internal void ParseDeclaration()
		{
			AttributeSectionCollection attributes;
			// Attributes are parsed only when the next token equals Token2.Punctuation4, and the
			// parsed sections are appended to any that came through the constructor.
			if (Unit.NextToken.Equals(Token2.Punctuation4))
			{
				attributes = Unit.ParseAttributes(this);
				if (attributes != null)
				{
					if (attributes.Count > 0)
						Attributes.AddRange(attributes);
				}
			}

			MemberModifiers modifiers = MemberModifiers.None;
			// When the constructor got no modifiers region, it falls back to the region of the
			// current token.
			if (CurrentDeclaration.ModifiersRegion == null)
				CurrentDeclaration.ModifiersRegion = Unit.NextToken.Region;

			// ParseModifier fills the local value through ref and also returns a value; the return
			// value is ORed into the type and the ref value into the declaration.
			this.modifiers |= Unit.ParseModifier(ref modifiers, CurrentDeclaration.ModifiersRegion);
			ITypeDeclaration declaration = CurrentDeclaration;
			declaration.Modifiers |= modifiers;

			// Token2.Keyword49 is consumed before the return type, which is parsed next from the
			// following tokens.
			Unit.Step(Token2.Keyword49);

			invokeDeclaration = new MethodDeclaration(Unit, this);
			invokeDeclaration.FullyQualifiedName = "Invoke";
			invokeDeclaration.ReturnType = new ReturnTypeParser();
			((ReturnTypeParser)invokeDeclaration.ReturnType).ParseTypeName(Unit);

			IRegion region = Unit.NextToken.Region;
			string name = String.Empty;
			int tokenType = Unit.NextToken.Type;

			// For a token of type 1 the name comes from Value; any other type uses OriginalValue.
			if (tokenType == 1)
				name = (string)Unit.NextToken.Value;
			else
				name = Unit.NextToken.OriginalValue;

			// The full name is built before any arity suffix is added below.
			FullyQualifiedName = Unit.PrepareTypeFullName(this, name);
			invokeReturnType = invokeDeclaration.ReturnType;
			CurrentDeclaration.DeclarationIdentifier = IdentifierFactory.CreateIdentifier(name, region, this, IdentifierType.Type);

			// Steps past the name token.
			Unit.Step();

			// Type parameters are parsed onto the Invoke method, not onto the type. With two of
			// them, a full name A.Handler becomes A.Handler`2 and a parameter T becomes
			// A.Handler`2.T.
			if (Unit.NextToken.Equals(Token2.Operator11))
			{
				Unit.ParseTypeParameters(invokeDeclaration, CurrentDeclaration.NamespaceDeclaration);
				if (invokeDeclaration.TypeParameters != null)
				{
					if (invokeDeclaration.TypeParameters.Count > 0)
					{
						ClassBaseCollection typeParameters = invokeDeclaration.TypeParameters;
						int count = typeParameters.Count;
						FullyQualifiedName = FullyQualifiedName + "`" + count.ToString();

						for (int index = 0; index < count; index++)
						{
							IClassBase typeParameter = typeParameters[index];
							typeParameter.FullyQualifiedName = FullyQualifiedName + "." + typeParameter.Name;
						}
					}
				}
			}
		}

		internal void ParseSignature()
		{
			// The declaration is registered in Declarations before the signature is read.
			Declarations.Add(CurrentDeclaration);

			Unit.Step(Token2.Punctuation2);

			// When the closing token follows at once, no parameter list is parsed, and Parameters
			// keeps whatever MethodDeclaration gave it.
			if (!Unit.NextToken.Equals(Token2.Punctuation3))
				invokeDeclaration.Parameters = Unit.ParameterList(invokeDeclaration);

			Unit.Step(Token2.Punctuation3);

			// Generic constraints are parsed only when the contextual where token follows the
			// closing token.
			if (Unit.NextToken.Equals(Token2.ContextualWhere))
				Unit.ParseGenericConstraints(invokeDeclaration);

			// The declaration region is extended to the current token before the final
			// Token2.Punctuation9 is consumed.
			Unit.NextToken.UpdateEndOfRegion(CurrentDeclaration.Region);

			Unit.Step(Token2.Punctuation9);
		}

		#endregion
	}
}
