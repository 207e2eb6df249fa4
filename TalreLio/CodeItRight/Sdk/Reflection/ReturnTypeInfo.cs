/*
 * Records one type reference taken from the parse model in a form that survives serialization. The
 * constructor captures pointer level, array dimensions, nullability and generic arguments at once.
 * The actual type is resolved lazily by ResolveType on the first call to FullyQualifiedName,
 * GetType or GetObjectData, using parse-model context kept in non-serialized fields that are
 * dropped afterwards. Deserialization restores the plain values in the constructor and reads the
 * referenced type only in OnDeserialization. CompareTo works as a match test over shape, type,
 * project file and generic arguments.
 */
using System;
using System.Text;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeObjectModel.Reflection;
using System.Runtime.Serialization;
using TalreLio.Core.Services;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeItRight.Sdk.Commands;


namespace TalreLio.CodeItRight.Sdk.Reflection {
  /// <summary>
  /// A ReturnType represents information about a type that has been resolved.
  /// </summary>
  [Serializable()]
  public class ReturnTypeInfo : IReturnTypeInfo, IComparable, ISerializable, IDeserializationCallback{
    #region Ctors and initialize private stuff

    /// <summary>
    /// Kept only between the serialization constructor and OnDeserialization, where the deferred
    /// _type entry is read and this reference released.
    /// </summary>
    [NonSerialized] private SerializationInfo _savedSI;
    private string _fullyQualifiedName;
    private ITypeInfo _type;
    private int _pointerNestingLevel;
    /// <summary>
    /// Null or empty both mean not an array; IsArray and CompareTo treat them alike.
    /// </summary>
    private int[] _arrayDimensions;
    private IProjectFileInfo _projectFile;
    /// <summary>
    /// One entry per generic argument of the source reference, each an independent ReturnTypeInfo
    /// that resolves on its own.
    /// </summary>
    private IReturnTypeInfo[] _genericArguments;
    private bool _isNullable;

    // those are used for the resolving process and will be set to null after it
    [NonSerialized] private IReturnType _returnType;
    [NonSerialized] private ITypeInfo _parentTypeInfo;
    [NonSerialized] private IMemberInfo _parentMemberInfo;
    /// <summary>
    /// False until ResolveType has run; after an unresolved attempt it is set back to false so the
    /// next access tries again.
    /// </summary>
    [NonSerialized] private bool _initType;

    /// <summary>
    /// Creates a new instance of the ReturnType class.
    /// </summary>
    public ReturnTypeInfo(IReturnType returnType, IProjectFileInfo projectFileInfo,
                      ITypeInfo parentTypeInfo, IMemberInfo memberInfo) {
      // Generic arguments are wrapped recursively with the same context; for Dictionary<string,
      // List<int>> this creates two entries, the second holding one entry of its own.
      if (returnType != null) {
        ReturnTypeCollection col = returnType.GenericArguments;
        if (col != null) {
          int colCount = col.Count;
          _genericArguments = new IReturnTypeInfo[colCount];
          for (int i = 0; i < colCount; i++) {
            _genericArguments[i] =
              new ReturnTypeInfo(col[i], projectFileInfo, parentTypeInfo, memberInfo);
          }
        }
      }


      _projectFile = projectFileInfo;
      if (returnType != null) {
        // ResolveType later works on this clone rather than on the parse model's own object.
        _returnType = (IReturnType)returnType.Clone();
      }
      _parentTypeInfo = parentTypeInfo;
      _parentMemberInfo = memberInfo;

      // saving these for the future uses (in case is serialized)
      if(returnType != null) {
        // These values are copied out because _returnType is not serialized and is cleared once
        // resolution has run.
        _pointerNestingLevel = returnType.PointerNestingLevel;
        _arrayDimensions = returnType.GetArrayDimensions();
        _isNullable = returnType.IsNullable;
      }
    }
    #endregion

