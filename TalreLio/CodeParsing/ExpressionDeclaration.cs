/*
 * Holds two optional expressions attached to a variable-style declaration, a creation expression
 * and a query expression, each exposed through a plain read/write property. Cleanup and Serialize
 * both run the base step first, then handle each expression that is set.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
	abstract class ExpressionDeclaration : VariableDeclarationBase, IVariable, ILocalVariable, IMemberChild, IClassContent, IReturnTypeContent, IScope, IComparable, IInitExpression, IDeclarationIdentifier, ICreationExpression
	{
		protected IExpression creationExpression;
		protected IExpression queryExpression;

		protected ExpressionDeclaration()
		{
		}

		public IExpression CreationExpression
		{
			get
			{
				return creationExpression;
			}
			set
			{
				creationExpression = value;
			}
		}

		public IExpression QueryExpression
		{
			get
			{
				return queryExpression;
			}
			set
			{
				queryExpression = value;
			}
		}

		/// <summary>
		/// The base part is cleaned first; then each expression that is set gets its own Cleanup
		/// and is released, so a second call finds both null and does nothing more.
		/// </summary>
		public override void Cleanup()
		{
			base.Cleanup();
			if (queryExpression != null)
			{
				queryExpression.Cleanup();
				queryExpression = null;
			}

			if (creationExpression != null)
			{
				creationExpression.Cleanup();
				creationExpression = null;
			}
		}

		/// <summary>
		/// The base writer output comes first, and both expression fields are cleared afterwards.
		/// </summary>
		public override void Serialize(System.IO.BinaryWriter writer)
		{
			base.Serialize(writer);
			if (queryExpression != null)
			{
				queryExpression = null;
			}

			if (creationExpression != null)
			{
				creationExpression = null;
			}
		}
	}
}
