/*
 * Wraps a live script expression so it can be compared with other expression elements; the
 * reference is NonSerialized and so is null after deserialization.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Reflection;

namespace TalreLio.CodeItRight.Sdk.Reflection
{
	[Serializable]
	public class JavaScriptExpressionElementInfo : ElementInfo, IJavaScriptExpressionElementInfo
	{
		#region Variables

		[NonSerialized]
		private IScriptExpression _expression;

		#endregion

		#region Properties

		public IScriptExpression Expression
		{
			get
			{
				return _expression;
			}
			set
			{
				_expression = value;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// The result is 0 only when both wrap the very same expression instance; anything else,
		/// including an element of another type, gives -1.
		/// </summary>
		protected override int CompareTo(IElementInfo elementInfo)
		{
			IJavaScriptExpressionElementInfo javaScriptExpressionElementInfo = elementInfo as IJavaScriptExpressionElementInfo;

			if(javaScriptExpressionElementInfo != null && _expression == javaScriptExpressionElementInfo.Expression)
			{
				return 0;
			}

			return -1;
		}

		#endregion
	}
}