    #region Public Accessor Properties
    /// <summary>
    /// The name of this type
    /// </summary>
    public string Name {
      // Takes the text after the last dot of the resolved name, so System.Collections.ArrayList
      // gives ArrayList. A name without dots is returned whole, and a null or empty name gives
      // null.
      get {
        string fullyQualifiedName = FullyQualifiedName;
        if (fullyQualifiedName != null && fullyQualifiedName.Length > 0) {
          int lastDot = fullyQualifiedName.LastIndexOf('.');
          if (lastDot >= 0) {
            return fullyQualifiedName.Substring(lastDot + 1);
          } else {
            return fullyQualifiedName;
          }
        } else {
          return null;
        }
      }
    }

    /// <summary>
    /// The fully qualified name of this type
    /// </summary>
    public string FullyQualifiedName {
      get {
        ResolveType();
        return _fullyQualifiedName;
      }
    }
    #endregion

    #region ctor for serialization support
    /// <summary>
    /// Context fields stay null here, so a later ResolveType can only look the type up by the
    /// restored name.
    /// </summary>
    protected ReturnTypeInfo(SerializationInfo info, StreamingContext context) {
      _savedSI = info;

      // we cannot call GetValue("_type", typeof(ITypeInfo)); here because the 
      // _type may be serialized after (and we may have circular reference problem) 
      // or may not be serialized at all (and we cannot resolve it - in the OnDeserialization
      // method call)
      _pointerNestingLevel = (int)info.GetValue("_pointerNestingLevel", typeof(int));
      // older serialized data may not contain the nullable flag
      try {
        // GetBoolean throws when the entry is missing; catching it leaves the flag at its default
        // false.
        _isNullable = info.GetBoolean("_isNullable");
      } catch {
      }
      _arrayDimensions = (int[])info.GetValue("_arrayDimensions", typeof(int[]));      
      _projectFile = (IProjectFileInfo)info.GetValue("_projectFile", typeof(IProjectFileInfo));
      _genericArguments = 
        (IReturnTypeInfo[])info.GetValue("_genericArguments", typeof(IReturnTypeInfo[]));

      // older serialized data may not contain the fully qualified name
      try {
        // A missing name stays null, in which case ResolveType skips the name lookups.
        _fullyQualifiedName = (string)info.GetValue("_fullyQualifiedName", typeof(string));
      } catch {
      }
    }
    #endregion

    #region IReturnTypeInfo Members

    /// <summary>
    /// Explicit implementation keeps this apart from object.GetType; resolution runs first so _type
    /// is filled.
    /// </summary>
    ITypeInfo IReturnTypeInfo.GetType() {
      ResolveType();
      return _type;
    }

    bool IReturnTypeInfo.IsNullable {
      get { return _isNullable; }
    }

    bool IReturnTypeInfo.IsArray {
      get { return _arrayDimensions != null && _arrayDimensions.Length>0;}
    }

    bool IReturnTypeInfo.IsPointer {
      get { return _pointerNestingLevel > 0; }
    }

    /// <summary>
    /// Project file containing the reference of the returned type
    /// </summary>
    IProjectFileInfo IReturnTypeInfo.ProjectFile {
      get { return _projectFile;}
    }

    int[] IReturnTypeInfo.GetArrayRank() {
      return _arrayDimensions;
    }
    
    IReturnTypeInfo[] IReturnTypeInfo.GetGenericArguments() {
      return _genericArguments;      
    }

