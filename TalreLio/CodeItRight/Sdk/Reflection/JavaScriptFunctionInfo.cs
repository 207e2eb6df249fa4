/*
 * Describes a script function as a serializable snapshot of its name, project file, parameter
 * infos, enclosing function info and position. The constructor takes the snapshot from a live
 * function. Statements and GetVariables resolve the live function again through CodeElementFactory
 * on each call. CompareTo matches two functions by name and by their parameter names in order.
 */
using System;
using System.Runtime.Serialization;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Reflection;

namespace TalreLio.CodeItRight.Sdk.Reflection
{
  [Serializable]
  public class JavaScriptFunctionInfo : CodeElementInfo, IJavaScriptFunctionInfo
  {
    #region Class data

    private string _name;
    private IProjectFileInfo _projectFile;
    private IJavaScriptParameterInfo[] _parameters;
    private IJavaScriptFunctionInfo _parentFunction;
    /// <summary>
    /// For a nested function this is the index among the parent's inner functions; otherwise it is
    /// the index among the script's top-level functions.
    /// </summary>
    private int _functionIndex;

    #endregion

    #region Constructors and destructor

    public JavaScriptFunctionInfo()
    {}

    public JavaScriptFunctionInfo(IScriptFunction function)
    {
      _name = function.Name;
      _projectFile = CodeElementInfoFactory.GetProjectFileInfo(function.ProjectFileScript.ProjectFile);
      // Passes this instance so each parameter info can point back to its function; at that moment
      // the parent function and index are not yet set.
      _parameters = CodeElementInfoFactory.GetJavaScriptParameterInfoArray(function.Parameters, this);

      IScriptFunction pFunction = function.ParentFunction;
      if (pFunction != null)
      {
        _parentFunction = CodeElementInfoFactory.GetJavaScriptFunctionInfo(pFunction);
        // If the parent has no inner-function list, the index stays at its default of 0.
        if (pFunction.InnerFunctions != null)
        {
          _functionIndex = pFunction.InnerFunctions.IndexOf(function);
        }
      }
      else
      {
        _functionIndex = function.ProjectFileScript.Functions.IndexOf(function);
      }
    }

    /// <summary>
    /// Restores the four values GetObjectData writes, under the same keys; a key renamed on only
    /// one side would no longer be found when reading back.
    /// </summary>
    protected JavaScriptFunctionInfo(SerializationInfo info, StreamingContext context)
    {
      _name = (string) info.GetValue("_name", typeof (string));
      _projectFile = (IProjectFileInfo) info.GetValue("_projectFile", typeof (IProjectFileInfo));
      _parameters = (IJavaScriptParameterInfo[]) info.GetValue("_parameters", typeof (IJavaScriptParameterInfo[]));
      _functionIndex = (int) info.GetValue("_functionIndex", typeof (int));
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

    #region IJavaScriptFunctionInfo Members

    IProjectFileInfo IJavaScriptFunctionInfo.ProjectFile
    {
      get { return _projectFile; }
    }

    IJavaScriptFunctionInfo IJavaScriptFunctionInfo.ParentFunction
    {
      get 
      {
        return _parentFunction;        
      }
    }

    int IJavaScriptFunctionInfo.Index
    {
      get { return _functionIndex; }
    }

    IJavaScriptStatementInfo[] IJavaScriptFunctionInfo.Statements
    {
      get 
      {
        IScriptFunction function = CodeElementFactory.GetJavaScriptFunction(this);
        if (function != null && function.Statements != null)
        {
          return CodeElementInfoFactory.GetJavaScriptStatementInfoArray(function.Statements);
        }
        else
          return null;
      }
    }

    /// <summary>
    /// Returns the stored array itself, so a caller that changes its elements changes this info.
    /// </summary>
    IJavaScriptParameterInfo[] IJavaScriptFunctionInfo.GetParameters()
    {
      return _parameters;
    }

    IJavaScriptVariableInfo[] IJavaScriptFunctionInfo.GetVariables()
    {
      IScriptFunction function = CodeElementFactory.GetJavaScriptFunction(this);
      if (function != null &&
        function.Variables != null)
      {
        return CodeElementInfoFactory.GetJavaScriptVariableInfoArray(function.Variables.GetArray());
      }
      return null;
    }

    #endregion

    #region ISerializable Members

    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      info.AddValue("_name", this._name, typeof(string));
      info.AddValue("_projectFile", this._projectFile, typeof(IProjectFileInfo));
      info.AddValue("_parameters", this._parameters, typeof(IJavaScriptParameterInfo[]));
      info.AddValue("_functionIndex", this._functionIndex, typeof(int));
    }

    #endregion

    #region CodeElementInfo Members

    /// <summary>
    /// Returns 0 only for another function info with the same name and the same parameter names in
    /// the same order, and -1 otherwise. Project file, parent and index take no part.
    /// </summary>
    protected override int CompareTo(IElementInfo elementInfo)
    {
      IJavaScriptFunctionInfo functionInfo = elementInfo as IJavaScriptFunctionInfo;
      if (functionInfo != null)
      {
        if (functionInfo.Name != Name)
          return -1;

        int c = CompareTo(_parameters, functionInfo.GetParameters());
        if (c != 0)
          return c;
      }
      else
        return -1;

      return 0;
    }

    /// <summary>
    /// Two null arrays match. A null first array, a null or differently sized second array, or any
    /// name that differs at the same position gives -1. Example: (a, b) against (a, c) fails at
    /// position 1 and returns -1.
    /// </summary>
    private int CompareTo(IJavaScriptParameterInfo[] params1, IJavaScriptParameterInfo[] params2)
    {
      if (params1 == null && params2 == null)
        return 0;

      if (params1 != null)
      {
        int length = params1.Length;
        if (params2 == null || params2.Length != length)
          return -1;
        for (int i = 0; i < length; i++)
        {
          IJavaScriptParameterInfo p1 = params1[i];
          IJavaScriptParameterInfo p2 = params2[i];
          if (p1.Name != p2.Name)
            return -1;
        }
        return 0;
      }
      else
        return -1;
    }

    #endregion
  }
}
