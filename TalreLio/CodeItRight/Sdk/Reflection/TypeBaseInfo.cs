/*
 * Holds a serializable snapshot of one type declaration (class, struct, interface, delegate,
 * module or enum) for callers outside the code model. The constructor copies the name, project
 * name, parent, namespace, project files, case sensitivity, type kind and modifiers from a parsed
 * IType. GetObjectData and the serialization constructor write and read those same eight values
 * under matching keys. Parent and Namespace pass the stored infos through
 * ChangedCodeElementInfoFactory, so callers get their current versions. Operations that need the
 * live model, such as inheritance checks, base-type lookup, moving the type and the fallback in
 * GetProjectFiles, look up the IType again through CodeElementFactory. Attribute lists are cached
 * only while the parser is set to optimize for speed.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Runtime.Serialization;
using TalreLio.Core.Services;
using TalreLio.CodeItRight.Sdk.Core;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeObjectModel;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Sdk.Commands;
using TalreLio.CodeItRight.Sdk.Core.Utils;

namespace TalreLio.CodeItRight.Sdk.Reflection
{
    /// <summary>
    /// Defines a type declaration - class, interface, struct, module or delegate.
    /// Provides public methods for working with this component outside this assembly
    /// </summary>
    /// 
    [Serializable]
    public class TypeBaseInfo : CodeElementInfo, ITypeInfo, ISerializable
    {
        private string _name;
        private ClassInfoType _classType;
        private ITypeInfo _parent;
        private INamespaceInfo _namespaceInfo;
        private string _projectName;
        private IProjectFileInfo[] _projectFiles;

        /// <summary>
        /// Modifiers of the type
        /// </summary>
        private MemberModifiers _modifiers;
        /// <summary>
        /// True if the type is case sensitive
        /// </summary>
        protected internal bool _caseSensitive;
        /// <summary>
        /// Type attributes. If null fetched from the type, if cached already use these 
        /// </summary>
        [NonSerialized]
        private IAttributeSectionInfo[] _attributeSectionInfo = null;
        #region constructor

        /// <summary>
        ///  Initializes a new instance of the TypeInfo class. Cannot be overriden
        /// </summary>
        public TypeBaseInfo(IType type)
        {
            _name = type.Name;
            _projectName = type.Project != null ? type.Project.Name : null;
            // For a top-level type this is expected to be null. That null is what lets the
            // system-class fallback below run.
            _parent = CodeElementInfoFactory.GetTypeInfo(type.Parent);

            // each type parser should checks if it's the root object and set the type info
            // but as workaround for the time try to search for the base type in IParserService.GetSystemClassByQualifiedName()
            if (_parent == null && type is ISystemClass)
            {
                // For a system class with no parent, the parent is searched for under the
                // qualified name minus its last segment. For example,
                // "System.Environment.SpecialFolder" gives "System.Environment".
                string fqName = type.FullyQualifiedName;
                if (fqName != null)
                {
                    int lastDotIndex = fqName.LastIndexOf('.');
                    // A name with no dot gives -1, and a name whose only dot is at index 0 gives
                    // 0. In both cases the result is null and the parser is not asked.
                    string systemTypeParentFullname = lastDotIndex > 0 ? fqName.Substring(0, lastDotIndex) : null;
                    if (systemTypeParentFullname != null)
                    {
                        IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
                        // If the parser finds no class under that name, _parent stays null and the
                        // type is treated as not nested.
                        IType parentSystemType = parserService.GetSystemClass(systemTypeParentFullname, true);
                        if (parentSystemType != null)
                            _parent = CodeElementInfoFactory.GetTypeInfo(parentSystemType);
                    }
                }
            }

            _namespaceInfo = CodeElementInfoFactory.GetNamespaceInfo(type.Namespace);

            // getting TypeDeclarations to work in Edit mode when the _projectFiles depends on the IType and is on IType/IProject level
            #region set _projectFiles
            if (type.TypeDeclarations != null && type.TypeDeclarations.Count > 0 && type.TypeDeclarations[0].ProjectFile != null)
            {
                // There is one entry per declaration of the type. These files are filled in only
                // when the first declaration has a project file. Otherwise _projectFiles stays
                // null and GetProjectFiles looks the files up later.
                int colCount = type.TypeDeclarations.Count;
                _projectFiles = new IProjectFileInfo[colCount];
                for (int i = 0; i < colCount; i++)
                {
                    _projectFiles[i] = CodeElementInfoFactory.GetProjectFileInfo(type.TypeDeclarations[i].ProjectFile);
                }
                // Case sensitivity comes from the first declaration's project only. When there is
                // no such project, the field keeps its default of false.
                IProject project = type.TypeDeclarations[0].ProjectFile.Project;
                if (project != null)
                    _caseSensitive = project.CaseSensitive;
            }
            #endregion

            #region set _classType
            if (type is ISystemClass)
            {
                // This test is separate from the else-if chain below. A system class that also
                // matches one of those interfaces ends up with the later kind. SystemClass remains
                // only when none of them match.
                _classType = ClassInfoType.SystemClass;
            }
            if (type is IClass)
            {
                // If none of the tests match, _classType keeps the enum's default value.
                _classType = ClassInfoType.Class;
            }
            else if (type is IStruct)
            {
                _classType = ClassInfoType.Struct;
            }
            else if (type is IInterface)
            {
                _classType = ClassInfoType.Interface;
            }
            else if (type is IDelegate)
            {
                _classType = ClassInfoType.Delegate;
            }
            else if (type is IModule)
            {
                _classType = ClassInfoType.Module;
            }
            else if (type is IEnum)
            {
                _classType = ClassInfoType.Enum;
            }
            #endregion

            #region set Modifiers
            IDecoration decoratedElement = type as IDecoration;
            if (decoratedElement != null)
            {
                // Types that are not IDecoration keep the default modifiers. All the Is* flag
                // properties below then return false, unless a flag is defined as zero.
                _modifiers = decoratedElement.Modifiers;
            }
            #endregion
        }

        /// <summary>
        /// The special constructor is used to deserialize values.
        /// </summary>
        /// <param name="info">The SerializationInfo to fill with data. </param> 
        /// <param name="context">The destination context of the serialization.</param>
        protected TypeBaseInfo(SerializationInfo info, StreamingContext context)
        {
            // The keys and types read here must stay the same as those written in GetObjectData. A
            // renamed key makes GetValue throw during deserialization.
            _name = (string)info.GetValue("_name", typeof(string));
            _classType = (ClassInfoType)info.GetValue("_classType", typeof(ClassInfoType));
            _parent = (ITypeInfo)info.GetValue("_parent", typeof(ITypeInfo));
            _namespaceInfo = (INamespaceInfo)info.GetValue("_namespaceInfo", typeof(INamespaceInfo));
            _caseSensitive = (bool)info.GetValue("_caseSensitive", typeof(bool));
            _modifiers = (MemberModifiers)info.GetValue("_modifiers", typeof(MemberModifiers));
            _projectName = (string)info.GetValue("_projectName", typeof(string));
            _projectFiles = (IProjectFileInfo[])info.GetValue("_projectFiles", typeof(IProjectFileInfo[]));

            // allow the form to process the remaining events
            // may help in some places - Parameters
            Application.DoEvents();
        }
        #endregion

        #region public properties
        bool ITypeInfo.CaseSensitive
        {
            get
            {
                return _caseSensitive;
            }
        }
        // ICodeElementInfo Members
        override public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        override public string FullyQualifiedName
        {
            get
            {
                // A parent takes precedence over the namespace, and this recurses through the
                // parents. For example, Inner nested in a parent whose name is "Ns.Outer" gives
                // "Ns.Outer.Inner". A top-level Inner in namespace "Ns" gives "Ns.Inner", and with
                // neither it is just "Inner".
                if (Parent != null)
                    return Parent.FullyQualifiedName + "." + _name;
                else if (Namespace != null)
                    return Namespace.FullyQualifiedName + "." + _name;
                else
                    return _name;
            }
        }

        // ITypeInfo Members

        /// <summary>
        /// Returns the namespace of the current type
        /// </summary>
        public INamespaceInfo Namespace
        {
            get
            {
                // The stored info is mapped to its current version. If the mapped object is not an
                // INamespaceInfo, the 'as' cast yields null.
                return ChangedCodeElementInfoFactory.GetChangedCodeElementInfo(_namespaceInfo) as INamespaceInfo;
            }
        }

        /// <summary>
        /// Returns the parent class if the current class is nested type
        /// </summary>
        public ITypeInfo Parent
        {
            get
            {
                // Like Namespace, this mapping means FullyQualifiedName, IsNestedType and
                // serialization all see the current parent and not the one captured at
                // construction.
                return ChangedCodeElementInfoFactory.GetChangedCodeElementInfo(_parent) as ITypeInfo;
            }
        }

        ClassInfoType ITypeInfo.ClassType
        {
            get
            {
                return _classType;
            }
        }

        /// <summary>
        /// Returns true if this type is declared inside another type
        /// </summary>
        bool ITypeInfo.IsNestedType
        {
            get
            {
                // This uses the mapped Parent and not _parent, so a parent that no longer maps to
                // an ITypeInfo makes the type count as not nested.
                ITypeInfo parentTypeInfo = Parent;
                return parentTypeInfo != null;
            }
        }

        public MemberInfoModifiers Modifiers
        {
            get
            {
                // The cast keeps the numeric value of the stored flags. The Is* properties below
                // test those bits against MemberInfoModifiers constants.
                return (MemberInfoModifiers)_modifiers;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this type is hiding an inherited
        /// member with the same name.
        /// </summary>
        bool ITypeInfo.IsNew
        {
            get
            {
                // The test is true only when every bit of New is present, so other modifiers set
                // alongside it do not affect the result.
                return (this.Modifiers & MemberInfoModifiers.New) == MemberInfoModifiers.New;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this type has a public
        /// access modifier.
        /// </summary>
        bool ITypeInfo.IsPublic
        {
            get
            {
                return (this.Modifiers & MemberInfoModifiers.Public) == MemberInfoModifiers.Public;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this type has a protected
        /// access modifier.
        /// </summary>
        bool ITypeInfo.IsProtected
        {
            get
            {
                return (this.Modifiers & MemberInfoModifiers.Protected) == MemberInfoModifiers.Protected;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this type has an internal
        /// access modifier.
        /// </summary>
        bool ITypeInfo.IsInternal
        {
            get
            {
                return (this.Modifiers & MemberInfoModifiers.Internal) == MemberInfoModifiers.Internal;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this type has a private
        /// access modifier.
        /// </summary>
        bool ITypeInfo.IsPrivate
        {
            get
            {
                return (this.Modifiers & MemberInfoModifiers.Private) == MemberInfoModifiers.Private;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this type is abstract.
        /// </summary>
        bool ITypeInfo.IsAbstract
        {
            get
            {
                return (this.Modifiers & MemberInfoModifiers.Abstract) == MemberInfoModifiers.Abstract;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this type is sealed.
        /// </summary>
        bool ITypeInfo.IsSealed
        {
            get
            {
                return (this.Modifiers & MemberInfoModifiers.Sealed) == MemberInfoModifiers.Sealed;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this type is static.
        /// </summary>
        bool ITypeInfo.IsStatic
        {
            get
            {
                return (this.Modifiers & MemberInfoModifiers.Static) == MemberInfoModifiers.Static;
            }
        }

        IProjectInfo ITypeInfo.Project
        {
            get
            {
                // The project is looked up by name in the currently open solution on every call.
                // The result is null when there is no stored name, no open solution, or no project
                // with that name.
                if (_projectName != null)
                {
                    IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
                    if (projectService.CurrentOpenSolution != null)
                    {
                        IProject project = projectService.CurrentOpenSolution.GetProjectByProjectName(_projectName);
                        if (project != null)
                            return CodeElementInfoFactory.GetProjectInfo(project);
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Get a collection with all project files where this type is declared
        /// </summary>
        public IProjectFileInfo[] GetProjectFiles()
        {
            // Files captured by the constructor are returned as they are. Otherwise they are
            // worked out from the current version of this type each time, because the result is
            // not stored.
            if (_projectFiles != null)
            {
                return _projectFiles;
            }

            IProjectFileInfo[] projectFilesInfo = null;
            ITypeInfo typeInfo = ChangedCodeElementInfoFactory.GetChangedCodeElementInfo(this) as ITypeInfo;

            // Only an IClassBase yields files. Any other resolved type, or none at all, makes the
            // method return null and not an empty array.
            IClassBase currentClass = CodeElementFactory.GetType(typeInfo) as IClassBase;
            if (currentClass != null)
            {
                TypeDeclarationListDictionary typeDeclarations = currentClass.TypeDeclarations;
                int colCount = typeDeclarations.Count;
                projectFilesInfo = new IProjectFileInfo[colCount];
                for (int i = 0; i < colCount; i++)
                {
                    projectFilesInfo[i] = CodeElementInfoFactory.GetProjectFileInfo(typeDeclarations[i].ProjectFile);
                }
            }
            return projectFilesInfo;
        }

        void ITypeInfo.SetModifier(MemberInfoModifiers newModifier)
        {
            // The change is passed on to the shared static helper in CodeElementInfo, with this
            // type as the target element.
            CodeElementInfo.SetModifier(this, newModifier);
        }

        /// <summary>
        /// Check if the current type is derived from the specified type 
        /// </summary>
        /// <param name="fullTypeName">The type name with namespace to compare</param>
        /// <returns></returns>
        bool ITypeInfo.IsAssignableFrom(string fullTypeName)
        {
            ITypeInfo typeInfo = ChangedCodeElementInfoFactory.GetChangedCodeElementInfo(this) as ITypeInfo;
            IClassInterface currentType = CodeElementFactory.GetType(typeInfo) as IClassInterface;
            // Passing true makes IsInheritedFrom walk the whole chain of base classes recursively,
            // not just the direct ones.
            return currentType != null && IsInheritedFrom(currentType, fullTypeName, true);
        }

        /// <summary>
        /// Check if the current type implements the specific interface 
        /// </summary>
        /// <param name="fullInterfaceName">The interface name with namespace to compare</param>
        /// <returns></returns>
        bool ITypeInfo.IsImplementsInterface(string fullInterfaceName)
        {
            ITypeInfo typeInfo = ChangedCodeElementInfoFactory.GetChangedCodeElementInfo(this) as ITypeInfo;
            IClassInterface currentType = CodeElementFactory.GetType(typeInfo) as IClassInterface;
            // Passing false limits the check to the type's direct base classes. An interface that
            // is reached only through a base class therefore gives false.
            return currentType != null && IsInheritedFrom(currentType, fullInterfaceName, false);
        }

        /// <summary>
        /// Returns the attributes applied to the current type
        /// </summary>
        /// <returns></returns>
        IAttributeSectionInfo[] ITypeInfo.GetAttributes()
        {
            IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            // In memory mode the attributes are worked out again on every call and the cache field
            // is left alone.
            if (parserService.Optimization == OptimizeFor.Memory)
            {
                // non optimized version
                return ElementInfo.GetAttributes(this);
            }

            // In speed mode the first result is kept. The field is NonSerialized, so a
            // deserialized copy starts without a cache.
            if (_attributeSectionInfo == null)
            {
                _attributeSectionInfo = ElementInfo.GetAttributes(this);
            }
            return _attributeSectionInfo;
        }

        void ITypeInfo.AddAttribute(string attributeName, string[] arguments)
        {
            // This overload applies the attribute with AttributeTargets.All.
            ElementInfo.AddAttribute(this, AttributeTargets.All, attributeName, arguments);
            // need to update the AttributeSection for the type
            IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            // The cache is rebuilt straight after the change so that the next GetAttributes call
            // in speed mode includes the new attribute.
            if (parserService.Optimization == OptimizeFor.Speed)
            {
                _attributeSectionInfo = ElementInfo.GetAttributes(this);
            }
        }

        void ITypeInfo.AddAttribute(AttributeTargets targets, string attributeName, string[] arguments)
        {
            ElementInfo.AddAttribute(this, targets, attributeName, arguments);
            // need to update the AttributeSection for the type
            IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            if (parserService.Optimization == OptimizeFor.Speed)
            {
                _attributeSectionInfo = ElementInfo.GetAttributes(this);
            }
        }

        /// <summary>
        /// Get all types inherited from the current type. 
        /// Note: If a class inherit an interface is returning the base interfaces to
        /// so you need to check each base type
        /// </summary>
        /// <returns></returns>
        public ITypeInfo[] GetBaseTypes()
        {
            // Case sensitivity starts as true and is replaced by the first declaration's project
            // setting when that declaration has a unit.
            bool caseSensitive = true;
            IClassInterface currentClass = CodeElementFactory.GetType(this) as IClassInterface;
            if (currentClass != null && currentClass.TypeDeclarations != null && currentClass.TypeDeclarations.Count > 0)
            {
                ITypeDeclaration firstDeclaration = currentClass.TypeDeclarations.FirstDeclaration;
                caseSensitive = firstDeclaration.Unit != null ? firstDeclaration.Unit.Project.CaseSensitive : true;
                // The parser is asked to resolve base classes only when base types are declared
                // but no base classes have been resolved yet. This fills BaseClasses before it is
                // read below.
                if (currentClass.BaseTypes != null && currentClass.BaseTypes.Count > 0
                    && currentClass.BaseClasses != null && currentClass.BaseClasses.Count == 0)
                {
                    if (currentClass.BaseTypes.Count == 0 || currentClass.BaseClasses.Count > 0)
                        return null;

                    IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
                    parserService.UpdateClassInterfaceBaseTypesAndMembers(currentClass, caseSensitive, false);
                }

                // This can return an empty array when nothing resolves. It returns null when the
                // type is not an IClassInterface or has no declarations.
                ClassCollection baseTypeCollection = currentClass.BaseClasses;
                int count = baseTypeCollection.Count;
                return CodeElementInfoFactory.GetTypeInfoArray(baseTypeCollection.GetArray());
            }
            return null;
        }

        void ITypeInfo.Move(string newFileName, string namespaceName)
        {
            IClassBase type = CodeElementFactory.GetType(this) as IClassBase;
            IProjectFile projFile = null;
            // Only the first project file is used as the source of the move. When the type has no
            // files, the method returns without doing anything.
            IProjectFileInfo[] fileInfo = GetProjectFiles();
            if (fileInfo != null && fileInfo.Length > 0)
            {
                projFile = CodeElementFactory.GetProjectFile(fileInfo[0]);
            }

            if (projFile != null)
            {
                Hashtable assemblyReferences = null;
                // The regions where the type is used and the assembly references found by the
                // search are both passed on to the move command.
                ProjectFileSortedRegionsDictionary fileRegions = RefactoringWrapper.RunSearchForTypeCommand(projFile, type, null, true, out assemblyReferences, false);
                using (SaveMoveTypeCommand cmd = new SaveMoveTypeCommand(projFile, namespaceName, newFileName, type, fileRegions, assemblyReferences))
                {
                    cmd.Run();
                }
            }
        }
        #endregion

        #region ISerializable methods
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("_name", _name, typeof(string));
            info.AddValue("_classType", _classType, typeof(ClassInfoType));
            // Parent and Namespace are written, not the raw fields, so a deserialized copy starts
            // from their current versions. The attribute cache is never written.
            info.AddValue("_parent", Parent, typeof(ITypeInfo));
            info.AddValue("_namespaceInfo", Namespace, typeof(INamespaceInfo));
            info.AddValue("_caseSensitive", _caseSensitive, typeof(bool));
            info.AddValue("_modifiers", _modifiers, typeof(MemberModifiers));
            info.AddValue("_projectName", _projectName, typeof(string));
            info.AddValue("_projectFiles", _projectFiles, typeof(IProjectFileInfo[]));
        }
        #endregion

        #region private methods

        /// <summary>
        /// The direct base classes are compared with fullTypeName. When processBaseTypes is true,
        /// the method recurses into each base class that has base types of its own. For example,
        /// with C : B and B : A, IsAssignableFrom("A") first finds that B is not "A". It then
        /// recurses into B and matches A, so it returns true.
        /// </summary>
        private bool IsInheritedFrom(IClassInterface currentClass, string fullTypeName, bool processBaseTypes)
        {
            bool caseSensitive = true;
            IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            if (currentClass != null && currentClass.TypeDeclarations != null && currentClass.TypeDeclarations.Count > 0)
            {
                ITypeDeclaration firstDeclaration = currentClass.TypeDeclarations.FirstDeclaration;
                // Each recursive call works out case sensitivity again from that base type's own
                // first declaration. A type with no declarations is compared case-sensitively.
                caseSensitive = firstDeclaration.Unit != null ? firstDeclaration.Unit.Project.CaseSensitive : true;
                if (currentClass.BaseTypes != null && currentClass.BaseTypes.Count > 0
                    && currentClass.BaseClasses != null && currentClass.BaseClasses.Count == 0)
                {
                    if (currentClass.BaseTypes.Count == 0 || currentClass.BaseClasses.Count > 0)
                        return false;
                    // This resolves BaseClasses just before the loop reads them, in the same way
                    // as GetBaseTypes.
                    parserService.UpdateClassInterfaceBaseTypesAndMembers(currentClass, caseSensitive, false);
                }

                ClassCollection baseTypeCollection = currentClass.BaseClasses;
                int count = baseTypeCollection.Count;
                for (int i = 0; i < count; i++)
                {
                    IClassInterface baseType = baseTypeCollection[i];
                    // Base classes for which HasBaseType(currentClass) is true are skipped
                    // entirely. They are neither compared nor recursed into.
                    if (!baseType.HasBaseType(currentClass))
                    {
                        // When the base type sits in the parser's global namespace, only its bare
                        // name is compared. A base Foo in that namespace therefore matches "Foo".
                        string fullyQualifiedName = baseType.FullyQualifiedName;
                        // remove the global namespace if set by user
                        if (baseType.Namespace != null && baseType.Namespace.FullyQualifiedName != null
                            && baseType.Namespace.FullyQualifiedName.Length == parserService.GlobalNamespace.Length
                            && string.Compare(parserService.GlobalNamespace, baseType.Namespace.FullyQualifiedName, StringComparison.Ordinal) == 0)
                        {
                            fullyQualifiedName = baseType.Name;
                        }

                        // The length check rejects names of a different length before the string
                        // comparison. The comparison is ordinal, and ignores case when the project
                        // is not case sensitive.
                        if (fullyQualifiedName != null && fullTypeName != null && fullyQualifiedName.Length == fullTypeName.Length)
                        {
                            if (string.Compare(fullyQualifiedName, fullTypeName, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                return true;
                            }
                        }

                        // A base class whose name equals the current class's own full name is
                        // skipped without recursing into it.
                        if (fullyQualifiedName != null && currentClass.FullyQualifiedName != null
                            && fullyQualifiedName.Length == currentClass.FullyQualifiedName.Length)
                        {
                            if (string.Compare(fullyQualifiedName, currentClass.FullyQualifiedName, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                continue;
                            }
                        }

                        // Recursion always passes true, so once the walk has started it keeps
                        // going down the whole chain of bases.
                        if (processBaseTypes && baseType.BaseTypes != null && baseType.BaseTypes.Count > 0)
                        {
                            // recursively call each base type
                            if (IsInheritedFrom(baseType, fullTypeName, true))
                            {
                                return true;
                            }
                            else
                            {
                                continue;
                            }
                        }
                    }
                }
            }
            return false;
        }
        #endregion

        #region CompareTo protected method
        protected override int CompareTo(IElementInfo elementInfo)
        {
            if (elementInfo is ITypeInfo)
            {
                ITypeInfo comparedTypeInfo = (ITypeInfo)elementInfo;

                // A different name gives -1 whichever side is compared. So 0 means only that the
                // name, the parent chain and the namespace all match.
                if (_name != comparedTypeInfo.Name)
                    return -1;

                // When only this type has a parent it sorts after the other (1). When only the
                // other has one, this returns -1.
                if (_parent != null && comparedTypeInfo.Parent == null)
                {
                    return 1;
                }
                else if (_parent == null && comparedTypeInfo.Parent != null)
                {
                    return -1;
                }
                else if (_parent != null && comparedTypeInfo.Parent != null)
                {
                    // Here the stored parent is compared with the other type's mapped Parent,
                    // which recurses up both parent chains.
                    int result = _parent.CompareTo(comparedTypeInfo.Parent);
                    if (result != 0)
                        return result;
                }

                // When this type has no namespace, the result is 0 whatever namespace the other
                // type has.
                if (_namespaceInfo != null)
                    return _namespaceInfo.CompareTo(comparedTypeInfo.Namespace);
                return 0;
            }
            // Any element that is not an ITypeInfo never compares equal.
            return -1;
        }
        #endregion
    }
}
