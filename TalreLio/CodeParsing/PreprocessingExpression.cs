/*
 * Base class for preprocessing expressions. It holds an identifier, value, expression type, parent
 * and a list of inner expressions, while subclasses supply the evaluation in ProcessExpression.
 */
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
	internal abstract class PreprocessingExpression : IPreprocessingExpression
    {
		#region Fields

		protected object parentObject;
		protected object value;
		protected IIdentifier @identifier;
		protected PreprocessingExpressionType expressionType;
		protected PreprocessingExpressionCollection innerExpressions;

		#endregion

		#region Constructors

		protected PreprocessingExpression()
		{
		}

		#endregion

		#region Properties

		public IIdentifier Identifier
		{
			get
			{
				return @identifier;
			}
			set
			{
				@identifier = value;
			}
		}

		public virtual object Value
		{
			get
			{
				return value;
			}
			set
			{
				this.value = value;
			}
		}

		public virtual PreprocessingExpressionType ExpressionType
		{
			get
			{
				return expressionType;
			}
			set
			{
				expressionType = value;
			}
		}

		public virtual PreprocessingExpressionCollection InnerExpressions
		{
			get
			{
				// The inner list is created on first read, so this property never returns null.
				if ( innerExpressions == null )
					innerExpressions = new PreprocessingExpressionCollection();
				return innerExpressions;
			}
		}

		public virtual object Parent
		{
			get
			{
				return parentObject;
			}
			set
			{
				parentObject = value;
			}
		}

		#endregion

		#region Methods

		public abstract void ProcessExpression();

		/// <summary>
		/// Empties the inner list only if it was ever created, so Reset never allocates it, and
		/// drops the identifier; value, expression type and parent keep their values.
		/// </summary>
		public void Reset()
		{
			if ( innerExpressions != null ) 
				innerExpressions.Clear();
			@identifier = null;
		}

		#endregion
	}
}
