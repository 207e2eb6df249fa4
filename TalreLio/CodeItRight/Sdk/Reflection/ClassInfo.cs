/*
 * Wraps code-model types in serializable info objects and runs edits on them through command
 * objects. TypeInfo and the delegate and enum info classes keep no live type; each method looks it
 * up again with CodeElementFactory.GetType(this) and turns what it finds back into info objects
 * with CodeElementInfoFactory. Edit methods first find a project file, then run a Save…Command
 * inside a using block, and do nothing when a lookup fails. VisualStudioInfo reads and writes
 * Windows Forms designer options through the package service. The two XAML info classes store
 * copied tag data and compare by equality only.
 */
using System;
using System.Runtime.Serialization;

using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Sdk.Commands;
using TalreLio.Core.Services;

namespace TalreLio.CodeItRight.Sdk.Reflection
{
    /// <summary>
    /// Shared base for class, interface, module and struct info. Its methods return null rather
    /// than an empty array when the looked-up type does not have the needed shape.
    /// </summary>
    [Serializable]
    abstract public class TypeInfo: TypeBaseInfo
    {
        #region Constructors
        public TypeInfo(IType type) : base(type) { }
        protected TypeInfo(SerializationInfo info, StreamingContext context) : base(info, context) { }
        #endregion

        #region Properties
        public override string DisplayName
        {
            get
            {
                // Drops everything from the first backtick onward, so a generic name such as
                // "List`1" is shown as "List". A null Name is returned unchanged.
                if (Name != null)
                {
                    int pos = Name.IndexOf('`');
                    if (pos >= 0)
                    {
                        return Name.Substring(0, pos);
                    }
                }
                return Name;
            }
        }
        #endregion

        #region Methods
        public ITypeInfo[] GetInnerTypes()
        {
            // The "as" cast yields null both when the lookup fails and when the type cannot hold
            // inner types, and callers then get null.
            IClassBase type = CodeElementFactory.GetType(this) as IClassBase;
            if (type != null)
            {
                return CodeElementInfoFactory.GetTypeInfoArray(type.InnerTypeMembers.GetArray());
            }
            return null;            
        }

        public IMemberInfo[] GetFields()
        {
            IClassInterface type = CodeElementFactory.GetType(this) as IClassInterface;

            if (type != null)
            {
                // populate fields
                FieldCollection fields = type.Fields;

                // A type with a null Fields collection also gives null here, not an empty array.
                if(fields != null)
                    return CodeElementInfoFactory.GetMemberInfoArray(fields.GetArray());
                else
                    return null;
            }
            return null;
        }

        public IMemberInfo[] GetMethods()
        {
            IClassInterface type = CodeElementFactory.GetType(this) as IClassInterface;

            if (type != null)
            {
                // populate methods
                MethodCollection methods = type.Methods;
                
                // As in GetFields, a null Methods collection gives null rather than an empty
                // array.
                if(methods != null)
                    return CodeElementInfoFactory.GetMemberInfoArray(methods.GetArray());
                else
                    return null;
            }
            return null;
        }

        public IMemberInfo[] GetMembers()
        {
            return GetMembers(false);
        }

        public IMemberInfo[] GetMembers(bool includeBaseTypeMembers)
        {
            IClassInterface type = CodeElementFactory.GetType(this) as IClassInterface;

            if (type != null)
            {
                // A new collection is filled on every call, so callers never share the result.
                MemberCollection members = new MemberCollection();

                // populate members
                PopulateTypeMembers(members, type, includeBaseTypeMembers);
            
                return CodeElementInfoFactory.GetMemberInfoArray(members.GetArray());
            }
            return null;
        }

        public IMemberInfo[] SearchMember(string memberName)
        {
            return SearchMember(memberName, false);
        }

        public IMemberInfo[] SearchMember(string memberName, bool includeBaseTypeMembers)
        {
            System.Collections.ArrayList memberInfoArray = new System.Collections.ArrayList();

            // When base-type members are requested, the member list can start a parser pass that
            // resolves base types; see PopulateTypeMembers.
            IMemberInfo[] members = GetMembers(includeBaseTypeMembers);
            if (members != null)
            {
                int len = members.Length;
                for (int i = 0; i < len; ++i)
                {
                    IMemberInfo member = members[i];
                    if (member != null)
                    {
                        // Case sensitivity comes from each member, not from the caller. For
                        // example, "foo" matches a member "Foo" only when that member's
                        // CaseSensitive is false.
                        bool cs = member.CaseSensitive;
                        // Comparing lengths first skips the culture comparison for most members. A
                        // null memberName matches nothing.
                        if (member.Name != null && memberName != null && member.Name.Length == memberName.Length)
                            if (String.Compare(member.Name, memberName, cs ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase) == 0)
                            {
                                memberInfoArray.Add(member);
                            }
                    }
                }
            }
            // Always returns an array, which is empty when nothing matches or when GetMembers gave
            // null.
            IMemberInfo[] outMemberInfoArray = new IMemberInfo[memberInfoArray.Count];
            memberInfoArray.CopyTo(outMemberInfoArray, 0);
            return outMemberInfoArray;
        }

