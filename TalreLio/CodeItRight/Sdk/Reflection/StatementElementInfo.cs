/*
 * Two thin wrappers, one for script statements and one for code-model statements. Each holds a
 * live statement and matches another wrapper only when both hold the same reference.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Reflection;

namespace TalreLio.CodeItRight.Sdk.Reflection
{
  [Serializable]
  public class JavaScriptStatementElementInfo : ElementInfo, IJavaScriptStatementElementInfo
  {
    /// <summary>
    /// Not serialized, so after a round trip it is null until set again; two null statements still
    /// compare as 0.
    /// </summary>
    [NonSerialized]
    private IScriptStatement _statement;

    public IScriptStatement Statement
    {
      get { return _statement; }
      set { _statement = value; }
    }

    /// <summary>
    /// Gives only 0 or -1, never a positive value.
    /// </summary>
    protected override int CompareTo(IElementInfo elementInfo)
    {
      IJavaScriptStatementElementInfo stmtElementInfo = elementInfo as IJavaScriptStatementElementInfo;
      if (stmtElementInfo != null && _statement == stmtElementInfo.Statement)
        return 0;
      else
        return -1;
    }
  }

  [Serializable]
  public class StatementElementInfo : ElementInfo, IStatementElementInfo
  {
    [NonSerialized]
    private IStatement _statement;

    public IStatement Statement
    {
      get { return _statement; }
      set { _statement = value; }
    }

    protected override int CompareTo(IElementInfo elementInfo)
    {
      IStatementElementInfo stmtElementInfo = elementInfo as IStatementElementInfo;
      if (stmtElementInfo != null && _statement == stmtElementInfo.Statement)
        return 0;
      else
        return -1;
    }
  }
}