    /// <summary>
    /// Parameter, member and variable lookups run in that order, and a later match overwrites an
    /// earlier one. When the live element, its project file and its unit are all found, the
    /// element's own return type is formatted by AmbienceProxy for that project and unit. Otherwise
    /// the resolved fully qualified name is returned.
    /// </summary>
    string IReturnTypeInfo.GetDisplayName(ICodeElementInfo codeElementInfo) {
      IReturnTypeContent returnTypeContent = null;
      IProjectFile projectFile = null;
      ICompilationUnit unit = null;

      IParameterInfo parameterInfo = codeElementInfo as IParameterInfo;
      if(parameterInfo != null) {
        IParameter parameter = CodeElementFactory.GetParameter(parameterInfo);
        if(parameter != null) {
          returnTypeContent = parameter;
          projectFile = parameter.Parent.ProjectFile;
          unit = parameter.Parent.Unit;
        }
      }
      
      IMemberInfo memberInfo = codeElementInfo as IMemberInfo;
      if(memberInfo != null) {
        IMember member = CodeElementFactory.GetMember(memberInfo);
        if(member != null) {
          returnTypeContent = member;
          projectFile = member.ProjectFile;
          unit = member.Unit;
        }
      }

      IVariableInfo variableInfo = codeElementInfo as IVariableInfo;
      if(variableInfo != null) {
        ILocalVariable variable = CodeElementFactory.GetLocalVariable(variableInfo);
        if(variable != null) {
          returnTypeContent = variable;
          projectFile = variable.Parent.ProjectFile;
          unit = variable.Parent.Unit;
        }
      }

      if(returnTypeContent != null && projectFile != null && unit != null) {
        return AmbienceProxy.Convert(
          unit != null && unit.Project != null ? unit.Project.Name : null,
          projectFile.FullName, 
          returnTypeContent.ReturnType,
          unit);
      }

      return FullyQualifiedName;
    }

    /// <summary>
    /// Uses the same lookup order as GetDisplayName; when no live element is found, nothing is
    /// renamed.
    /// </summary>
    void IReturnTypeInfo.Rename(ICodeElementInfo codeElementInfo, string newName) {
      IReturnTypeContent returnTypeContent = null;

      IParameterInfo parameterInfo = codeElementInfo as IParameterInfo;
      if(parameterInfo != null) {
        IParameter parameter = CodeElementFactory.GetParameter(parameterInfo);
        returnTypeContent = parameter;
      }
      
      IMemberInfo memberInfo = codeElementInfo as IMemberInfo;
      if(memberInfo != null) {
        IMember member = CodeElementFactory.GetMember(memberInfo);
        returnTypeContent = member;
      }

      IVariableInfo variableInfo = codeElementInfo as IVariableInfo;
      if(variableInfo != null) {
        ILocalVariable variable = CodeElementFactory.GetLocalVariable(variableInfo);
        returnTypeContent = variable;
      }

      if(returnTypeContent != null) {
        using(SaveRenameMemberReturnTypeCommand cmd = 
          new SaveRenameMemberReturnTypeCommand(returnTypeContent, newName)) {
          
          cmd.Run();
        }
      }
    }
    #endregion

    #region ISerializable Members
    /// <summary>
    /// Resolving first makes sure _type and _fullyQualifiedName are filled before they are written.
    /// The field itself is replaced by whatever ChangedCodeElementInfoFactory returns, or null if
    /// that is not an ITypeInfo.
    /// </summary>
    public void GetObjectData(SerializationInfo info, StreamingContext context) {
      ResolveType();
      _type = ChangedCodeElementInfoFactory.GetChangedCodeElementInfo(_type) as ITypeInfo;
      info.AddValue("_type", _type, typeof(ITypeInfo));
      info.AddValue("_pointerNestingLevel", _pointerNestingLevel, typeof(int));
      info.AddValue("_arrayDimensions", _arrayDimensions, typeof(int[]));
      info.AddValue("_projectFile", _projectFile,  typeof(IProjectFileInfo));
      info.AddValue("_genericArguments", _genericArguments, typeof(IReturnTypeInfo[]));
      info.AddValue("_fullyQualifiedName", _fullyQualifiedName, typeof (string));
      info.AddValue("_isNullable", _isNullable);
    }
    #endregion