        /// <summary>
        /// Adds an interface to the type's implemented list. The interface is looked up by full
        /// name from the namespace of the type's first declaration, and the change is written to
        /// that declaration's project file.
        /// </summary>
        public void ImplementInterface(string fullTypeName)
        {
            IProjectFile pf = null;
            IClassInterface ci = null;

            IType type = CodeElementFactory.GetType(this);
            if (type != null)
            {
                // get the ProjectFile
                ITypeDeclaration td = type.TypeDeclarations.FirstDeclaration;
                if (td != null)
                {
                    pf = td.ProjectFile;

                    // get the IClassInterface declaration
                    INamespaceDeclaration nd = td.NamespaceDeclaration;
                    // _caseSensitive comes from the base class. A name that does not resolve to an
                    // IClassInterface leaves ci null, and the method then does nothing.
                    ci = nd.SearchType(fullTypeName, true, _caseSensitive, false) as IClassInterface;
                }
            }

            // Save the implement interface
            if (pf != null && ci != null)
            {
                using (SaveImplementInterfaceCommand cmd = new SaveImplementInterfaceCommand(type, ci, pf))
                {
                    cmd.Run();
                }
            }
        }

        /// <summary>
        /// Uses the same interface lookup as ImplementInterface, but the remove command is given
        /// only the type and interface, with no project file.
        /// </summary>
        public void RemoveInterfaceImplementation(string fullTypeName)
        {
            IClassInterface ci = null;

            IType type = CodeElementFactory.GetType(this);
            if (type != null)
            {
                ITypeDeclaration td = type.TypeDeclarations.FirstDeclaration;
                if (td != null)
                {
                    INamespaceDeclaration nd = td.NamespaceDeclaration;
                    ci = nd.SearchType(fullTypeName, true, _caseSensitive, false) as IClassInterface;
                }
            }

            if (type != null && ci != null)
            {
                using (SaveRemoveInterfaceImplementationCommand cmd = new SaveRemoveInterfaceImplementationCommand(type, ci))
                {
                    cmd.Run();
                }
            }
        }

        /// <summary>
        /// Adds member source text to the type. An explicit projectFileInfo chooses the target
        /// file; otherwise the first declaration's file is used.
        /// </summary>
        public void AddMember(IProjectFileInfo projectFileInfo, string text)
        {
            IProjectFile projectFile = null;

            IType type = CodeElementFactory.GetType(this);
            if (type != null)
            {
                if (projectFileInfo != null)
                {
                    projectFile = CodeElementFactory.GetProjectFile(projectFileInfo);
                }
                else
                {
                    // When projectFileInfo is null, the type must have a first declaration for
                    // this line to work.
                    projectFile = type.TypeDeclarations.FirstDeclaration.ProjectFile;
                }
            }

            if (projectFile != null)
            {
                using (SaveAddMemberCommand cmd = new SaveAddMemberCommand(type, text, projectFile))
                {
                    cmd.Run();
                }
            }
        }

