/*
 * Parses a delegate declaration by reading its attributes and modifiers, then parsing the rest as
 * a procedure header whose result becomes the delegate's Invoke method. The delegate's name, full
 * name, return type and type parameters are all taken from that procedure declaration.
 * RegisterType is a separate step that adds the declaration to Declarations.
 */
#region Using Directives

using System;

using TalreLio.CodeObjectModel.Reflection;

#endregion

namespace CodeParsing
{
	internal sealed class DelegateDeclarationParser : DelegateDeclaration
	{
		#region Constructors

		public DelegateDeclarationParser(IRegion region, INamespaceDeclaration namespaceDeclaration, IType parent,
			ICompilationUnit compilationUnit, AttributeSectionCollection attributes, MemberModifiers modifiers,
			IRegion modifiersRegion)
			: base(region, namespaceDeclaration, parent, compilationUnit, attributes, modifiers, modifiersRegion)
		{
			// Each delegate starts with System.Delegate as its base in both the declaration and
			// BaseTypeList.
			CurrentDeclaration.BaseTypes.Add(new TypeReference("System.Delegate"));
			BaseTypeList.Add(new TypeReference("System.Delegate"));
		}

		#endregion

		#region Methods

		internal void ParseTypeDeclaration()
		{
			if (((IScope)CurrentDeclaration).Region == null)
				((IScope)CurrentDeclaration).Region = Unit.NextToken.Region;

            AttributeSectionCollection attributes = null;
			// The parsed attributes are also kept in a local so the Invoke procedure gets the same
			// sections; when there are none it gets null.
			if (Unit.NextToken.Equals(Token.OperatorCode18))
            	this.Attributes.AddRange(attributes = Unit.ParseAttributes(this));

            MemberModifiers parseModifiers = MemberModifiers.None;
			if (CurrentDeclaration.ModifiersRegion == null)
				CurrentDeclaration.ModifiersRegion = Unit.NextToken.Region;

			modifiers |= Unit.ParseModifier(ref parseModifiers, CurrentDeclaration.ModifiersRegion);
			CurrentDeclaration.Modifiers |= parseModifiers;

			bool isStep = Unit.Step(Token.KeywordCode33);
			// The procedure takes the delegate's region and modifiers, so Invoke shares the
			// delegate's span and access.
			invokeDeclaration = new ProcedureDeclaration(Unit, CurrentDeclaration.Region, this, attributes,
                modifiers, CurrentDeclaration.ModifiersRegion);

			// The header parse sets the name and returns the generic parameter count. The
			// procedure's FullyQualifiedName is then replaced by Invoke.
			int genericTypeParameters = ((ProcedureDeclaration)invokeDeclaration).ParseDeclarationHeader(CurrentDeclaration.NamespaceDeclaration);
            string name = invokeDeclaration.Name;
            invokeDeclaration.FullyQualifiedName = "Invoke";

			FullyQualifiedName = Unit.PrepareTypeFullName(this, name);

			invokeReturnType = invokeDeclaration.ReturnType;

            // Generic delegates get a backtick arity suffix. For example, Ns.Handler with 2
            // parameters becomes Ns.Handler`2, and its type parameter T becomes Ns.Handler`2.T.
            if (genericTypeParameters > 0)
			{
				FullyQualifiedName = string.Concat(FullyQualifiedName, "`", genericTypeParameters.ToString());
                ClassBaseCollection typeParameters = invokeDeclaration.TypeParameters;

				for (int index = typeParameters.Count, i = 0; i < index; i++)
				{
                    IClassBase typeParameter = typeParameters[i];
                    typeParameter.FullyQualifiedName = string.Concat(this.FullyQualifiedName, ".", typeParameter.Name);
				}
			}

            // The delegate's name identifier is created only when the procedure has an identifier
            // with a region. That region is cloned, so the two identifiers do not share one region
            // object.
            if (((IDeclarationIdentifier)invokeDeclaration).DeclarationIdentifier != null && 
                ((IDeclarationIdentifier)invokeDeclaration).DeclarationIdentifier.Region != null)
            {
                IRegion delegateNameRegion = invokeDeclaration.DeclarationIdentifier.Region.Clone();
                CurrentDeclaration.DeclarationIdentifier = IdentifierFactory.CreateIdentifier(name, delegateNameRegion, this, IdentifierType.NewInstance);
            }

			Unit.CurrentToken.UpdateEndOfRegion(CurrentDeclaration.Region);
            Unit.MatchStatementTerminator();
		}

		internal void RegisterType()
		{
			Declarations.Add(CurrentDeclaration);
		}

		#endregion
	}
}