    #region IDeserializationCallback Members
    void IDeserializationCallback.OnDeserialization(object sender) {
      // By this point the whole object graph has been rebuilt, so the type info can be read even
      // if it was written after this object or refers back to it.
      _type = (ITypeInfo)_savedSI.GetValue("_type", typeof(ITypeInfo));
      _savedSI = null;
    }
    #endregion

    #region IComparable Members
    int IComparable.CompareTo(object value) {
      return CompareTo(value as IReturnTypeInfo);
    }

      /// <summary>
      /// 0 means the same pointer flag, the same array dimension list, the same type, the same
      /// project file and matching generic arguments. A mismatch returns -1 unless a nested
      /// CompareTo supplies its own non-zero result.
      /// </summary>
      protected virtual int CompareTo(IReturnTypeInfo compValue) {
      if (compValue != null) {
        if (((IReturnTypeInfo)this).IsPointer != compValue.IsPointer) {
          return -1;
        }

        int[] arrayRank = compValue.GetArrayRank();

        // Dimension lists must be both null or both present, and then equal element by element;
        // {1} against {1} passes, while {1} against {2} returns -1.
        if((_arrayDimensions != null && arrayRank == null)
          || (_arrayDimensions == null && arrayRank != null)) {
            return -1;
        }

        if(_arrayDimensions != null && arrayRank != null) {
          if(_arrayDimensions.Length != arrayRank.Length) {
            return -1;
          }

          int len = _arrayDimensions.Length;

          for(int i=0;i<len;i++) {
            if(_arrayDimensions[i] != arrayRank[i]) {
              return -1;
            }
          }
        }

        int compare;
        // _type is read without resolving first; if it is still null the names are compared
        // instead, and reading FullyQualifiedName there triggers resolution on both sides.
        if (_type != null) {
          compare = _type.CompareTo(compValue.GetType());
          if (compare != 0) {
            return compare;
          }
        } else if (FullyQualifiedName != compValue.FullyQualifiedName) {
          return -1;
        }

        // Once a project file is present a mismatch in it decides the result.
        if(_projectFile != null) {
          int compareProjectFile = _projectFile.CompareTo(compValue.ProjectFile);
          if (compareProjectFile != 0) {
            return compareProjectFile;
          }
        }


        // Generic arguments are compared only when both sides have them; if either list is null
        // this step passes.
        IReturnTypeInfo[] genericArguments = compValue.GetGenericArguments();
        if(genericArguments != null && _genericArguments != null) {
          if(genericArguments.Length != _genericArguments.Length) {
            return -1;
          }

          int length = _genericArguments.Length;

          for(int i=0;i<length;i++) {
            int compareCurGenerics = _genericArguments[i].CompareTo(genericArguments[i]);
            if (compareCurGenerics != 0) {
              return compareCurGenerics;
            }
          }
        }

        return 0;
      }

      return -1;
    }
    #endregion