        /// <summary>
        /// Works like AddMember, but also passes the resolved member before which the command
        /// places the new text.
        /// </summary>
        public void InsertMember(IMemberInfo memberInfoToInsertBefore, IProjectFileInfo projectFileInfo, string text)
        {
            IProjectFile projectFile = null;

            IType type = CodeElementFactory.GetType(this);
            if (type != null)
            {
                if (projectFileInfo != null)
                {
                    projectFile = CodeElementFactory.GetProjectFile(projectFileInfo);
                }
                else
                {
                    projectFile = type.TypeDeclarations.FirstDeclaration.ProjectFile;
                }
            }

            // The member is looked up even when no project file is found; it is only used when the
            // command runs.
            IMember memberToInsertBefore = CodeElementFactory.GetMember(memberInfoToInsertBefore);

            if (projectFile != null)
            {
                using (SaveAddMemberCommand cmd = new SaveAddMemberCommand(type, text, projectFile, memberToInsertBefore))
                {
                    cmd.Run();
                }
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Adds the type's own members first. It then adds each base class's members depth-first,
        /// so for C : B : A the order is C, then B, then A.
        /// </summary>
        private static void PopulateTypeMembers(MemberCollection members, IClassInterface type, bool includeBaseTypeMembers)
        {
            members.AddRange(type.InnerMembers);

            if (includeBaseTypeMembers)
            {
                // Taken together, these checks ask whether the type lists base types but has no
                // resolved base classes yet, which is the only case where resolving is needed.
                if (((IClassBase)type).BaseTypes != null && ((IClassBase)type).BaseTypes.Count > 0 &&
                    ((IClassBase)type).BaseClasses != null && ((IClassBase)type).BaseClasses.Count == 0 &&
                    ((IClassBase)type).BaseTypes.Count != 0 && ((IClassBase)type).BaseClasses.Count <= 0)
                {
                    // Stays false unless the first declaration leads to a project that reports
                    // case sensitivity.
                    bool cs = false;
                    if (((IType)type).TypeDeclarations != null && ((IType)type).TypeDeclarations.Count > 0 &&
                        ((IType)type).TypeDeclarations[0].ProjectFile != null &&
                        ((IType)type).TypeDeclarations[0].ProjectFile.Project != null)
                    {
                        cs = type.TypeDeclarations[0].ProjectFile.Project.CaseSensitive;
                    }

                    // Resolve base types
                    IParserService ps = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
                    // This must run before BaseClasses is read below. Otherwise unresolved bases
                    // would be skipped and their members would be missing from the result.
                    ps.UpdateClassInterfaceBaseTypesAndMembers(type, cs, false);
                }

                // Recurse into base types
                ClassCollection bcs = type.BaseClasses;
                int numOfClasses = bcs.Count;

                for (int i = 0; i < numOfClasses; i++)
                {
                    IClassInterface baseClass = bcs[i];
                    // Null entries are skipped, so a base that could not be found adds nothing and
                    // does not stop the walk.
                    if (baseClass != null)
                    {
                        PopulateTypeMembers(members, baseClass, includeBaseTypeMembers);
                    }
                }
            }
        }
        #endregion
    }
  
    /// <summary>
    /// Everything a class needs comes from TypeInfo; this class only supplies the IClassInfo
    /// contract.
    /// </summary>
    [Serializable]
    public class ClassInfo : TypeInfo, IClassInfo
    {
        #region Constructors
        public ClassInfo(IType type) : base(type) { }
        protected ClassInfo(SerializationInfo info, StreamingContext context) : base(info, context) { }
        #endregion
    }

    /// <summary>
    /// Derives from TypeBaseInfo directly, so delegates get no member listing or editing methods.
    /// </summary>
    [Serializable]
    public class DelegateInfo : TypeBaseInfo, IDelegateInfo
    {
        #region Construtors
        public DelegateInfo(IType type) : base(type) { }
        protected DelegateInfo(SerializationInfo info, StreamingContext context) : base(info, context) { }
        #endregion

        #region Properties
        public override string DisplayName
        {
            get
            {
                // Same backtick trimming as TypeInfo.DisplayName.
                if (Name != null)
                {
                    int pos = Name.IndexOf('`');
                    if (pos >= 0)
                    {
                        return Name.Substring(0, pos);
                    }
                }
                return Name;
            }
        }
        #endregion

        #region Methods
        IReturnTypeInfo IDelegateInfo.ReturnType
        {
            // Through this interface the return type is always null; the signature has to be read
            // from GetMethod.
            get { return null; }
        }

        IMethodInfo IDelegateInfo.GetMethod()
        {
            // The delegate's signature is shown as its Invoke method, turned into an info object.
            IDelegate type = CodeElementFactory.GetType(this) as IDelegate;
            if (type != null)
            {
                return CodeElementInfoFactory.GetMethodInfo(type.InvokeMethod);
            }
            return null;
        }
        #endregion
    }

    [Serializable]
    public class EnumInfo : TypeBaseInfo, IEnumInfo
    {
        #region Constructors
        public EnumInfo(IType type) : base(type) { }
        protected EnumInfo(SerializationInfo info, StreamingContext context) : base(info, context) { }
        #endregion

        #region Methods
        /// <summary>
        /// Returns null when the looked-up type is not an enum.
        /// </summary>
        IMemberInfo[] IEnumInfo.GetMembers()
        {
            IEnum type = CodeElementFactory.GetType(this) as IEnum;
            if (type != null)
            {                
                return CodeElementInfoFactory.GetMemberInfoArray(type.Members.GetArray());
            }
            return null;
        }

        /// <summary>
        /// Changes the enum's underlying integral type to the given System.Type and writes the
        /// change to the first declaration's file.
        /// </summary>
        void IEnumInfo.SetMemberType(Type type)
        {
            IProjectFile projectFile = null;

            IEnum enumType = CodeElementFactory.GetType(this) as IEnum;
            if (enumType != null)
            {
                // Requires the enum to have a first declaration; if the lookup fails, projectFile
                // stays null and nothing runs.
                projectFile = enumType.TypeDeclarations.FirstDeclaration.ProjectFile;
            }

            if (projectFile != null)
            {
                using (SaveSetIntegralTypeCommand cmd = new SaveSetIntegralTypeCommand(enumType, projectFile, type))
                {
                    cmd.Run();
                }
            }
        }
        #endregion
    }

    [Serializable]
    public class InterfaceInfo : TypeInfo, IInterfaceInfo
    {
        #region Constructors
        public InterfaceInfo(IType type) : base(type) { }
        protected InterfaceInfo(SerializationInfo info, StreamingContext context) : base(info, context) { }
        #endregion
    }

    [Serializable]
    public class ModuleInfo : TypeInfo, IModuleInfo
    {
        #region Constructors
        public ModuleInfo(IType type) : base(type) { }
        protected ModuleInfo(SerializationInfo info, StreamingContext context) : base(info, context) { }
        #endregion
    }

    [Serializable]
    public class StructInfo : TypeInfo, IStructInfo
    {
        #region Constructors
        public StructInfo(IType type) : base(type) { }
        protected StructInfo(SerializationInfo info, StreamingContext context) : base(info, context) { }
        #endregion
    }

    [Serializable]
    public class VisualStudioInfo : ElementInfo, IVisualStudioInfo
    {
        #region Constructors
        public VisualStudioInfo()
        {}
        #endregion

        #region Methods
        /// <summary>
        /// Reads one option from the "WindowsFormsDesigner\&lt;page&gt;" category. For page
        /// "General" the category is "WindowsFormsDesigner\General". A null result may mean a
        /// missing service, a missing option or a caught exception.
        /// </summary>
        object IVisualStudioInfo.GetWindowsFormsDesignerProperty(string page, string propertyName)
        {
            try
            {
                IPackageService ps = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
                if (ps != null)
                {
                    System.ComponentModel.Design.IDesignerOptionService dos = 
                        (System.ComponentModel.Design.IDesignerOptionService)ps.GetService(typeof(System.ComponentModel.Design.IDesignerOptionService));
                    if (dos != null)
                    {
                        // The invariant culture keeps the category path the same whatever the UI
                        // culture is.
                        return dos.GetOptionValue(string.Format(System.Globalization.CultureInfo.InvariantCulture, WindowsFormsDesignerCategoryPattern, page), propertyName);
                    }
                }
            }
            catch (Exception)
            {}
            return null;
        }

        /// <summary>
        /// Writes one designer option in the same category. Any exception is swallowed, so a failed
        /// write looks the same to the caller as a successful one.
        /// </summary>
        void IVisualStudioInfo.SetWindowsFormsDesignerProperty(string page, string propertyName, object value)
        {
            try
            {
                IPackageService ps = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
                if (ps != null)
                {
                    System.ComponentModel.Design.IDesignerOptionService dos = 
                        (System.ComponentModel.Design.IDesignerOptionService)ps.GetService(typeof(System.ComponentModel.Design.IDesignerOptionService));
                    if (dos != null)
                    {
                        dos.SetOptionValue(string.Format(System.Globalization.CultureInfo.InvariantCulture, WindowsFormsDesignerCategoryPattern, page), propertyName, value);
                    }
                }
            }
            catch (Exception)
            {}
        }

        protected override int CompareTo(IElementInfo compValue)
        {
            // Every VisualStudioInfo compares equal to any element.
            return 0;
        }
        #endregion

        #region Constants
        private const string WindowsFormsDesignerCategoryPattern = @"WindowsFormsDesigner\{0}";
        #endregion
    }

    /// <summary>
    /// Holds an attribute's name, namespace and owning tag. The namespace is not set by the
    /// constructor, so it is null until assigned.
    /// </summary>
    [Serializable()]
    public class XamlTagAttributeInfo : ElementInfo, IXamlTagAttributeInfo
    {
        #region Fields
        private string _name;
        private string _namespace;
        private IXamlTagInfo _parent;
        #endregion

        #region Constructors
        public XamlTagAttributeInfo(string name, IXamlTagInfo parent)
        {
            _name = name;
            _parent = parent;
        }
        #endregion

        #region Properties
        IXamlTagInfo IXamlTagAttributeInfo.Parent
        {
            get { return _parent; }
        }

        string IXamlTagAttributeInfo.Name
        {
            get { return _name; }
            set { _name = value; }
        }

        string IXamlTagAttributeInfo.Namespace
        {
            get { return _namespace; }
            set { _namespace = value; }
        }
        #endregion

        #region Methods
        int IComparable.CompareTo(object value)
        {
            // An argument that is not an attribute info becomes null and so compares as -1.
            return CompareTo(value as IXamlTagAttributeInfo);
        }

        protected override int CompareTo(IElementInfo elementInfo)
        {
            IXamlTagAttributeInfo xamlTagAttributeInfo = elementInfo as IXamlTagAttributeInfo;
            if (xamlTagAttributeInfo != null)
            {
                return CompareTo(xamlTagAttributeInfo);
            }
            // Any element of another kind is treated as different.
            return -1;
        }

        /// <summary>
        /// Tests equality only: it returns 0 when name, namespace and parent all match, otherwise
        /// -1 and never 1, so it cannot be used for sorting.
        /// </summary>
        protected virtual int CompareTo(IXamlTagAttributeInfo compValue)
        {
            if (compValue != null)
            {
                // The string != operator compares ordinally and case-sensitively.
                if (_name != compValue.Name) return -1;
                if (_namespace != compValue.Namespace) return -1;
                // The owning tags are compared with the tag's own CompareTo, so attributes with
                // the same name on different tags are different.
                if (_parent.CompareTo(compValue.Parent) != 0) return -1;

                return 0;
            }
            return -1;                
        }
        #endregion
    }

    /// <summary>
    /// A XAML tag is identified by its name, namespace, project file and index together.
    /// </summary>
    [Serializable()]
    public class XamlTagInfo : ElementInfo, IXamlTagInfo
    {
        #region Fields
        private string _name;
        private int _index;
        private IProjectFileInfo _projectFileInfo;
        private string _namespace;
        #endregion

        #region Constructors
        public XamlTagInfo(IXamlTag tag, IProjectFileInfo projectFileInfo, int index)
        {
            // Only the tag's name and namespace are copied; no reference to the tag itself is
            // kept.
            _name = tag.Name;
            _namespace = tag.Namespace;
            // The index is supplied by the caller, so two tags with the same name in one file are
            // told apart only by it.
            _index = index;
            _projectFileInfo = projectFileInfo;
        }
        #endregion

        #region Properties
        int IXamlTagInfo.Index
        {
            get { return _index; }
        }

        IProjectFileInfo IXamlTagInfo.ProjectFile
        {
            get { return _projectFileInfo; }
        }

        string IXamlTagInfo.Name
        {
            get { return _name; }
            set { _name = value; }
        }

        string IXamlTagInfo.Namespace
        {
            get { return _namespace; }
            set { _namespace = value; }
        }
        #endregion

        #region Methods
        int IComparable.CompareTo(object value)
        {
            // A non-tag argument becomes null and compares as -1.
            return CompareTo(value as IXamlTagInfo);
        }

        protected override int CompareTo(IElementInfo elementInfo)
        {
            IXamlTagInfo compValue = elementInfo as IXamlTagInfo;
            if (compValue != null)
            {
                return CompareTo(compValue);
            }
            return -1;
        }

        /// <summary>
        /// Equality only, as in XamlTagAttributeInfo: 0 when all four values match, -1 otherwise.
        /// The string checks come before the project-file comparison.
        /// </summary>
        protected virtual int CompareTo(IXamlTagInfo compValue)
        {
            if (compValue != null)
            {
                if (_name != compValue.Name) return -1;
                if (_namespace != compValue.Namespace) return -1;
                // The project file is compared with its own CompareTo, so tags from different
                // files differ even when name and index are the same.
                if (_projectFileInfo.CompareTo(compValue.ProjectFile) != 0) return -1;
                if (_index != compValue.Index) return -1;

                return 0;
            }
            return -1;
        }
        #endregion
    }
}
