/*
 * Snapshots a script statement as its statement type, owning function info, parent statement info
 * and position within its list. Region, child statements and expressions are not stored. Each read
 * resolves this snapshot back to the live statement through CodeElementFactory, wraps the result
 * through CodeElementInfoFactory, and returns null when that fails. CompareTo treats two snapshots
 * as equal only when type, index, function and parent all match.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Reflection;

namespace TalreLio.CodeItRight.Sdk.Reflection
{
	/// <include file='Documentation/SdkRefManDoc.xml' path='Documentation/Members[@name="JavaScriptStatementInfo"]/ClassInfo/*' />
	[Serializable()]
	public class JavaScriptStatementInfo: ElementInfo, IJavaScriptStatementInfo
	{
		private ScriptStatementType			_statementType	= ScriptStatementType.None;
		private IJavaScriptFunctionInfo		_functionInfo	= null;
		private IJavaScriptStatementInfo	_parent			= null;
		private int							_index			= 0;

		/// <summary>
		/// Initializes an instance of the class from a 
		/// <seealso cref="TalreLio.CodeObjectModel.Reflection.IScriptStatement">IScriptStatement</seealso> object.
		/// </summary>
		/// <param name="statement">The script statement to use for initialization.</param>
		public JavaScriptStatementInfo(IScriptStatement statement)
		{
			// A null statement keeps the defaults: type None, no function, no parent and index 0.
			if (statement != null)
			{
				_statementType = statement.StatementType;
				_functionInfo = CodeElementInfoFactory.GetJavaScriptFunctionInfo(statement.ParentFunction);
				if (statement.ParentStatement != null)
				{
					// The parent is wrapped through the factory as well, so a nested statement
					// carries a chain of infos up to its outermost statement.
					_parent = CodeElementInfoFactory.GetJavaScriptStatementInfo(statement.ParentStatement);
				}
				_index = 0;
				// The index is the position in the parent statement's child list, or, for a
				// top-level statement, in the function's statement list. For example, the third
				// child of a block gives 2, and IndexOf gives -1 if the statement is absent from
				// that list.
				if (statement.ParentStatement != null)
				{
					if (statement.ParentStatement.Statements != null)
					{
						_index = statement.ParentStatement.Statements.IndexOf(statement);
					}
				}
				else if (statement.ParentFunction != null)
				{
					IScriptFunction func = statement.ParentFunction;
					if (func != null && statement != null && func.Statements != null)
					{
						_index = func.Statements.IndexOf(statement);
					}
				}
			}
		}

		int IJavaScriptStatementInfo.Index
		{
			get
			{
				return _index;
			}
		}

		ScriptStatementType IJavaScriptStatementInfo.StatementType
		{
			get
			{
				return _statementType;
			}
		}

		IJavaScriptFunctionInfo IJavaScriptStatementInfo.Function
		{
			get
			{
				return _functionInfo;
			}
		}

		IJavaScriptStatementInfo IJavaScriptStatementInfo.Parent
		{
			get
			{
				return _parent;
			}
		}

		IRegionInfo IJavaScriptStatementInfo.Region
		{
			get
			{
				IScriptStatement statement = CodeElementFactory.GetJavaScriptStatement(this);
				if (statement != null && statement.Region != null)
				{
					return CodeElementInfoFactory.GetRegionInfo(statement.Region);
				}
				return null;
			}
		}

		IJavaScriptStatementInfo[] IJavaScriptStatementInfo.GetStatements()
		{
			IScriptStatement statement = CodeElementFactory.GetJavaScriptStatement(this);
			// Null is returned both when the statement can't be resolved and when it has no child
			// list.
			if (statement != null && statement.Statements != null)
			{
				return CodeElementInfoFactory.GetJavaScriptStatementInfoArray(statement.Statements);
			}
			return null;
		}

		IJavaScriptExpressionInfo[] IJavaScriptStatementInfo.GetExpressions()
		{
			IScriptStatement statement = CodeElementFactory.GetJavaScriptStatement(this);
			if (statement != null)
			{
				return CodeElementInfoFactory.GetJavaScriptExpressionsInfoArray(statement.Expressions);
			}
			return null;
		}

		#region Private Methods

		/// <summary>
		/// Returns -1 on any mismatch and never a positive value, so it tests equality rather than
		/// order. Function and parent results pass through unchanged, and each of those checks is
		/// skipped when this side's value is null, whatever the other side holds.
		/// </summary>
		protected override int CompareTo(IElementInfo elementInfo)
		{
			IJavaScriptStatementInfo compValue = elementInfo as IJavaScriptStatementInfo;
			if (compValue != null)
			{
				if (_statementType != compValue.StatementType)
				{
					return -1;
				}
				if (_index != compValue.Index)
				{
					return -1;
				}
				if (_functionInfo != null)
				{
					int funcComparison = _functionInfo.CompareTo(compValue.Function);
					if (funcComparison != 0)
					{
						return funcComparison;
					}
				}
				if (_parent != null)
				{
					return _parent.CompareTo(compValue.Parent);
				}
				return 0;
			}
			return -1;
		}

		#endregion Private Methods
	}
}
