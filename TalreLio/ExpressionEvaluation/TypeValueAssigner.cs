/*
 * Resolves an expression's identifier against its enclosing type through IdentifierResolver2; when
 * that leaves the value null, the enclosing type itself becomes the value.
 */
namespace ExpressionEvaluation
{
	using System.Windows.Forms;
	using Microsoft.VisualStudio.Shell.Interop;
	using Microsoft.VisualStudio.TextManager.Interop;
	using TalreLio.CodeObjectModel.Reflection;


	sealed class TypeValueAssigner
	{
		public TypeValueAssigner()
		{
		}
		
		internal static void AssignTypeValue(IExpression expression, bool caseSensitive)
		{
			IType parentType = expression.ParentType;
			IdentifierResolver2.ResolveIdentifier(expression, parentType, caseSensitive);
			if(expression.Value == null)
			{
				expression.Value = parentType;
			}
		}
	}
}
