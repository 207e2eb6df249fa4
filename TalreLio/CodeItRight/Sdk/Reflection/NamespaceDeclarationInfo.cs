/*
 * Holds a serializable snapshot of one namespace declaration from the parse model. The snapshot
 * keeps the declaration's name, its enclosing namespace's info and its project file's info,
 * converted through CodeElementInfoFactory when constructed. Name, parent and project file are
 * answered from these fields. NamespaceDeclarations and GetIdentifiers look the live declaration
 * up again through CodeElementFactory on each call and return null when it is not found. CompareTo
 * serves as a match test over name, parent chain and project file rather than an ordering.
 */
using System;
using System.Runtime.Serialization;
using TalreLio.CodeItRight.Sdk.Core.Reflection;

namespace TalreLio.CodeItRight.Sdk.Reflection {
  /// <summary>
  /// A NamespaceDeclaration represents the declaration of a namespace in the source.
  /// </summary>
  [Serializable()]
  public class NamespaceDeclarationInfo: CodeElementInfo, INamespaceDeclarationInfo, ISerializable {

    #region Private fields
    private string _name;
    /// <summary>
    /// Null for a top-level namespace; otherwise the info for the enclosing declaration, which may
    /// have its own parent in turn.
    /// </summary>
    private INamespaceDeclarationInfo _parentNamespaceDeclaration;
    private IProjectFileInfo _projectFile;
    #endregion


    #region Ctor and private stuff
    /// <summary>
    /// Creates a new instance of the NamespaceDeclarationInfo class.
    /// </summary>    
    public NamespaceDeclarationInfo(TalreLio.CodeObjectModel.Reflection.INamespaceDeclaration ns) {
      _name = ns.Name;

      // if here we don't have a ns - forget about it, we need it and the
      // valid parse process must take care about this issue
      _projectFile = 
        CodeElementInfoFactory.GetProjectFileInfo(ns.ProjectFile);

      // Only a nested declaration gets a parent; a top-level one leaves the field null, which
      // FullyQualifiedName and CompareTo rely on.
      if(ns.ParentNamespaceDeclaration != null) {
        _parentNamespaceDeclaration = 
          CodeElementInfoFactory.GetNamespaceDeclarationInfo(ns.ParentNamespaceDeclaration);
      }
    }
    #endregion


    #region INamespaceDeclarationInfo Members
    /// <summary>
    /// The name of this node.
    /// </summary>
    override public string Name {
      get { return _name;}
      set { _name = value;}
    }

    override public string FullyQualifiedName {
      get {
        if(_parentNamespaceDeclaration != null) {
          // Nested names join the parent's string form, a dot and this name; for a parent rendered
          // as Outer and a name Inner the result is Outer.Inner.
          return _parentNamespaceDeclaration + "." + _name;
        }
        return _name;
      }
    }

    INamespaceDeclarationInfo INamespaceDeclarationInfo.ParentNamespaceDeclaration {
      get { return _parentNamespaceDeclaration;}
    }

    INamespaceDeclarationInfo[] INamespaceDeclarationInfo.NamespaceDeclarations {
      get {
        // The live declaration is looked up on each access, so the result follows the current
        // parse model; null means the declaration could not be found.
        TalreLio.CodeObjectModel.Reflection.INamespaceDeclaration ns = 
          CodeElementFactory.GetNamespaceDeclaration(this);
        if(ns != null) {
          return CodeElementInfoFactory
            .GetNamespaceDeclarationInfoArray(ns.NamespaceDeclarations.GetArray());
        }
        return null;
      }
    }

    IProjectFileInfo INamespaceDeclarationInfo.ProjectFile {
      get { return _projectFile; }
    }

    IIdentifierInfo[] INamespaceDeclarationInfo.GetIdentifiers() {
      TalreLio.CodeObjectModel.Reflection.INamespaceDeclaration ns =
        CodeElementFactory.GetNamespaceDeclaration(this);
      if(ns != null && ns.DeclarationIdentifiers != null) {
        return 
          CodeElementInfoFactory
          .GetIdentifiersInfoArray(ns.DeclarationIdentifiers.GetArray());                
      }
      return null;
    }
    #endregion


    #region ISerializable Members
    public virtual void GetObjectData(SerializationInfo info, StreamingContext context) {
      // These three keys must stay identical to those read back by the protected serialization
      // constructor.
      info.AddValue("_name", _name, typeof(string));
      info.AddValue("_parentNamespaceDeclaration", _parentNamespaceDeclaration, typeof(INamespaceDeclarationInfo));
      info.AddValue("_projectFile", _projectFile, typeof(IProjectFileInfo));
    }
    #endregion


    #region Ctor for serialization support
    protected NamespaceDeclarationInfo(SerializationInfo info, StreamingContext context) {
      this._name = (string)info.GetValue("_name", typeof(string));
      this._parentNamespaceDeclaration = 
        (INamespaceDeclarationInfo)info.GetValue("_parentNamespaceDeclaration", 
        typeof(INamespaceDeclarationInfo));
      this._projectFile = (IProjectFileInfo)info.GetValue("_projectFile", 
        typeof(IProjectFileInfo));
    }
    #endregion

    /// <summary>
    /// 0 means equal name, matching parent and matching project file. A differing name or a
    /// one-sided parent gives -1, while differences in the parent or project file pass through
    /// their own CompareTo result.
    /// </summary>
    protected override int CompareTo(IElementInfo elementInfo) {
      INamespaceDeclarationInfo namespaceInfo2Comp = 
        elementInfo as INamespaceDeclarationInfo;

      if (namespaceInfo2Comp != null) {
        if (_name != namespaceInfo2Comp.Name) {
          return -1;
        }

        // A null parent here matches only another top-level namespace with the same name.
        if (_parentNamespaceDeclaration != null) {
          int compare = 
            _parentNamespaceDeclaration.CompareTo(namespaceInfo2Comp.ParentNamespaceDeclaration);
          if (compare != 0) {
            return compare;
          }
        } else if (namespaceInfo2Comp.ParentNamespaceDeclaration != null) {
          return -1;
        }

        // Without a project file on this side the project comparison is skipped, so the two match
        // on name and parent alone.
        if (_projectFile != null) {
          return _projectFile.CompareTo(namespaceInfo2Comp.ProjectFile);
        }

        return 0;
      }

      return -1;
    }
  }
}