    #region Private functions
    /// <summary>
    /// Works in stages: it finds the parent type's declaration for this project file and determines
    /// case sensitivity. It then asks the cloned reference to find its type in that context and
    /// falls back to name lookups. Finally it releases the context fields.
    /// </summary>
    private void ResolveType() {
      if(_initType == false) {
        _initType = true;

        bool caseSensitive = false;
        
        ITypeDeclaration parentTypeDeclaration = null;
        
        if (_parentTypeInfo != null) {
          IType parentType = CodeElementFactory.GetType(_parentTypeInfo);
          if (parentType != null && _projectFile != null && _projectFile.FullName != null &&
            parentType.TypeDeclarations != null && parentType.TypeDeclarations.Count > 0) {
            // The declaration is chosen by the project file's full name, so for a type declared in
            // several files the declaration in this file is used.
            parentTypeDeclaration = parentType.TypeDeclarations[_projectFile.FullName];
          }
        }

        IProjectFile projectFile = null;
        if(parentTypeDeclaration != null) {
          projectFile = parentTypeDeclaration.ProjectFile;
        }

        // Case sensitivity comes from the declaration's project, else from this project file's
        // project, and stays false when neither is known.
        if(projectFile != null && projectFile.Project != null) {
          caseSensitive = projectFile.Project.CaseSensitive;
        } else if(_projectFile != null && _projectFile.Project != null) {
          caseSensitive = _projectFile.Project.CaseSensitive;
        }
        
        IMember parent = CodeElementFactory.GetMember(_parentMemberInfo);

        IType type = null;
        
        // An exception from FindType is logged and then handled like an unresolved type.
        try {
          if (_returnType != null) {
            type = 
              _returnType.FindType(parentTypeDeclaration, parent,
              caseSensitive, false, false);
          }
        } catch(Exception ex) {
          IHandledExceptionService handledExceptionService =
            (IHandledExceptionService) ServiceManager.Services.GetService(typeof(IHandledExceptionService));
          handledExceptionService.LogExceptionHandler("Error in ReturnTypeInfo->Constructor->FindType:type:" + 
            (type != null ? type.FullyQualifiedName : "null") + ", ex:" + ex.Message);
        }

        // A match on System.Object is kept only when the source wrote System.Object or Object,
        // compared with the project's case rule. If a written name Foo resolved to System.Object,
        // the type is discarded so the name lookups below get a chance. The length test is a quick
        // pre-check before the string comparison.
        if ((_returnType != null) && (type != null) && (_returnType.FullyQualifiedName != null) &&
          (type.FullyQualifiedName != null) &&
          (type.FullyQualifiedName.Length == "System.Object".Length) &&
          (type.FullyQualifiedName == "System.Object")) {

          if(string.Compare(_returnType.FullyQualifiedName, "System.Object", 
            caseSensitive?StringComparison.Ordinal:StringComparison.OrdinalIgnoreCase) != 0) {
              
            if(string.Compare(_returnType.FullyQualifiedName, "Object", 
              caseSensitive?StringComparison.Ordinal:StringComparison.OrdinalIgnoreCase) != 0) {
              
              type = null;
            }
          }
        }
        
        // When no type was found, the name as written in the source is kept for the lookups below.
        if(type != null) {
          _fullyQualifiedName = type.FullyQualifiedName;
          _type = CodeElementInfoFactory.GetTypeInfo(type);
        } else if(_returnType != null) {
          _fullyQualifiedName = _returnType.FullyQualifiedName;
        }

        if(type == null && _fullyQualifiedName != null) {
          IParserService parserService =
            (IParserService) ServiceManager.Services.GetService(typeof(IParserService));

          if(parserService != null) {
            // Lookups go from system classes to the project's classes, then enums, then delegates,
            // stopping at the first hit; the project-level ones need a known project.
            type = parserService.GetSystemClass(_fullyQualifiedName, true);
            
            if(type == null && _projectFile != null && _projectFile.Project != null) {
              type = parserService.GetClass(_projectFile.Project.Name, _fullyQualifiedName, true);
              if(type == null) {
                type = parserService.GetEnum(_projectFile.Project.Name, _fullyQualifiedName, true);
                if(type == null) {
                  type = parserService.GetDelegate(_projectFile.Project.Name, _fullyQualifiedName, true);
                }
              }
            }
          }
        }
        
        // When nothing matches, _type becomes System.Object unless already known, but _initType is
        // reset so a later call tries again.
        if(type == null) {
          IParserService parserService =
            (IParserService) ServiceManager.Services.GetService(typeof(IParserService));

          if(parserService != null) {
            _type = _type ?? CodeElementInfoFactory.GetTypeInfo(parserService.GetSystemClass("System.Object", true));
            _initType = false;
          }
        } else {
          _type = CodeElementInfoFactory.GetTypeInfo(type);
        }

        // With the context dropped, a retry after an unresolved attempt has no _returnType and can
        // only resolve by name.
        _returnType = null;
        _parentTypeInfo = null;
        _parentMemberInfo = null;
      }
    }
    #endregion
  }
}
