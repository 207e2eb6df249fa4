/*
 * Describes a variable declared inside a script as a serializable snapshot of its name, enclosing
 * function info, declaring statement info, project file and position in the function's variable
 * list. CompareTo matches two such infos by their statement info alone.
 */
using System;
using System.Runtime.Serialization;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Reflection;

namespace TalreLio.CodeItRight.Sdk.Reflection
{
  [Serializable]
  public class JavaScriptVariableInfo : CodeElementInfo, IJavaScriptVariableInfo
  {
    #region Class data

    private string _name;
    private IProjectFileInfo _projectFile;
    /// <summary>
    /// Info for the statement that declares the variable; it is the only field CompareTo looks at.
    /// </summary>
    private IJavaScriptStatementInfo _statement;
    private IJavaScriptFunctionInfo _parent;
    private int _index;

    #endregion

    #region Constructors and destructor

    /// <summary>
    /// The variable must belong to a script, since its project file is read without a null check.
    /// </summary>
    public JavaScriptVariableInfo(IScriptVariable var)
    {
      _name = var.Name;
      _parent = CodeElementInfoFactory.GetJavaScriptFunctionInfo(var.ParentFunction);
      _projectFile = CodeElementInfoFactory.GetProjectFileInfo(var.ProjectFileScript.ProjectFile);
      _statement = CodeElementInfoFactory.GetJavaScriptStatementInfo(var.ParentStatement);

      // Only variables inside a function get an index; the others keep the default of 0.
      if (var.ParentFunction != null && 
        var.ParentFunction.Variables != null)
        _index = var.ParentFunction.Variables.IndexOf(var);
    }

    protected JavaScriptVariableInfo(SerializationInfo info, StreamingContext context)
    {
      _name = (string) info.GetValue("_name", typeof(string));
      _parent = (IJavaScriptFunctionInfo) info.GetValue("_parent", typeof (IJavaScriptFunctionInfo));
      _projectFile = (IProjectFileInfo) info.GetValue("_projectFile", typeof (IProjectFileInfo));
      _statement = (IJavaScriptStatementInfo) info.GetValue("_statement", typeof (IJavaScriptStatementInfo));
      _index = (int) info.GetValue("_index", typeof (int));
    }

    #endregion

    #region CodeElementInfo Members

    public override string Name
    {
      get { return _name; }
      set { _name = value; }
    }

    public override string FullyQualifiedName
    {
      get
      {
        return this.Name;
      }
    }

    #endregion

    #region IJavaScriptVariableInfo Members

    public IJavaScriptFunctionInfo Parent
    {
      get { return _parent; }
    }

    IJavaScriptStatementInfo IJavaScriptVariableInfo.Statement
    {
      get { return _statement; }
    }

    IProjectFileInfo IJavaScriptVariableInfo.ProjectFile
    {
      get { return _projectFile; }
    }

    public int Index
    {
      get { return _index; }
    }

    /// <summary>
    /// When this info has a statement, a non-zero statement comparison is returned; otherwise any
    /// other variable info matches with 0. Name, parent, project file and index never take part, so
    /// two variables from one statement compare as 0.
    /// </summary>
    protected override int CompareTo(IElementInfo elementInfo)
    {
      IJavaScriptVariableInfo variableInfo = elementInfo as IJavaScriptVariableInfo;
      if (variableInfo != null)
      {
        int compare = 0;

        if (_statement != null)
        {
          compare = _statement.CompareTo(variableInfo.Statement);
          if (compare != 0)
            return compare;
        }

        return 0;
      }
      else
        return -1;
    }

    #endregion

    #region ISerializable Members

    /// <summary>
    /// Writes five values under the keys the protected constructor reads back; the parent is stored
    /// through the Parent property.
    /// </summary>
    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      info.AddValue("_statement", this._statement, typeof(IJavaScriptStatementInfo));
      info.AddValue("_projectFile", this._projectFile, typeof(IProjectFileInfo));
      info.AddValue("_name", this._name, typeof(string));
      info.AddValue("_parent", this.Parent, typeof(JavaScriptFunctionInfo));
      info.AddValue("_index", this._index, typeof(int));
    }

    #endregion
  }
}
