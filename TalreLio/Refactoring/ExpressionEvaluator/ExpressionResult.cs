/*
 * Holds one candidate resolution for an expression and its identifier: definition, value, return
 * type and optional parameters. The constructor records what the expression and identifier held
 * before, so a caller can apply a candidate with Set and undo it with Restore. After the
 * two-argument Set, Restore does nothing.
 */
using System.Security.Permissions;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.Refactoring.ExpressionEvaluator
{
	public sealed class ExpressionResult
	{
		IExpression expression;
		IIdentifier identifier;
		object definition;
		object value;
		IReturnType returnType;
		ParameterCollection parameters;

		bool fromIdentifierRegion = true;
		object sourceBeforeResolveDefinition;
		object sourceBeforeResolveValue;
		IReturnType sourceBeforeResolveReturnType;

		/// <summary>
		/// For a namespace or type, the definition and the value are the same object and the return
		/// type is null.
		/// </summary>
		public ExpressionResult(IExpression expression, IIdentifier identifier, INamespace ns)
			: this(expression, identifier, ns, ns, null)
		{}

		public ExpressionResult(IExpression expression, IIdentifier identifier, IType type)
			: this(expression, identifier, type, type, null)
		{ }

		/// <summary>
		/// Only the definition is known here; value and return type start as null.
		/// </summary>
		public ExpressionResult(IExpression expression, IIdentifier identifier, object definition)
			: this(expression, identifier, definition, null, null)
		{}

		public ExpressionResult(IExpression expression, IIdentifier identifier, object definition, object value)
			: this(expression, identifier, definition, value, null)
		{}

		public ExpressionResult(IExpression expression, IIdentifier identifier, object definition, object value, IReturnType returnType)
		{
			this.expression = expression;
			this.identifier = identifier;
			this.definition = definition;
			this.value = value;
			this.returnType = returnType;

			// These snapshots are taken at construction, so Restore returns to the state before
			// this candidate was built, not to the state before the last Set.
			if (identifier != null)
				this.sourceBeforeResolveDefinition = identifier.Definition;

			if (expression != null)
			{
				this.sourceBeforeResolveValue = expression.Value;
				this.sourceBeforeResolveReturnType = expression.ReturnType;
			}
		}

		public ExpressionResult(IExpression expression, IIdentifier identifier, object definition, object value,  IReturnType returnType, ParameterCollection parameters)
			: this(expression, identifier, definition, value, returnType)
		{
			this.parameters = parameters;
		}

		public object Value
		{
			get
			{
				return this.value;
			}
			set
			{
				this.value = value;
			}
		}
		
		public IIdentifier Identifier
		{
			get
			{
				return this.identifier;
			}
		}

		public object Definition
		{
			get
			{
				return this.definition;
			}
		}

		public IReturnType ReturnType
		{
			get
			{
				return this.returnType;
			}
			set
			{
				this.returnType = value;
			}
		}
		public ParameterCollection Parameters
		{
			get
			{
				return this.parameters;
			}
		}

		/// <summary>
		/// Writes the stored definition, value and return type onto the identifier and expression.
		/// </summary>
		public void Set()
		{
			if (this.identifier != null)
				this.identifier.Definition = this.definition;
			if (this.expression != null)
			{
				this.expression.Value = this.value;
				this.expression.ReturnType = this.returnType;
			}
		}

		/// <summary>
		/// Writes the given definition and value but leaves ReturnType untouched, and turns off the
		/// later Restore.
		/// </summary>
		public void Set(object definition, object value)
		{
			if (this.identifier != null)
				this.identifier.Definition = definition;
			if (this.expression != null)
				this.expression.Value = value;
			fromIdentifierRegion = false;
		}

		/// <summary>
		/// Undoes a Set by writing back the values recorded at construction, unless the
		/// two-argument Set was used.
		/// </summary>
		public void Restore()
		{
			if (fromIdentifierRegion)
			{
				if (this.identifier != null)
					this.identifier.Definition = this.sourceBeforeResolveDefinition;
				if (this.expression != null)
				{
					this.expression.Value = this.sourceBeforeResolveValue;
					this.expression.ReturnType = this.sourceBeforeResolveReturnType;
				}
			}
		}
	}
}
