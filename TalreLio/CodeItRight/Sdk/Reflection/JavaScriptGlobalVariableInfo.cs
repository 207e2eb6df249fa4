/*
 * Describes a script-level variable as a serializable snapshot of its name, project file and
 * position in its script's variable list. The init expression is reached by resolving the live
 * variable again through CodeElementFactory. Two such infos match when their names agree and, if
 * this one has a project file, the files compare equal.
 */
using System;
using System.Runtime.Serialization;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Reflection;

namespace TalreLio.CodeItRight.Sdk.Reflection
{
  [Serializable]
  public class JavaScriptGlobalVariableInfo : CodeElementInfo, IJavaScriptGlobalVariableInfo
  {
    #region Class data

    private IProjectFileInfo _projectFile;
    private string _name;
    private int _index;

    #endregion

    #region Constructors and destructor

    public JavaScriptGlobalVariableInfo()
    {}

    public JavaScriptGlobalVariableInfo(IScriptVariable var)
    {
      _name = var.Name;
      // A variable with no script keeps a null project file.
      _projectFile = var.ProjectFileScript != null
        ? CodeElementInfoFactory.GetProjectFileInfo(var.ProjectFileScript.ProjectFile)
        : null;
      // Without a script or a variable list, the index stays at its default of 0.
      if (var.ProjectFileScript != null && 
        var.ProjectFileScript.Variables != null)
        _index = var.ProjectFileScript.Variables.IndexOf(var);
    }

    #endregion

    #region Constructors and destructor

    /// <summary>
    /// Reads back the three values GetObjectData stores, under the same keys.
    /// </summary>
    protected JavaScriptGlobalVariableInfo(SerializationInfo info, StreamingContext context)
    {
      _projectFile = (IProjectFileInfo)info.GetValue("_projectFile", typeof(IProjectFileInfo));
      _name = (string) info.GetValue("_name", typeof (string));
      _index = (int) info.GetValue("_index", typeof (int));
    }

    #endregion

    #region IJavaScriptGlobalVariableInfo Members

    IJavaScriptExpressionInfo IJavaScriptGlobalVariableInfo.InitExpression
    {
      get
      {
        // Looks the live variable up from this snapshot on each access and wraps its init
        // expression; returns null if either is missing.
        IScriptVariable var = CodeElementFactory.GetJavaScriptGlobalVariable(this);
        if (var != null &&
          var.InitExpression != null)
        {
          return CodeElementInfoFactory.GetJavaScriptExpressionInfo(var.InitExpression);
        }
        else
          return null;
      }
    }

    IProjectFileInfo IJavaScriptGlobalVariableInfo.ProjectFile
    {
      get { return _projectFile; }
    }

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

    int IJavaScriptGlobalVariableInfo.Index
    {
      get { return _index; }
    }

    #endregion

    #region ISerializable Members

    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      info.AddValue("_name", this._name, typeof(string));
      info.AddValue("_projectFile", this._projectFile, typeof(IProjectFileInfo));
      info.AddValue("_index", this._index, typeof(int));
    }

    #endregion

    #region CodeElementInfo Members

    /// <summary>
    /// A name mismatch or a different kind of info gives -1, and a non-zero project file result is
    /// passed through as is. The index is not compared, so two same-named variables in the same
    /// file match.
    /// </summary>
    protected override int CompareTo(IElementInfo elementInfo)
    {
      IJavaScriptGlobalVariableInfo variableInfo = elementInfo as IJavaScriptGlobalVariableInfo;
      if (variableInfo != null)
      {
        if (variableInfo.Name != Name)
          return -1;

        if (_projectFile != null)
        {
          int compare = _projectFile.CompareTo(variableInfo.ProjectFile);
          if (compare != 0)
            return compare;
        }
      }
      else
        return -1;

      return 0;
    }

    #endregion
  }
}
