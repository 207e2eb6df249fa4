/*
 * Records where a script expression sits: its type, project file, parent as an info object, and
 * index among the parent's children. From this record CodeElementFactory.GetJavaScriptExpression
 * can find the live expression again. Value, Region and GetInnerExpressions resolve that live
 * expression on each call and return null when it cannot be found. CompareTo orders records by
 * type, parent, index and then project file.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Reflection;

namespace TalreLio.CodeItRight.Sdk.Reflection
{
	[Serializable]
	public class JavaScriptExpressionInfo : ElementInfo, IJavaScriptExpressionInfo
	{
		#region Variables

		private ScriptExpressionType _expressionType;
		private object _parent;
		private IProjectFileInfo _projectFile;
		private int _index;

		#endregion

		#region Constructors

		/// <summary>
		/// The expression and its ProjectFileScript must be non-null, since both are dereferenced
		/// before any check.
		/// </summary>
		public JavaScriptExpressionInfo(IScriptExpression expression)
		{
			// -1 marks an expression with no indexed position; it stays -1 with no parent or under
			// a variable, local constant or member parent.
			_index = -1;
			_expressionType = expression.ExpressionType;
			_projectFile = CodeElementInfoFactory.GetProjectFileInfo(expression.ProjectFileScript.ProjectFile);

			// Parents are tried in a fixed order: enclosing expression, statement, variable, local
			// constant, then a member whose initializer is this exact expression; for a member
			// with a different initializer the parent stays null.
			if(expression.Parent != null)
			{
				IScriptExpression exprParent = expression.Parent as IScriptExpression;

				if(exprParent != null)
				{
					_parent = CodeElementInfoFactory.GetJavaScriptExpressionInfo(exprParent);

					if(exprParent.InnerExpressions != null)
					{
						_index = exprParent.InnerExpressions.IndexOf(expression);
					}
				}
				else
				{
					IScriptStatement stmt = expression.Parent as IScriptStatement;

					if(stmt != null)
					{
						_parent = CodeElementInfoFactory.GetJavaScriptStatementInfo(stmt);

						if(stmt.Expressions != null)
						{
							_index = stmt.Expressions.IndexOf(expression);
						}
					}
					else
					{
						IVariable variable = expression.Parent as IVariable;

						if(variable != null)
						{
							_parent = CodeElementInfoFactory.GetVariableInfo(variable);
						}
						else
						{
							ILocalConstant localConst = expression.Parent as ILocalConstant;

							if(localConst != null)
							{
								_parent = CodeElementInfoFactory.GetLocalConstantInfo(localConst);
							}
							else
							{
								IMember member = expression.Parent as IMember;

								if(member != null)
								{
									IInitExpression initExpr = member as IInitExpression;

									if(initExpr != null && initExpr.InitExpression == expression)
									{
										_parent = CodeElementInfoFactory.GetMemberInfo(member);
									}
								}
							}
						}
					}
				}
			}
		}

		#endregion

		#region Properties

		int IJavaScriptExpressionInfo.Index
		{
			get
			{
				return _index;
			}
		}

		ScriptExpressionType IJavaScriptExpressionInfo.ExpressionType
		{
			get
			{
				return _expressionType;
			}
		}

		object IJavaScriptExpressionInfo.Parent
		{
			get
			{
				return _parent;
			}
		}

		object IJavaScriptExpressionInfo.Value
		{
			get
			{
				IScriptExpression expression = CodeElementFactory.GetJavaScriptExpression(this);

				if(expression != null)
				{
					return expression.Value;
				}

				return null;
			}
		}

		IProjectFileInfo IJavaScriptExpressionInfo.ProjectFile
		{
			get
			{
				return _projectFile;
			}
		}

		IRegionInfo IJavaScriptExpressionInfo.Region
		{
			get
			{
				IScriptExpression expression = CodeElementFactory.GetJavaScriptExpression(this);

				if(expression != null && expression.Region != null)
				{
					return CodeElementInfoFactory.GetRegionInfo(expression.Region);
				}

				return null;
			}
		}

		#endregion

		#region Methods

		IJavaScriptExpressionInfo[] IJavaScriptExpressionInfo.GetInnerExpressions()
		{
			IScriptExpression expression = CodeElementFactory.GetJavaScriptExpression(this);

			if(expression != null && expression.InnerExpressions != null)
			{
				return CodeElementInfoFactory.GetJavaScriptExpressionsInfoArray(expression.InnerExpressions);
			}

			return null;
		}

		/// <summary>
		/// The index is compared, so sibling expressions of the same type under the same
		/// parent do not compare equal.
		/// </summary>
		protected override int CompareTo(IElementInfo elementInfo)
		{
			IJavaScriptExpressionInfo javaScriptExpressionInfo = elementInfo as IJavaScriptExpressionInfo;

			if(javaScriptExpressionInfo != null)
			{
				if(_expressionType != javaScriptExpressionInfo.ExpressionType)
				{
					return -1;
				}

				// Parents are compared only when both exist and implement IComparable, so a null
				// parent on either side skips this step.
				if(_parent != null && javaScriptExpressionInfo.Parent != null && _parent is IComparable && javaScriptExpressionInfo.Parent is IComparable)
				{
					int value = ((IComparable)_parent).CompareTo(javaScriptExpressionInfo.Parent);

					if(value != 0)
					{
						return value;
					}
				}

				// Indexes are ordered numerically: 1 against 3 gives a negative result, and -1
				// sorts before any real position.
				if(_index != javaScriptExpressionInfo.Index)
				{
					return _index.CompareTo(javaScriptExpressionInfo.Index);
				}

				// The project file decides last and only when this record has one; otherwise
				// records that reach this point are equal.
				if(_projectFile != null)
				{
					return _projectFile.CompareTo(javaScriptExpressionInfo.ProjectFile);
				}

				return 0;
			}

			return -1;
		}

		#endregion
	}
}
