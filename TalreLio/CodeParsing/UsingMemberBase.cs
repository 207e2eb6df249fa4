/*
 * Shared state for a using member: parent, fully qualified name, key, optional init expression and
 * declaration identifiers. Most are exposed as virtual properties; Parent and Key are read-only,
 * so only derived constructors set them.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
	abstract class UsingMemberBase : IUsingMember, IDeclarationIdentifiers, IInitExpression
	{
		protected IUsing parent = null;
		protected IExpression initExpression = null;
		
		public string Key {
			get {
				return key;
			}
		}
		
		public virtual IExpression InitExpression {
			get {
				return initExpression;
			}
			set {
				initExpression = value;
			}
		}
		
		public virtual IdentifierCollection DeclarationIdentifiers {
			get {
				return declarationIdentifiers;
			}
			set {
				declarationIdentifiers = value;
			}
		}
		
		public virtual IUsing Parent {
			get {
				return parent;
			}
		}
		
		public virtual string FullyQualifiedName {
			get {
				return fullyQualifiedName;
			}
			set {
				fullyQualifiedName = value;
			}
		}
		
		protected string fullyQualifiedName = String.Empty;
		protected string key = String.Empty;
		/// <summary>
		/// Starts as an empty collection, but the setter can replace it with null, which
		/// PartialCleanup allows for.
		/// </summary>
		protected IdentifierCollection declarationIdentifiers = new IdentifierCollection();

		protected UsingMemberBase()
		{
		}
		
		/// <summary>
		/// Passes cleanup on to the init expression and the identifiers, skipping whichever is
		/// null.
		/// </summary>
		public void PartialCleanup()
		{
			if (initExpression != null)
				initExpression.PartialCleanup();
			if (declarationIdentifiers != null)
				declarationIdentifiers.PartialCleanup();
		}
	}
}
