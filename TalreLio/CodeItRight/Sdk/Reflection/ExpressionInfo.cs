/*
 * Wraps code-model expressions in serializable descriptors that can be passed around and later
 * matched back to live objects. ExpressionElementInfo holds a live expression directly.
 * ExpressionInfo keeps only a snapshot: the expression's type, its parent's info, its position in
 * that parent and its project file. Value, Region, GetIdentifiers, GetInnerExpressions and the
 * three code-editing methods each look the live expression up again through
 * CodeElementFactory.GetExpression on every call, and return null or do nothing when that lookup
 * fails.
 */
using System;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Sdk.Reflection
{
  /// <summary>
  /// Pairs the element-info base with one live expression, matched by reference rather than by
  /// content.
  /// </summary>
  [Serializable]
  public class ExpressionElementInfo : ElementInfo, IExpressionElementInfo
  {
    /// <summary>
    /// Not serialized, so a copy that has gone through serialization holds null here until
    /// Expression is set again.
    /// </summary>
    [NonSerialized]
    private IExpression _expression;

    public IExpression Expression
    {
      get { return _expression; }
      set { _expression = value; }
    }

    /// <summary>
    /// Runs the save-comment command for the held expression inside a using block, so the command
    /// is disposed once Run returns. With no expression set, it does nothing.
    /// </summary>
    public void Comment()
    {
      if (_expression != null)
      {
        using (Commands.SaveCommentInitExpressionCommand command = new TalreLio.CodeItRight.Sdk.Commands.SaveCommentInitExpressionCommand(_expression))
        {
          command.Run();
        }
      }
    }

    /// <summary>
    /// Returns 0 only when the other info is an expression element holding the same reference, and
    /// two null references also match. Every other case returns -1, so it never gives a positive
    /// value.
    /// </summary>
    protected override int CompareTo(IElementInfo elementInfo)
    {
      IExpressionElementInfo exprElementInfo = elementInfo as IExpressionElementInfo;
      if (exprElementInfo != null && _expression == exprElementInfo.Expression)
        return 0;
      else
        return -1;
    }
  }

  [Serializable]
  public class ExpressionInfo : ElementInfo, IExpressionInfo
  {
    #region Class data

    private ExpressionType _expressionType;
    private object _parent;
    private IProjectFileInfo _projectFile;
    private int _index;

    #endregion

    #region Constructors and destructors

    /// <summary>
    /// Snapshots the expression's type, project file and parent. The parent is tried in turn as an
    /// expression, a statement, a variable, a local constant and finally a member carrying an init
    /// expression. The first kind that fits is turned into an info object by the matching factory
    /// method.
    /// </summary>
    public ExpressionInfo(IExpression expression)
    {
      // An index is recorded only for expression and statement parents; for the other parent kinds
      // it stays -1.
      _index = -1;
      _expressionType = expression.ExpressionType;
      _projectFile = CodeElementInfoFactory.GetProjectFileInfo(expression.ProjectFile);
      if (expression.Parent != null)
      {        
        IExpression exprParent = expression.Parent as IExpression;
        if (exprParent != null)
        {
          _parent = CodeElementInfoFactory.GetExpressionInfo(exprParent);
          if (exprParent.InnerExpressions != null)
          {
            _index = exprParent.InnerExpressions.IndexOf(expression);
          }
        }
        else
        {
          IStatement stmtParent = expression.Parent as IStatement;
          if (stmtParent != null)
          {
            _parent = CodeElementInfoFactory.GetStatementInfo(stmtParent);
            if (stmtParent.Expressions != null)
            {
              _index = stmtParent.Expressions.IndexOf(expression);
            }
          }
          else
          {
            IVariable varParent = expression.Parent as IVariable;
            if (varParent != null)
            {
              _parent = CodeElementInfoFactory.GetVariableInfo(varParent);
            }                 
            else
            {
              ILocalConstant lconstParent = expression.Parent as ILocalConstant;
              if (lconstParent != null)
              {
                _parent = CodeElementInfoFactory.GetLocalConstantInfo(lconstParent);
              }                 
              else
              {
                // A member becomes the parent only when its InitExpression is this very expression
                // reference; otherwise _parent stays null.
                IMember memParent = expression.Parent as IMember;
                if (memParent != null &&
                  (memParent is IInitExpression))
                {
                  IInitExpression initExprParent = (IInitExpression) memParent;
                  if (initExprParent.InitExpression == expression)
                    _parent = CodeElementInfoFactory.GetMemberInfo(memParent);
                }
              }
            }
          }

        }

      }
    }

    #endregion

    #region IExpressionInfo Members

    int IExpressionInfo.Index
    {
      get
      {
        return _index;
      }
    }

    ExpressionType IExpressionInfo.ExpressionType
    {
      get
      {
        return _expressionType;
      }
    }

    object IExpressionInfo.Parent
    {
      get
      {
        return _parent;
      }
    }

    /// <summary>
    /// Resolves the live expression from this snapshot and returns its value, or null when no match
    /// is found.
    /// </summary>
    object IExpressionInfo.Value
    {
      get 
      {
        IExpression expr = CodeElementFactory.GetExpression(this);
        if (expr != null)
          return expr.Value;
        else
          return null;
      }
    }

    IProjectFileInfo IExpressionInfo.ProjectFile
    {
      get
      {
        return _projectFile;
      }
    }

    IRegionInfo IExpressionInfo.Region
    {
      get 
      {
        IExpression expr = CodeElementFactory.GetExpression(this);
        if (expr != null &&
          expr.Region != null)
        {
          return CodeElementInfoFactory.GetRegionInfo(expr.Region);
        }
        else
          return null;
      }
    }

    IIdentifierInfo[] IExpressionInfo.GetIdentifiers()
    {
      IExpression expr = CodeElementFactory.GetExpression(this);
      if (expr != null &&
        expr.Identifiers != null)
      {
        return CodeElementInfoFactory.GetIdentifiersInfoArray(expr.Identifiers.GetArray());
      }
      return null;
    }

    IExpressionInfo[] IExpressionInfo.GetInnerExpressions()
    {
      IExpression expr = CodeElementFactory.GetExpression(this);
      if (expr != null &&
        expr.InnerExpressions != null)
      {
        return CodeElementInfoFactory.GetExpressionsInfoArray(expr.InnerExpressions);
      }
      return null;
    }
    /// <summary>
    /// Like the other two editing methods, this runs its save command only when the live expression
    /// is found and has a region; otherwise the call is silently ignored.
    /// </summary>
    void IExpressionInfo.InsertCodeBlockBefore(string code)
    {
      IExpression expr = CodeElementFactory.GetExpression(this);
      if (expr != null &&
        expr.Region != null)
      {
        using (Commands.SaveAddExpressionCodeCommand command = new TalreLio.CodeItRight.Sdk.Commands.SaveAddExpressionCodeCommand(expr, code))
        {
          command.Run();
        }
      }
    }

    void IExpressionInfo.InsertCodeBlockAfter(string code, bool insertOnNewLine)
    {
      IExpression expr = CodeElementFactory.GetExpression(this);
      if (expr != null &&
        expr.Region != null)
      {
        using (Commands.SaveAddExpressionCodeCommand command = new TalreLio.CodeItRight.Sdk.Commands.SaveAddExpressionCodeCommand(expr, code, true, insertOnNewLine))
        {
          command.Run();
        }
      }
    }

    void IExpressionInfo.ReplaceCodeBlock(string newCode)
    {
      IExpression expr = CodeElementFactory.GetExpression(this);
      if (expr != null &&
        expr.Region != null)
      {
        using (Commands.SaveReplaceExpressionCodeCommand command = new TalreLio.CodeItRight.Sdk.Commands.SaveReplaceExpressionCodeCommand(expr, newCode))
        {
          command.Run();
        }
      }
    }

    #endregion

    #region ElementInfo Members

    /// <summary>
    /// A different expression type gives -1. Parents are compared only when both are set and
    /// comparable, and a non-zero parent result is returned as is. The project file decides last if
    /// this info has one, and the index is never compared. Example: two expressions of the same
    /// type, with null parents and a null project file, compare as 0.
    /// </summary>
    protected override int CompareTo(IElementInfo elementInfo)
    {
      IExpressionInfo expressionInfo = elementInfo as IExpressionInfo;
      if (expressionInfo != null)
      {
        if (_expressionType != expressionInfo.ExpressionType)
          return -1;
        if (_parent != null && 
          expressionInfo.Parent != null &&
          _parent is IComparable &&
          expressionInfo.Parent is IComparable)
        {
          int compare = ((IComparable)_parent).CompareTo(expressionInfo.Parent);
          if (compare != 0)
            return compare;
        }

        if (_projectFile != null)
          return _projectFile.CompareTo(expressionInfo.ProjectFile);
      }
      else
        return -1;

      return 0;
    }

    #endregion
  }
}
