/*
 * Describes one script-function parameter as a serializable snapshot of its name, project file,
 * owning function info and position in that function's parameter list. One constructor resolves
 * the owning function through CodeElementInfoFactory; the other takes a function info already in
 * hand. CompareTo matches on name, then owning function, then project file.
 */
using System;
using System.Runtime.Serialization;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Reflection;

namespace TalreLio.CodeItRight.Sdk.Reflection
{
  [Serializable]
  public class JavaScriptParameterInfo : CodeElementInfo, IJavaScriptParameterInfo
  {
    #region Class data

    private string _name;
    private IProjectFileInfo _projectFile;
    private IJavaScriptFunctionInfo _parent;
    private int _index;

    #endregion

    #region Constructors and destructor

    public JavaScriptParameterInfo()
    {}

    public JavaScriptParameterInfo(IScriptParameter parameter)
    {
      _name = parameter.Name;
      // Project file stays null if the parameter has no parent function or script.
      _projectFile = parameter.ParentFunction != null && parameter.ParentFunction.ProjectFileScript != null
        ? CodeElementInfoFactory.GetProjectFileInfo(parameter.ParentFunction.ProjectFileScript.ProjectFile)
        : null;
      // The owner info is built by the factory from the live parent function.
      _parent = CodeElementInfoFactory.GetJavaScriptFunctionInfo(parameter.ParentFunction);
      // Without a parent function or a parameter list, the index stays at its default of 0.
      if (parameter.ParentFunction != null && 
        parameter.ParentFunction.Parameters != null)
        _index = parameter.ParentFunction.Parameters.IndexOf(parameter);
    }

    /// <summary>
    /// Takes the owner info as given instead of asking the factory, so Parent can differ from what
    /// the live parameter's ParentFunction would resolve to. Project file and index still come from
    /// the live parent function.
    /// </summary>
    public JavaScriptParameterInfo(IScriptParameter parameter, IJavaScriptFunctionInfo parentFunction)
    {
      _name = parameter.Name;
      _projectFile = parameter.ParentFunction != null && parameter.ParentFunction.ProjectFileScript != null
        ? CodeElementInfoFactory.GetProjectFileInfo(parameter.ParentFunction.ProjectFileScript.ProjectFile)
        : null;
      _parent = parentFunction;
      if (parameter.ParentFunction != null && 
        parameter.ParentFunction.Parameters != null)
        _index = parameter.ParentFunction.Parameters.IndexOf(parameter);
    }

    protected JavaScriptParameterInfo(SerializationInfo info, StreamingContext context)
    {
      _projectFile = (IProjectFileInfo)info.GetValue("_projectFile", typeof(IProjectFileInfo));
      _name = (string) info.GetValue("_name", typeof (string));
      _parent = (IJavaScriptFunctionInfo) info.GetValue("_parent", typeof (IJavaScriptFunctionInfo));
      _index = (int) info.GetValue("_index", typeof (int));
    }

    #endregion

    #region IJavaScriptParameterInfo Members

    IProjectFileInfo IJavaScriptParameterInfo.ProjectFile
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

    /// <summary>
    /// The public setter lets the owner info be replaced after construction, and CompareTo uses
    /// whatever is set here.
    /// </summary>
    public IJavaScriptFunctionInfo Parent
    {
      get { return _parent; }
      set { _parent = value; }
    }

    int IJavaScriptParameterInfo.Index
    {
      get { return _index; }
    }

    #endregion

    #region ISerializable Members

    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      info.AddValue("_name", this._name, typeof(string));
      info.AddValue("_projectFile", this._projectFile, typeof(IProjectFileInfo));
      info.AddValue("_parent", this._parent, typeof(IJavaScriptFunctionInfo));
      info.AddValue("_index", this._index, typeof(int));
    }

    #endregion

    #region CodeElementInfo Members

    /// <summary>
    /// Stops at the first difference. Names must be equal, then the owning function infos must
    /// compare as 0, then the project files must compare as 0; each of these two checks runs only
    /// when this side has a value. Example: same names, both parents null and equal project files
    /// give 0.
    /// </summary>
    protected override int CompareTo(IElementInfo elementInfo)
    {
      IJavaScriptParameterInfo parameterInfo = elementInfo as IJavaScriptParameterInfo;
      if (parameterInfo != null)
      {
        if (parameterInfo.Name != Name)
          return -1;

        if (_parent != null)
        {
          int c = _parent.CompareTo(parameterInfo.Parent);
          if (c != 0)
            return c;
        }

        if (_projectFile != null)
        {
          int c =_projectFile.CompareTo(parameterInfo.ProjectFile);
          if (c != 0)
            return c;
        }


      }
      else
        return -1;

      return 0;
    }

    #endregion
  }
}
