using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Globalization;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;
using System.IO;
using TalreLio.CodeItRight.Sdk.Core;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Reflection;
using TalreLio.CodeItRight.Sdk.Utils;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using CategoryAttribute = TalreLio.CodeItRight.Sdk.Core.Rules.CategoryAttribute;

namespace TalreLio.CodeItRight.Sdk.Rules
{
	/// <summary>
	/// Rule state is binary-serializable: the fields marked NonSerialized hold caches and display
	/// data that are rebuilt or set again after deserialization, while the serialized ones carry
	/// the settings, the element, the note and the project-relative path.
	/// </summary>
	[Serializable]
	public abstract class AbstractRuleBase: IRule, IDisposable, ICloneable
	{		
        #region Constants

        /// <summary>
        /// Format with two arguments: {0} receives FileUtilityService.InstalledAppPath, placed
        /// directly before the help folder with no separator added, so that path must already end
        /// in one; {1} receives the rule's runtime type name as the page name.
        /// </summary>
        private const string UrlPattern =
            "mk:@MSITStore:{0}Help\\CodeIt.Right.chm::/Html/{1}.htm";
        /// <summary>
        /// Prefix tested against the category by IsStyleCopRule; only a category longer than it
        /// that starts with it counts.
        /// </summary>
        private const string StyleCopRuleNamePart = "StyleCop.";
        /// <summary>
        /// Label used as the file for project elements; the leading space is part of the value, and
        /// File and ResolveProjectFileName both return it.
        /// </summary>
        private const string ProjectPropertiesName = " Project Properties";
        /// <summary>
        /// Label used as the file for solution and IVisualStudioInfo elements, in both File and
        /// ResolveProjectFileName.
        /// </summary>
        private const string VSPropertiesName = "Properties";

        #endregion

        #region Fields

        #region Non-Serialized

        /// <summary>
        /// Backing delegate for DefaultCorrectionOptionIndexChanged; it is not serialized, so
        /// subscribers are gone after binary deserialization and have to subscribe again.
        /// </summary>
        [NonSerialized]
        private EventHandler _defaultCorrectionOptionIndex_Changed;
        /// <summary>
        /// Caches where null means not yet computed: FileName rebuilds _fileName from
        /// _relativePath, and ItemName fills _itemName from ResolveItemName.
        /// </summary>
        [NonSerialized]
        private string _fileName, _itemName;
        /// <summary>
        /// Optional element set through SetDisplayedElement; location lookups try it before
        /// Element, and the edit point methods use only this one.
        /// </summary>
        [NonSerialized]
        private object _elementToDisplay;
        /// <summary>
        /// Category cache; while it is null the Category getter reads the CategoryAttribute again.
        /// </summary>
        [NonSerialized]
        private string _category;
        /// <summary>
        /// Type list built from Targets by GetTypeTargets on its first call and returned as is
        /// afterwards.
        /// </summary>
        [NonSerialized]
        private Type[] _typeTargets;
        /// <summary>
        /// First non-null element assigned to Element; Correct refreshes and re-checks this one
        /// rather than the current _element.
        /// </summary>
        [NonSerialized]
        private IElementInfo _originalElement;
        /// <summary>
        /// _lineNumber holds the start line as text and is set by the Element setter and
        /// SetDisplayedElement; _file caches the File property.
        /// </summary>
        [NonSerialized]
        private string _lineNumber, _file;

        #endregion

        #region Serialized

        /// <summary>
        /// _name defaults to the runtime type name assigned in the constructor; _title has no
        /// default.
        /// </summary>
        private string _name, _title;
        private SeverityLevel _severity;
        private RuleScopes _scopes;
        /// <summary>
        /// The element the violation refers to; Write binary-serializes it on its own into the
        /// Element node of the XML output.
        /// </summary>
        private IElementInfo _element;
        /// <summary>
        /// Exclusion note; when it is null Write still emits an empty Note element.
        /// </summary>
        private Note _note;
        /// <summary>
        /// Project name found by ResolveProject when Element is set; FileName needs it to convert
        /// between absolute and project-relative paths.
        /// </summary>
        protected string _projectName;
        /// <summary>
        /// Project-relative path, kept serialized so that FileName can rebuild the absolute path
        /// after deserialization, when _fileName is null.
        /// </summary>
        private string _relativePath;
        /// <summary>
        /// Selected correction option: SelectedCorrectionIndex raises the change event when it
        /// changes the value, SetUserOptions writes it without an event.
        /// </summary>
        protected int _defaultCorrectionOptionIndex;
        /// <summary>
        /// Correction is allowed by default; SetUserOptions overwrites this flag.
        /// </summary>
        protected bool _canCorrect = true;

        /// <summary>
        /// New rules are active and apply to every language until these are changed.
        /// </summary>
        private ActiveStatus _status = ActiveStatus.Active;
        /// <summary>
        /// Backing field for derived implementations of the abstract Targets property.
        /// </summary>
        protected RuleTargets _targets;
        protected Languages _languages = Languages.All;
        /// <summary>
        /// Tri-state cache for IsStyleCopRule: 2 means not computed yet, 1 means true and 0 means
        /// false; being serialized, a computed answer survives deserialization.
        /// </summary>
        private uint _isStyleCopRule = 2;

        #endregion

        #endregion

        #region Constructors
        /// <summary>
        /// Names the rule after its concrete type, so a derived class NamingRule starts with Name
        /// "NamingRule", and marks the IsStyleCopRule answer as not computed.
        /// </summary>
        protected AbstractRuleBase()
		{
			Name = GetType().Name;
		    _isStyleCopRule = 2;
		}
		#endregion

        #region Events

        /// <summary>
        /// Explicit accessors keep the handlers in the NonSerialized field, so the subscriber list
        /// is not written out with the rule.
        /// </summary>
        public event EventHandler DefaultCorrectionOptionIndexChanged
        {
            add { _defaultCorrectionOptionIndex_Changed += value; }
            remove { _defaultCorrectionOptionIndex_Changed -= value; }
        }

        #endregion

		#region Properties

        /// <summary>
        /// Computed from Category on first read and stored in _isStyleCopRule, so a later change to
        /// Category does not change the answer.
        /// </summary>
        public bool IsStyleCopRule
        {
            get
            {
                // The value 2 marks an unknown result; reading Category below may itself derive
                // and cache the category from the attribute.
                if (_isStyleCopRule == 2)
                {
                    // get non-localized name
                    string cat = Category;

                    // this is a style cop rule
                    _isStyleCopRule =
                        Convert.ToUInt32(
                            cat != null && cat.Length > StyleCopRuleNamePart.Length
                            && cat.IndexOf(StyleCopRuleNamePart) == 0);
                }
                // Convert.ToUInt32 stored 1 for true and 0 for false, so this compares the stored
                // flag with 1.
                return _isStyleCopRule == 1;
            }
        }

        /// <summary>
        /// Plain storage; the constructor fills it with the runtime type name.
        /// </summary>
        [ConfigurableProperty(true)]
		public virtual string Name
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

        [ConfigurableProperty(true)]
		public virtual string Title
		{
			get
			{
				return _title;
			}
			set
			{
				_title = value;
			}
		}

        /// <summary>
        /// Derived rules decide which element kinds they inspect; GetTypeTargets turns these flags
        /// into interface types once and caches the result.
        /// </summary>
        [ConfigurableProperty(true)]
        public abstract RuleTargets Targets { get; set; }

        /// <summary>
        /// Defaults to Languages.All through the field initializer.
        /// </summary>
        public virtual Languages Languages
        {
            get
            {
                return _languages;
            }
            set
            {
                _languages = value;
            }
        }

        [ConfigurableProperty(true)]
		public virtual SeverityLevel Severity
		{
			get
			{
				return _severity;
			}
			set
			{
				_severity = value;
			}
		}

        /// <summary>
        /// Correct passes these scopes to IsInScope when it re-validates the original element.
        /// </summary>
        [ConfigurableProperty(true)]
        public virtual RuleScopes Scopes
        {
            get
            {
                return _scopes;
            }
            set
            {
                _scopes = value;
            }
        }

	    /// <summary>
	    /// Plain storage for the note that Write emits inside the Note element.
	    /// </summary>
	    public Note ExclusionNote
		{
			get
			{
				return _note;
			}
			set
			{
				_note = value;
			}
		}

		/// <summary>
		/// Derived lazily from the CategoryAttribute declared directly on the concrete type; the
		/// lookup passes inherit false, so an attribute on a base class is not seen and such a rule
		/// gets "Other". The result is cached, and assigning null makes the next read derive it
		/// again.
		/// </summary>
		public virtual string Category
		{
			get
			{
                if (_category == null)
                {
                    Type t = GetType();
                    object[] attr =
                        t.GetCustomAttributes(
                            typeof(CategoryAttribute), false);

                    // Only attr[0] is read, even when the array holds several attributes.
                    if (attr != null && attr.Length > 0)
                    {
                        CategoryAttribute ca = attr[0] as CategoryAttribute;
                        if (ca != null)
                        {
                            string catVal = ca.Category;
                            // An empty category string falls through to the "Other" default below.
                            if (catVal != null && catVal.Length > 0)
                            {
                                // A position greater than zero means a ';'-separated list, and
                                // every "TalreLio." occurrence is removed. For example,
                                // "TalreLio.Naming;TalreLio.Design" becomes "Naming;Design". A list
                                // starting with ';' goes to the single-value branch.
                                if (catVal.IndexOf(';') > 0)
                                {
                                    // remove prefix
                                    catVal =
                                        catVal.Replace("TalreLio.",
                                            string.Empty);
                                }
                                else
                                {
                                    // remove prefix
                                    int prefixLength =
                                        "TalreLio.".Length;
                                    // The prefix is stripped only when something follows it.
                                    // "TalreLio.Naming" becomes "Naming", while "TalreLio." stays as
                                    // it is.
                                    if (catVal.Length > prefixLength &&
                                        catVal.StartsWith(
                                            "TalreLio.", StringComparison.Ordinal))
                                    {
                                        catVal = catVal.Substring(prefixLength);
                                    }
                                }

                                _category = catVal;
                                return _category;
                            }
                        }
                    }

                    // Reached when there is no attribute, the first one is not a
                    // CategoryAttribute, or its value is empty.
                    _category = "Other";
                }
                return _category;
			}
			set
			{
                _category = value;
			}
		}

        /// <summary>
        /// Splits Category on ';' and drops empty entries, so "Naming;;Design" gives two entries.
        /// The split only happens when the first ';' is past position 0, so ";Naming" comes back
        /// whole as a single entry; an empty category gives an empty array.
        /// </summary>
        public string[] GetRuleCategories()
        {
            string cat = Category;
            if (cat != null && cat.Length > 0)
            {
                if (cat.IndexOf(';') > 0)
                {
                    return
                        cat.Split(new char[] {';'},
                            StringSplitOptions.RemoveEmptyEntries);
                }
                return new string[] {cat};
            }
            return new string[0];
        }

	    /// <summary>
	    /// Author, Email, ViolationDescription and CorrectDescription are empty strings in the
	    /// base; derived rules can override them.
	    /// </summary>
	    public virtual string Author
		{
			get
			{
				return string.Empty;
			}
		}

		public virtual string Email
		{
			get
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Builds the help page address from UrlPattern using the runtime type name, so a rule
		/// class NamingRule points at page NamingRule.htm whatever its Name or ID are.
		/// </summary>
		public virtual string Url
		{
			get
			{
				return string.Format(CultureInfo.InvariantCulture, UrlPattern,
                    FileUtilityService.InstalledAppPath, GetType().Name);
			}
		}

		public virtual string ViolationDescription
		{
			get
			{
				return string.Empty;
			}
		}

        /// <summary>
        /// Written as the id attribute when Write outputs a rule rather than a violation.
        /// </summary>
        public abstract string ID { get; }

        public abstract RuleTargets AvailableTargets { get; }

        public abstract string[] AutoCorrectionOptions { get; }

        public abstract bool CanCorrect { get; set; }

		public virtual string CorrectDescription
		{
			get
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Each read replaces _element with what ChangedCodeElementInfoFactory returns for it, so
		/// the getter writes the field; if that result is not an IElementInfo the as-cast makes the
		/// field null.
		/// </summary>
		public IElementInfo Element
		{
			get
			{
				// resolve references to the changed object
                _element = ChangedCodeElementInfoFactory.GetChangedCodeElementInfo(
                    _element) as IElementInfo;
				return _element;
			}
			set
			{
				// The raw value is stored first because the steps below read it back through the
				// Element getter.
				_element = value;

			    // Only the first non-null assignment is remembered, since later ones find
			    // _originalElement already set.
			    if (_originalElement == null)
				{
					_originalElement = value;
				}

                if (value != null)
			    {
			        // The project name has to be resolved before FileName is assigned, because the
			        // FileName setter converts the path relative to _projectName.
			        _projectName = ResolveProject(value);
			        FileName = ResolveProjectFileName(value);

			        // determine the element location.
			        // this would also help to find the line and CI file for most of the violations
			        IProjectFileInfo projectFileInfo;
			        IRegionInfo regionInfo;
			        // Uses the declaration region by default and tries _elementToDisplay first
			        // when one has already been set.
			        ResolveElementLocation(out projectFileInfo,
			            out regionInfo);

			        // get the line number of the violation
			        if (regionInfo != null)
			        {
			            // When no region is found _lineNumber keeps its previous value instead of
			            // being cleared.
			            _lineNumber = regionInfo.StartLine.ToString();
			        }
			    }
			}
		}

        /// <summary>
        /// Project name resolved from the element, or null when ResolveProject found none.
        /// </summary>
        public string Project
        {
            get { return _projectName; }
        }

        /// <summary>
        /// Absolute-path cache backed by the serialized relative path: after deserialization
        /// _fileName is null, and the first read rebuilds it from _relativePath and _projectName. A
        /// null or empty relative path leaves it null.
        /// </summary>
        private string FileName
        {
            get
            {
                if (_fileName == null 
                    && _relativePath != null && _relativePath.Length > 0)
                {
                    _fileName =
                        FileUtilityService.GetAbsoluteFilePathByProject(_relativePath, _projectName);
                }
                return _fileName;
            }
            set
            {
                // Every assignment also recomputes _relativePath, including labels such as the
                // project-properties text and values that are not paths.
                _fileName = value;
                _relativePath = 
                    FileUtilityService.GetRelativeFilePathByProject(_fileName, _projectName);
            }
        }

        /// <summary>
        /// Display file name, computed once and cached. Checks run in order and the first match
        /// wins: project elements get the project-properties label, project files and existing
        /// files on disk get their project-relative path from IProjectService, solution and
        /// IVisualStudioInfo elements get "Properties", and anything else gets the text after the
        /// last backslash.
        /// </summary>
        public string File
        {
            get
            {
                if (_file == null)
                {
                    // Each of these checks reads Element, which also refreshes _element through
                    // the getter.
                    IProjectInfo projectInfo = Element as IProjectInfo;
                    if (projectInfo != null)
                    {
                        _file = ProjectPropertiesName;
                        return _file;
                    }

                    // For a project file element the project service is asked for the path
                    // relative to its project.
                    IProjectFileInfo projectFileInfo = Element as IProjectFileInfo;
                    if (projectFileInfo != null)
                    {
                        // The lookup uses the owning project's name, or null when the file info
                        // has no project, together with the file's full path.
                        IProjectService projServ =
                            (IProjectService)
                            ServiceManager.Services.GetService(typeof(IProjectService));
                        if (projServ != null)
                        {
                            IProjectFile projectFile =
                                projServ.GetProjectFileByFileName(projectFileInfo.Project != null ?
                                    projectFileInfo.Project.Name : null, projectFileInfo.FullName);
                            if (projectFile != null)
                            {
                                _file = projectFile.RelativeFilePath;
                                return _file;
                            }
                        }
                    }

                    // Solution and IVisualStudioInfo elements have no file of their own and share
                    // the "Properties" label.
                    ISolutionInfo solutionInfo = Element as ISolutionInfo;
                    if (solutionInfo != null)
                    {
                        _file = VSPropertiesName;
                        return _file;
                    }

                    IVisualStudioInfo visualStudioInfo = Element as IVisualStudioInfo;
                    if (visualStudioInfo != null)
                    {
                        _file = VSPropertiesName;
                        return _file;
                    }

                    // A FileName without a backslash is not treated as a full path, so the element
                    // is asked for its file again; a null answer keeps the current value.
                    if (FileName == null || FileName.LastIndexOf("\\") == -1)
                    {
                        if (Element != null)
                        {
                            string fileName = ResolveProjectFileName(Element);
                            if (fileName != null) FileName = fileName;
                        }
                    }

                    string fn = FileName;
                    if (fn != null)
                    {
                        try
                        {
                            // Only a file that exists on disk is looked up in the project service.
                            if (System.IO.File.Exists(fn))
                            {
                                IProjectService projServ =
                                    (IProjectService)
                                    ServiceManager.Services.GetService(typeof(IProjectService));
                                if (projServ != null)
                                {
                                    IProjectFile projectFile =
                                        projServ.GetProjectFileByFileName(_projectName, fn);
                                    if (projectFile != null)
                                    {
                                        _file = projectFile.RelativeFilePath;
                                        return _file;
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Failures during the lookup are logged and the plain file name below
                            // is used instead.
                            IHandledExceptionService handledExcepSvc =
                                (IHandledExceptionService)
                                ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                            handledExcepSvc.LogExceptionHandler(ex);
                        }

                        // Keeps the text after the last backslash: "C:\Src\App\Form1.cs" gives
                        // "Form1.cs", and a value with no backslash comes back whole because
                        // LastIndexOf returns -1 and the substring starts at 0.
                        _file = fn.Substring(fn.LastIndexOf("\\") + 1);
                        return _file;
                    }
                }
                // When FileName stays null, _file stays null as well and the whole lookup runs
                // again on the next read.
                return _file;
            }
        }

        /// <summary>
        /// Builds the qualified display name: code elements start from their FullyQualifiedName,
        /// while project, file, solution, IVisualStudioInfo, comment, XML comment and HTML tag
        /// elements return their own name or a fixed label at once. The remaining name loses its
        /// global-namespace prefix and gets ItemName as its last segment.
        /// </summary>
        public string ItemFullyQualifiedName
        {
            get
            {
                string fullyQualifiedName = string.Empty;

                // If it has a Name property, use it
                ICodeElementInfo ceInfo = Element as ICodeElementInfo;
                if (ceInfo != null)
                {
                    // for local var/const info, build the fullname as:
                    // member name -> local:[name]
                    ILocalVariableInfo lvInfo = Element as ILocalVariableInfo;
                    if (lvInfo != null)
                    {
                        IMemberInfo member = lvInfo.Parent;
                        if (member != null)
                        {
                            fullyQualifiedName = string.Format(
                                CultureInfo.InvariantCulture,
                                "{0} member -> {1} {2}", member.FullyQualifiedName,
                                ceInfo.Name, 
                                (lvInfo is ILocalConstantInfo) ? "local constant" : "local variable" );
                        }
                    }

                    // for parameter info, build the fullname as:
                    // member name -> parameter name
                    IParameterInfo paramInfo = Element as IParameterInfo;
                    if (paramInfo != null)
                    {
                        IMemberInfo member = paramInfo.Parent;
                        if (member != null)
                        {
                            fullyQualifiedName = string.Format(
                                CultureInfo.InvariantCulture,
                                "{0} member -> {1} parameter", member.FullyQualifiedName,
                                ceInfo.Name);
                        }
                    }

                    // Every code element ends up here with its own fully qualified name, and that
                    // value is what the trimming and last-segment step below work on.
                    fullyQualifiedName = ceInfo.FullyQualifiedName;
                }

                // If it's project info, use its FileName property.
                IProjectInfo prInfo = Element as IProjectInfo;
                // These early returns skip the trimming and the last-segment step, and they apply
                // even when the element is also a code element.
                if (prInfo != null)
                {
                    return prInfo.FileName;
                }

                // If it's file, use its FullName to include the path   
                IProjectFileInfo pfInfo = Element as IProjectFileInfo;
                if (pfInfo != null)
                {
                    return pfInfo.FullName;
                }

                // If it's solution info, use its Name property to show the solution's path.
                ISolutionInfo soInfo = Element as ISolutionInfo;
                if (soInfo != null)
                {
                    return soInfo.Name;
                }

                // If it's a Visual Studio, use a constant value,
                // to avoid exceptions, since it has no Name property.
                IVisualStudioInfo vsInfo = Element as IVisualStudioInfo;
                if (vsInfo != null)
                {
                    return "Visual Studio";
                }

                ICommentInfo commentInfo = Element as ICommentInfo;
                if (commentInfo != null)
                {
                    return "Comment";
                }
                
                IXmlCommentInfo xmlcommentInfo = Element as IXmlCommentInfo;
                if (xmlcommentInfo != null)
                {
                    return "XML Comment";
                }

                IHtmlTagInfo htmlTagInfo = Element as IHtmlTagInfo;
                if (htmlTagInfo != null)
                {
                    return htmlTagInfo.Name;
                }

                // The parser service supplies the global namespace name; it is fetched for every
                // element that reaches this point.
                IParserService parserSvc =
                    (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

                // Trim the global namespace.
                if (fullyQualifiedName != null && fullyQualifiedName.Length > 0 &&
                    fullyQualifiedName.StartsWith(
                        parserSvc.GlobalNamespace + ".", StringComparison.Ordinal))
                {
                    // With a global namespace called G, "G.App.Data.Reader" becomes
                    // "App.Data.Reader"; a name that does not start with "G." is left as it is.
                    fullyQualifiedName =
                        fullyQualifiedName.Substring(
                            (parserSvc.GlobalNamespace + ".").Length);
                }

                // Remove the last part (member name).
                int lastIndexDot =
                    fullyQualifiedName != null ? fullyQualifiedName.LastIndexOf('.') : -1;
                // The part after the last dot is replaced by ItemName: "App.Data.Reader" with
                // ItemName "Reader" stays the same, while a differing ItemName from a derived
                // ResolveItemName replaces "Reader". A name with no dot, including an empty one,
                // is returned unchanged.
                if (lastIndexDot >= 0)
                {
                    return fullyQualifiedName.Substring(0, lastIndexDot + 1) + ItemName;
                }
                return fullyQualifiedName;
            }
        }

        /// <summary>
        /// Browsable(false) keeps this out of property grids; the value is the start line as text,
        /// or null until a region has been found.
        /// </summary>
        [Browsable(false)]
        public string LineNumber
        {
            get { return _lineNumber; }
        }

        /// <summary>
        /// ResolveItemName runs on first read and its result is cached; a null result is not kept,
        /// so the lookup repeats until it yields a name.
        /// </summary>
        public string ItemName
        {
            get
            {
                if (_itemName == null)
                {
                    _itemName = ResolveItemName(Element);
                }
                return _itemName;
            }
        }
        
        /// <summary>
        /// Reads the _element field directly instead of Element, so no refresh happens here. Checks
        /// run in order and the first match wins, which decides the label for elements implementing
        /// several interfaces: a local constant that also implements IVariableInfo is "Local
        /// Constant" because that check comes first. A null or unmatched element gives an empty
        /// string.
        /// </summary>
        public string ItemType
        {
            get
            {

                if (_element != null)
                {
                    // get the namespace
                    if (_element is INamespaceInfo)
                    {
                        return "Namespace";
                    }

                    // get the type
                    if (_element.IsTypeInfo)
                    {
                        // Type elements are labelled with the name of their ClassInfoType value,
                        // so the label follows the enum's member names.
                        return Enum.GetName(typeof(ClassInfoType),
                                            ((ITypeInfo) _element).ClassType);
                    }

                    // get the enum member
                    if (_element.IsEnumMemberInfo)
                    {
                        return "Enumeration member";
                    }

                    // get the constant
                    if (_element is IConstantInfo)
                    {
                        return "Constant";
                    }

                    // get the expression
                    if (_element is IExpressionInfo)
                    {
                        return "Expression";
                    }

                    // get the statement
                    if (_element is IStatementInfo)
                    {
                        return "Statement";
                    }

                    // get the code region
                    if (_element is ICodeRegionInfo)
                    {
                        return "Code Region";
                    }

                    // get the field
                    if (_element.IsFieldInfo)
                    {
                        return "Field";
                    }

                    // get the event
                    if (_element is IEventInfo)
                    {
                        return "Event";
                    }

                    // get the property
                    if (_element.IsPropertyInfo)
                    {
                        return "Property";
                    }

                    // get the indexer
                    if (_element is IIndexerInfo)
                    {
                        return "Indexer";
                    }

                    // get the operator
                    if (_element is IOperatorInfo)
                    {
                        return "Operator";
                    }
                    
                    // get the method
                    if (_element.IsMethodInfo)
                    {
                        return "Method";
                    }

                    // get the parameter
                    if (_element.IsParameterInfo)
                    {
                        return "Parameter";
                    }

                    // get the local constant
                    if (_element is ILocalConstantInfo)
                    {
                        return "Local Constant";
                    }

                    // get the local variable
                    if (_element is IVariableInfo)
                    {
                        return "Variable";
                    }

                    // get the project
                    if (_element is IProjectInfo)
                    {
                        return "Project";
                    }

                    // get the file
                    if (_element is IProjectFileInfo)
                    {
                        return "File";
                    }
                    
                    // get the sulution
                    if (_element is ISolutionInfo)
                    {
                        return "Solution";
                    }

                    // get the visual studio
                    if (_element is IVisualStudioInfo)
                    {
                        return "Visual Studio";
                    }

                    // get the comment
                    if (_element is ICommentInfo)
                    {
                        return "Comment";
                    }

                    // get the xml comment
                    if (_element is IXmlCommentInfo)
                    {
                        return "XML Comment";
                    }

                    #region  java script elements info

                    // get the function
                    if (_element is IJavaScriptFunctionInfo)
                    {
                        return "JavaScript Function";
                    }

                    // get the parameter
                    if (_element is IJavaScriptParameterInfo)
                    {
                        return "JavaScript Parameter";
                    }

                    // get the global variable
                    if (_element is IJavaScriptGlobalVariableInfo)
                    {
                        return "JavaScript Global Variable";
                    }

                    // get the local variable
                    if (_element is IJavaScriptVariableInfo)
                    {
                        return "JavaScript Variable";
                    }

                    // get the tag
                    if (_element is IHtmlTagInfo)
                    {
                        return "HTML Tag";
                    }

                    #endregion
                }
                return string.Empty;
            }
        }

        [ConfigurableProperty(true)]
        public ActiveStatus Status
        {
            get { return _status; }
            set { _status = value; }
        }

        public virtual bool SkipOnCheckAll
        {
            get { return false; }
        }

        /// <summary>
        /// The change event fires only when the value really changes, so assigning the current
        /// index again notifies nobody.
        /// </summary>
        public int SelectedCorrectionIndex
        {
            get
            {
                return _defaultCorrectionOptionIndex;
            }
            set
            {
                if (_defaultCorrectionOptionIndex != value)
                {
                    _defaultCorrectionOptionIndex = value;

                    // notify subscribed objects that
                    // the correct option index just changed
                    if (_defaultCorrectionOptionIndex_Changed != null)
                    {
                        _defaultCorrectionOptionIndex_Changed(this, EventArgs.Empty);
                    }
                }
            }
        }
        #endregion

        #region Methods

        public abstract void Dispose();

        /// <summary>
        /// Shortcut that uses correction option 0.
        /// </summary>
        public bool Correct()
        {
            return Correct(0);
        }
          
        /// <summary>
        /// Validates the context before a correction: the original element is re-resolved against
        /// the current code model and must still be in the configured scopes and still pass Check,
        /// otherwise CirCorrectException is thrown. Without an original element nothing is
        /// validated. The base makes no change and returns false.
        /// </summary>
        public virtual bool Correct(int correctionOptionIndex)
        {
            // Refresh the element, in case the context has changed.
            RefreshElement(ref _originalElement);

            if (_originalElement != null)
            {
                // IsInScope is tested first, so Check only runs on an element that is still in
                // scope.
                if (!_originalElement.IsInScope(_scopes) || !Check(_originalElement))
                {
                    throw new CirCorrectException("Code element context has changed");
                }
            }

            return false;
        }

        #region IRule

        /// <summary>
        /// Makes sure the compilation units behind the element are loaded: for a parameter, member
        /// or type, every distinct file of the containing type is deserialized, since a type can be
        /// declared across several files; for any other element only its own file is. When the type
        /// yields no file list nothing is deserialized.
        /// </summary>
        void IRule.Deserialize()
        {
            // if it's a member or type, make sure all 
            // compilation units are deserialized
            ITypeInfo type = GetTypeInfoFromRule();
            if (type != null)
            {
                IProjectFileInfo[] projectFiles = GetProjectFilesFromType(type);
                if (projectFiles != null)
                {
                    int length = projectFiles.Length;
                    for (int i = 0; i < length; i++)
                    {
                        DeserializeFile(projectFiles[i].FullName);                        
                    }
                    return;
                }
            }
            else
            {
                // if it's another type of element, 
                // make sure its compilation unit is deserialized
                string fileName = GetFullFileName();
                if (fileName != null)
                {
                    DeserializeFile(fileName);
                }
            }
        }

        /// <summary>
        /// Counterpart of IRule.Deserialize that calls CleanupFile on the same set of files, so the
        /// two methods have to pick files the same way.
        /// </summary>
        void IRule.Cleanup()
        {
            // if it's a member or type, make sure all 
            // compilation units are cleaned up
            ITypeInfo type = GetTypeInfoFromRule();
            if (type != null)
            {
                IProjectFileInfo[] projectFiles = GetProjectFilesFromType(type);
                if (projectFiles != null)
                {
                    int length = projectFiles.Length;
                    for (int i = 0; i < length; i++)
                    {
                        CleanupFile(projectFiles[i].FullName);
                    }
                    return;
                }
            }
            else
            {
                // if it's another type of element, 
                // make sure its compilation unit is cleaned up
                string fileName = GetFullFileName();
                if (fileName != null)
                {
                    CleanupFile(fileName);
                }
            }
        }

        #endregion

        /// <summary>
        /// Rule logic supplied by each derived class; Correct calls it on the refreshed original
        /// element and treats false as a changed context.
        /// </summary>
        public abstract bool Check(IElementInfo element);

		/// <summary>
		/// Returns the element's absolute path, re-resolving it when FileName is null or has no
		/// backslash. Project, solution and IVisualStudioInfo elements give an empty string instead
		/// of a path, and a resolved name of null leaves the current FileName in place.
		/// </summary>
		public string GetFullFileName()
		{
            IProjectInfo project = Element as IProjectInfo;
            if (project != null)
            {
                return string.Empty;
            }

            ISolutionInfo solution = Element as ISolutionInfo;
            if (solution != null)
            {
                return string.Empty;
            }

            IVisualStudioInfo visualStudio = Element as IVisualStudioInfo;
            if (visualStudio != null)
            {
                return string.Empty;
            }

            if (FileName == null || FileName.LastIndexOf("\\") == -1)
            {
                if (Element != null)
                {
                    string fileName = ResolveProjectFileName(Element);
                    if (fileName != null) FileName = fileName;
                }
            }
            return FileName;
        }

        // create an array of IElement because some rules may call the check
        // of others using other data types as it's param, but inheriting IElement
        public Type[] GetTypeTargets()
		{
            // Built once and cached, so changing Targets after the first call does not change the
            // result; the cache is not serialized and is rebuilt after deserialization.
            if (_typeTargets == null)
            {
                // Each flag test has the form (targets & X) == X, so a flag made of several bits
                // matches only when all of its bits are set.
                RuleTargets targets = Targets;

                // get Expression target
                ArrayList list = new ArrayList();
                if ((targets & RuleTargets.IElementInfo) == RuleTargets.IElementInfo)
                {
                    list.Add(typeof(IElementInfo));
                }
                if ((targets & RuleTargets.Expression) ==
                    RuleTargets.Expression)
                {
                    list.Add(typeof(IExpressionElementInfo));
                }

                // get Statement target
                if ((targets & RuleTargets.Statement)
                    == RuleTargets.Statement)
                {
                    list.Add(typeof(IStatementElementInfo));
                }

                // Check Code Regions
                if ((targets & RuleTargets.CodeRegions)
                    == RuleTargets.CodeRegions)
                {
                    list.Add(typeof(ICodeRegionInfo));
                }

                // Check Comment
                if ((targets & RuleTargets.Comment)
                    == RuleTargets.Comment)
                {
                    list.Add(typeof(ICommentElementInfo));
                }

                // Check XmlComment
                if ((targets & RuleTargets.XmlComment)
                    == RuleTargets.XmlComment)
                {
                    list.Add(typeof(IXmlCommentElementInfo));
                }

                // Check Visual Studio, solution, project and file targets
                if ((targets & RuleTargets.VisualStudio)
                    == RuleTargets.VisualStudio)
                {
                    list.Add(typeof(IVisualStudioInfo));
                }

                if ((targets & RuleTargets.Solution)
                    == RuleTargets.Solution)
                {
                    list.Add(typeof(ISolutionInfo));
                }

                if ((targets & RuleTargets.Project)
                    == RuleTargets.Project)
                {
                    list.Add(typeof(IProjectInfo));
                }

                if ((targets & RuleTargets.ProjectFiles)
                    == RuleTargets.ProjectFiles)
                {
                    list.Add(typeof(IProjectFileInfo));
                }

                // Check for all type declarations
                if ((targets & RuleTargets.AllTypes) ==
                     RuleTargets.AllTypes)
                {
                    // AllTypes adds the shared ITypeInfo interface and skips the per-kind checks;
                    // otherwise each kind flag adds its own interface, so Class together with
                    // Interface gives IClassInfo and IInterfaceInfo.
                    list.Add(typeof(ITypeInfo));
                }
                else
                {
                    // Check single type declarations
                    if ((targets & RuleTargets.Class) ==
                    RuleTargets.Class)
                    {
                        list.Add(typeof(IClassInfo));
                    }

                    if ((targets & RuleTargets.Enumeration) ==
                        RuleTargets.Enumeration)
                    {
                        list.Add(typeof(IEnumInfo));
                    }

                    if ((targets & RuleTargets.Interface) ==
                        RuleTargets.Interface)
                    {
                        list.Add(typeof(IInterfaceInfo));
                    }

                    if ((targets & RuleTargets.Delegate) ==
                        RuleTargets.Delegate)
                    {
                        list.Add(typeof(IDelegateInfo));
                    }

                    if ((targets & RuleTargets.Structure) ==
                        RuleTargets.Structure)
                    {
                        list.Add(typeof(IStructInfo));
                    }

                    if ((targets & RuleTargets.Module) ==
                        RuleTargets.Module)
                    {
                        list.Add(typeof(IModuleInfo));
                    }
                }
                    
                // Check for all member declarations
                if ((targets & RuleTargets.AllMembers) ==
                    RuleTargets.AllMembers)
                {
                    // Members follow the same scheme: AllMembers adds IMemberInfo alone, otherwise
                    // each member flag adds its own interface.
                    list.Add(typeof(IMemberInfo));
                }
                else
                {
                    // Check for single member declarations
                    if ((targets & RuleTargets.Method) ==
                        RuleTargets.Method)
                    {
                        list.Add(typeof(IMethodInfo));
                    }

                    if ((targets & RuleTargets.Event) ==
                        RuleTargets.Event)
                    {
                        list.Add(typeof(IEventInfo));
                    }

                    if ((targets & RuleTargets.Property) ==
                        RuleTargets.Property)
                    {
                        list.Add(typeof(IPropertyInfo));
                    }

                    if ((targets & RuleTargets.Indexer) ==
                        RuleTargets.Indexer)
                    {
                        list.Add(typeof(IIndexerInfo));
                    }

                    if ((targets & RuleTargets.EnumMemberDeclaration) ==
                        RuleTargets.EnumMemberDeclaration)
                    {
                        list.Add(typeof(IEnumMemberInfo));
                    }

                    if ((targets & RuleTargets.Constant) ==
                        RuleTargets.Constant)
                    {
                        list.Add(typeof(IConstantInfo));
                    }

                    if ((targets & RuleTargets.Field) ==
                        RuleTargets.Field)
                    {
                        list.Add(typeof(IFieldInfo));
                    }
                }

                // Check method and constructor parameters
                if ((targets & RuleTargets.Parameter) ==
                        RuleTargets.Parameter)
                {
                    list.Add(typeof(IParameterInfo));
                }

                // Check field,event,etc. variables
                if ((targets & RuleTargets.Variable) ==
                        RuleTargets.Variable)
                {
                    list.Add(typeof(IVariableInfo));
                }
                
                // Code and language targets: every code element (the rule checks the language where it must)
                if ((targets & (RuleTargets.Code | RuleTargets.C | RuleTargets.VisualBasic | RuleTargets.VB6 | RuleTargets.AllLanguages)) != 0)
                {
                    // Unlike the other tests this one needs only one bit from the group, so a
                    // Targets value containing just C adds ICodeElementInfo.
                    list.Add(typeof(ICodeElementInfo));
                }

                // Check Namespace
                if ((targets & RuleTargets.Namespace) ==
                    RuleTargets.Namespace)
                {
                    list.Add(typeof(INamespaceInfo));
                }

                // Check Local Variable
                if ((targets & RuleTargets.LocalVariable) ==
                        RuleTargets.LocalVariable)
                {
                    list.Add(typeof(ILocalVariableInfo));
                }

                // Check HTML targets
                if ((targets & RuleTargets.HtmlTag) ==
                    RuleTargets.HtmlTag)
                {
                    list.Add(typeof(IHtmlTagInfo));
                }
                
                // JavaScript targets
                // Check JavaScript Function targets
                if ((targets & RuleTargets.JavaScriptFunction) ==
                    RuleTargets.JavaScriptFunction)
                {
                    list.Add(typeof(IJavaScriptFunctionInfo));
                }

                // Check JavaScript Function parameter targets
                if ((targets & RuleTargets.JavaScriptParameter) ==
                    RuleTargets.JavaScriptParameter)
                {
                    list.Add(typeof(IJavaScriptParameterInfo));
                }

                // Check JavaScript global variable targets
                if ((targets & RuleTargets.JavaScriptGlobalVariable) ==
                    RuleTargets.JavaScriptGlobalVariable)
                {
                    list.Add(typeof(IJavaScriptGlobalVariableInfo));
                }

                // Check JavaScript variable targets
                if ((targets & RuleTargets.JavaScriptVariable) ==
                    RuleTargets.JavaScriptVariable)
                {
                    list.Add(typeof(IJavaScriptVariableInfo));
                }

                // The ArrayList is copied into a typed array, keeping the order in which the
                // checks ran.
                Type[] ret = new Type[list.Count];
                list.CopyTo(ret, 0);

                _typeTargets = ret;
            }
            return _typeTargets;
		}

        /// <summary>
        /// Attaches the virtual DefaultCorrectionOptionIndex_Changed handler only while the event
        /// has no subscribers, so repeated calls do not add it twice; if another handler is already
        /// attached, this one is not added.
        /// </summary>
        public void SubscribeToCorrectionOptionIndexChanged()
        {
            if (_defaultCorrectionOptionIndex_Changed == null)
            {
                DefaultCorrectionOptionIndexChanged +=
                    DefaultCorrectionOptionIndex_Changed;
            }
        }

        #region Serialization

        /// <summary>
        /// writeElement picks the shape: true writes a Violation node with typeName, assemblyName,
        /// name and category attributes and an Element child holding the binary-serialized element
        /// as base64; false writes a Rule node with typeName, assemblyName, id and category. Both
        /// end with a Note child, empty when there is no note, and the caller owns the writer.
        /// </summary>
        public void Write(XmlTextWriter writer, bool writeElement)
        {
            // write the start element
            if (writeElement)
            {
                writer.WriteStartElement("Violation");
            }
            else
            {
                writer.WriteStartElement("Rule");
            }

            // write the type information
            Type type = GetType();
            // The concrete type's full name and its assembly's full name are written so the rule
            // class can be identified again.
            writer.WriteAttributeString("typeName", type.FullName);
            writer.WriteAttributeString("assemblyName", type.Assembly.FullName);

            // write the element 
            if (writeElement)
            {
                // write the id of the rule
                writer.WriteAttributeString("name", Name);
                // write the id of the rule
                writer.WriteAttributeString("category", Category);

                // write the element
                writer.WriteStartElement("Element");
                // A null element, or a Serialize call that returns null or no bytes, leaves the
                // Element node empty.
                if (writeElement && _element != null)
                {
                    // save the state of the object
                    byte[] elementBytes = Serialize(_element);

                    // write the content
                    if (elementBytes != null && elementBytes.Length > 0)
                    {
                        writer.WriteBase64(elementBytes, 0, elementBytes.Length);
                    }
                }
                writer.WriteEndElement();
            }
            else
            {
                // write the id of the rule
                writer.WriteAttributeString("id", ID);
                // write the id of the rule
                writer.WriteAttributeString("category", Category);
            }

            // write the note
            writer.WriteStartElement("Note");
            // Note.Write writes the note's content inside the Note node opened above.
            if (_note != null)
            {
                _note.Write(writer);
            }
            writer.WriteEndElement();

            // write the end elemnt
            writer.WriteEndElement();
        }

        /// <summary>
        /// Tries to set the statement.
        /// </summary>
        /// <param name="statement">Statement to set.</param>
        /// <returns><p>true - when the statement reference was worked succesfully.</p>
        /// <p>false - when the statement initialization failed (this is unlikely to happen,
        ///  but testing the returned value is an option).</p></returns>
        protected bool SetElementFromStatement(IStatement statement)
        {
            // Assigning Element runs the setter, so project, file and line are resolved whether or
            // not the round trip below succeeds.
            Element = CodeElementInfoFactory.GetStatementInfo(statement);
            IStatement clone = null;
            try
            {
                // Maps the new info back to a statement; any exception counts as a failed round
                // trip.
                clone = CodeElementFactory.GetStatement((IStatementInfo)Element);
            }
            catch (Exception)
            { 
                // ignore the exception
            }

            // Success means the round trip gave back the very same instance: interfaces cannot
            // overload !=, so this is a reference comparison.
            if (clone == null || clone != statement)
            {
                // no clone was found, so the element is our initial statement
                return false;
            }

            return true;
        }

        /// <summary>
        /// Expression counterpart of SetElementFromStatement with the same rules: Element is always
        /// assigned, and true means the info maps back to the same expression instance.
        /// </summary>
        protected bool SetElementFromExpression(IExpression expression)
        {
            Element = CodeElementInfoFactory.GetExpressionInfo(expression);
            IExpression clone = null;
            try
            {
                clone = CodeElementFactory.GetExpression((IExpressionInfo)Element);
            }
            catch (Exception)
            {
                // ignore the exception
            }

            if (clone == null || clone != expression)
            {
                // no clone was found, so the element is our initial statement
                return false;
            }

            return true;
        }

        /// <summary>
        /// An IExpressionElementInfo already carries its expression; a plain IExpressionInfo is
        /// resolved through CodeElementFactory; anything else, including null, gives null.
        /// </summary>
        protected IExpression GetExpressionFromElement(IElementInfo elementInfo)
        {
            IExpression expression = null;
            IExpressionElementInfo expressionForInfo = elementInfo as IExpressionElementInfo;
            if (expressionForInfo != null)
            {
                expression = expressionForInfo.Expression;
            }
            else
            {
                IExpressionInfo expressionInfo = elementInfo as IExpressionInfo;
                if (expressionInfo != null)
                {
                    expression = CodeElementFactory.GetExpression(expressionInfo);
                }
            }
            return expression;
        }

        /// <summary>
        /// Statement counterpart of GetExpressionFromElement, with the same order of checks and the
        /// same null result for other elements.
        /// </summary>
        protected IStatement GetStatementFromElement(IElementInfo elementInfo)
        {
            IStatement statement = null;
            IStatementElementInfo statementForInfo = elementInfo as IStatementElementInfo;
            if (statementForInfo != null)
            {
                statement = statementForInfo.Statement;
            }
            else
            {
                IStatementInfo statementInfo = elementInfo as IStatementInfo;
                if (statementInfo != null)
                {
                    statement = CodeElementFactory.GetStatement(statementInfo);
                }
            }
            return statement;
        }

        #endregion

        #region ICloneable

        /// <summary>
        /// MemberwiseClone makes a shallow copy, so the clone shares the element, note, cached type
        /// array and original element with this rule and starts with the same event subscribers.
        /// </summary>
        object ICloneable.Clone()
		{
			return MemberwiseClone();
		}

		#endregion

        /// <summary>
        /// Creates the edit point only when the displayed element is an ILineInfo whose file's full
        /// name equals fileName, ignoring case under the current culture; the length test is a
        /// quick reject before the string comparison. fileName must not be null once a file name is
        /// present, because its Length is read.
        /// </summary>
        public void CreateRuleEditPoint(string fileName)
        {
            if (_elementToDisplay != null)
            {
                ILineInfo lnInfo = _elementToDisplay as ILineInfo;
                if (lnInfo != null && lnInfo.ProjectFile != null &&
                    lnInfo.ProjectFile.FullName != null &&
                        lnInfo.ProjectFile.FullName.Length == fileName.Length &&
                        string.Compare(lnInfo.ProjectFile.FullName, fileName,
                            StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    lnInfo.CreateEditPoint();
                }
            }
        }

        /// <summary>
        /// Same as the overload above without the file match; a displayed element that is not an
        /// ILineInfo is ignored.
        /// </summary>
        public void CreateRuleEditPoint()
        {
            if (_elementToDisplay != null)
            {
                ILineInfo lnInfo = _elementToDisplay as ILineInfo;
                if (lnInfo != null)
                {
                    lnInfo.CreateEditPoint();
                }
            }
        }

        /// <summary>
        /// Clears the edit point on the same displayed element that the CreateRuleEditPoint
        /// overloads use.
        /// </summary>
        public void ClearRuleEditPoint()
        {
            if (_elementToDisplay != null)
            {
                ILineInfo lnInfo = _elementToDisplay as ILineInfo;
                if (lnInfo != null)
                {
                    lnInfo.ClearEditPoint();
                }
            }
        }

        public object GetDisplayedElement()
        {
            return _elementToDisplay;
        }

        /// <summary>
        /// Stores the element and derives FileName and, for line and HTML tag infos, _lineNumber
        /// from it. The checks are not exclusive: each matching kind assigns FileName again, so for
        /// an element matching several of them the last match wins, and kinds without a region
        /// leave _lineNumber as it was.
        /// </summary>
        public void SetDisplayedElement(object elementToDisplay)
        {
            _elementToDisplay = elementToDisplay;

            // if it's member info, get the filename for it's Parent
            IMemberInfo mInfo = elementToDisplay as IMemberInfo;
            // For a member, FileName receives the parent's fully qualified name; any later match
            // for the same element replaces it.
            if (mInfo != null && mInfo.Parent != null)
            {
                FileName =
                    mInfo.Parent.FullyQualifiedName;
            }

            IXamlTagInfo xamlInfo = elementToDisplay as IXamlTagInfo;
            if (xamlInfo != null && xamlInfo.ProjectFile != null)
            {
                FileName =
                    xamlInfo.ProjectFile.FullName;
            }

            IXamlTagAttributeInfo xamlAttribInfo = elementToDisplay as IXamlTagAttributeInfo;
            if (xamlAttribInfo != null &&
                xamlAttribInfo.Parent != null && xamlAttribInfo.Parent.ProjectFile != null)
            {
                FileName =
                    xamlAttribInfo.Parent.ProjectFile.FullName;
            }

            IStatementInfo sInfo = elementToDisplay as IStatementInfo;
            if (sInfo != null && sInfo.Member != null && sInfo.Member.ProjectFile != null)
            {
                FileName =
                    sInfo.Member.ProjectFile.FullName;
            }

            // Line infos supply both the file and, when present, the start line of their region.
            ILineInfo lnInfo = elementToDisplay as ILineInfo;
            if (lnInfo != null && lnInfo.ProjectFile != null)
            {
                FileName =
                    lnInfo.ProjectFile.FullName;
                if (lnInfo.Region != null)
                {
                    _lineNumber = lnInfo.Region.StartLine.ToString();
                }
            }

            IHtmlTagInfo tagInfo = elementToDisplay as IHtmlTagInfo;
            if (tagInfo != null && tagInfo.ProjectFile != null)
            {
                FileName =
                    tagInfo.ProjectFile.FullName;
                if (tagInfo.Region != null)
                {
                    _lineNumber = tagInfo.Region.StartLine.ToString();
                }
            }
        }

        /// <summary>
        /// Defaults to the declaration region and to trying the displayed element first.
        /// </summary>
        public virtual void ResolveElementLocation(out IProjectFileInfo projectFileInfo,
            out IRegionInfo regionInfo)
        {
            ResolveElementLocation(out projectFileInfo, out regionInfo, true);
        }

        /// <summary>
        /// Forwards with skipElementToDisplay set to false.
        /// </summary>
        public virtual void ResolveElementLocation(out IProjectFileInfo projectFileInfo,
            out IRegionInfo regionInfo, bool getDeclarationRegion)
        {
            projectFileInfo = null;
            regionInfo = null;

            ResolveElementLocation(out projectFileInfo, out regionInfo, getDeclarationRegion,
                false);
        }

        /// <summary>
        /// Resolves in two steps: the displayed element first unless skipped, then Element when
        /// either output is still missing. The second step overwrites both outputs, so a file found
        /// for the displayed element without a region is replaced by whatever Element yields.
        /// </summary>
        public virtual void ResolveElementLocation(out IProjectFileInfo projectFileInfo,
            out IRegionInfo regionInfo, bool getDeclarationRegion, bool skipElementToDisplay)
        {

            projectFileInfo = null;
            regionInfo = null;

            // resolve the location
            if (!skipElementToDisplay && _elementToDisplay != null)
            {
                ResolveElementLocation(_elementToDisplay, out projectFileInfo,
                    out regionInfo, getDeclarationRegion);

                // in case we have a namespace decl info and the project file header, continue
                // to the Element below which computes the regionInfo
                if (_elementToDisplay is INamespaceDeclarationInfo && 
                    projectFileInfo != null && regionInfo == null)
                {
                    // A namespace declaration that gives a file but no region is kept as it is,
                    // and Element is not consulted.
                    return;
                }
            }

            // if not resolved, consider the element
            if (projectFileInfo == null || regionInfo == null)
            {
                ResolveElementLocation(Element, out projectFileInfo,
                    out regionInfo, getDeclarationRegion);
            }
        }

        /// <summary>
        /// The base has no user options and returns null, which callers have to allow for.
        /// </summary>
        public virtual StringCollection GetUserOptions()
        {
            return null;
        }

        /// <summary>
        /// Writes the index field directly rather than through SelectedCorrectionIndex, so no
        /// change event is raised; the base ignores the user options themselves.
        /// </summary>
        public virtual void SetUserOptions(StringCollection userOptions,
                        int currentIndex, bool canCorrect)
        {
            _defaultCorrectionOptionIndex = currentIndex;
            _canCorrect = canCorrect;
        }
        #endregion
        
        #region Private Static Methods
        
        /// <summary>
        /// Binary-serializes the graph into an in-memory stream. An ArgumentNullException is
        /// ignored and a SerializationException is logged; both make the method return null, which
        /// Write treats as nothing to write.
        /// </summary>
        private static byte[] Serialize(object graph)
        {
            try
            {
                // build a binaryformatter
                using (MemoryStream ms = new MemoryStream())
                {
                    IFormatter formatter = new BinaryFormatter();

                    // serialize
                    formatter.Serialize(ms, graph);

                    return ms.GetBuffer();
                }
            }
            catch (ArgumentNullException)
            {
                // ignore (this is a normal condition)
            }
            catch (SerializationException ex)
            {
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(ex);
            }

            return null;
        }

        /// <summary>
        /// Maps one element info to its live model object and takes that object's project file and
        /// region. Each block runs only while projectFile is still null, so the first kind that
        /// yields a file wins and the order of the blocks matters. Project file, line and HTML tag
        /// infos return their info objects directly; the other kinds are converted to infos at the
        /// end. Exceptions are logged rather than thrown, and outputs not yet assigned stay null.
        /// </summary>
        private static void ResolveElementLocation(object element,
            out IProjectFileInfo projectFileInfo, out IRegionInfo regionInfo,
            bool getDeclarationRegion)
        {
            projectFileInfo = null;
            regionInfo = null;

            try
            {
                // *** for each element type, resolve the element location in terms of
                // *** IProjectFile/Region
                IProjectFile projectFile = null;
                IRegion region = null;

                // *** members
                IMemberInfo mbrInfo = element as IMemberInfo;
                if (mbrInfo != null)
                {
                    IMember member = CodeElementFactory.GetMember(mbrInfo);
                    if (member != null)
                    {
                        projectFile = member.ProjectFile;
                        // With getDeclarationRegion the member's declaration identifier is
                        // preferred, so the location points at the declared name rather than the
                        // whole member.
                        if (getDeclarationRegion &&
                            member.DeclarationIdentifier != null)
                        {
                            region = member.DeclarationIdentifier.Region;
                        }
                        else if (getDeclarationRegion)
                        {
                            // handle constructor header and 
                            // parameters
                            IMethod mth = member as IMethod;
                            if (mth != null &&
                                mth.IsConstructor && 
                                mth.ParameterRegion != null)
                            {
                                // Cloned so the edits below do not change the member's own region
                                // object.
                                region = member.Region.Clone();
                                region.EndLine = mth.ParameterRegion.EndLine;
                                region.EndColumn = mth.ParameterRegion.EndColumn - 1;

                                if (mth.ModifiersRegion != null)
                                {
                                    region.StartLine = mth.ModifiersRegion.EndLine;
                                    region.StartColumn = mth.ModifiersRegion.EndColumn + 1;
                                }
                            }
                            else
                            {
                                region = member.Region;
                            }
                        }
                        else
                        {
                            region = member.Region;
                        }
                    }
                }
                // From here on each block is skipped once an earlier one has found a file.
                if (projectFile == null)
                {
                    // *** local variable
                    ILocalVariableInfo localVarInfo = element as ILocalVariableInfo;
                    // Local variables take the file of their containing member.
                    if (localVarInfo != null && localVarInfo.Parent != null)
                    {
                        ILocalVariable localVar =
                            CodeElementFactory.GetLocalVariable(localVarInfo);
                        if (localVar != null && localVar.Parent != null)
                        {
                            projectFile = localVar.Parent.ProjectFile;
                            if (getDeclarationRegion &&
                                localVar.DeclarationIdentifier != null &&
                                localVar.DeclarationIdentifier.Region != null)
                            {
                                region = localVar.DeclarationIdentifier.Region;
                            }
                            else
                            {
                                region = localVar.Region;
                            }
                        }
                    }
                }
                if (projectFile == null)
                {
                    // *** type
                    ITypeInfo typeInfo = element as ITypeInfo;
                    if (typeInfo != null)
                    {
                        IType type = CodeElementFactory.GetType(typeInfo);
                        if (type != null)
                        {
                            // focus into the first non-generated declaration.
                            ITypeDeclaration firstDecl = type.TypeDeclarations[0];
                            if (type.TypeDeclarations.Count > 1)
                            {
                                int txdCount = type.TypeDeclarations.Count;
                                for (int i = 0; i < txdCount; i++)
                                {
                                    ITypeDeclaration txd = type.TypeDeclarations[i];
                                    if (txd.ProjectFile != null &&
                                        !RuleUtilities.IsGeneratedProjectFile(
                                            txd.ProjectFile.FullName))
                                    {
                                        firstDecl = txd;
                                        break;
                                    }
                                }
                            }

                            projectFile = firstDecl.ProjectFile;
                            if (getDeclarationRegion &&
                                firstDecl.DeclarationIdentifier != null)
                            {
                                region = firstDecl.DeclarationIdentifier.Region;
                            }
                            else
                            {
                                region = firstDecl.Region;
                            }
                        }
                    }
                }
                if (projectFile == null)
                {
                    // *** expression
                    IExpressionInfo expInfo = element as IExpressionInfo;
                    if (expInfo != null)
                    {
                        // Expressions use their own file and full region; there is no
                        // declaration-region variant for them.
                        IExpression expression = CodeElementFactory.GetExpression(expInfo);
                        if (expression != null)
                        {
                            projectFile = expression.ProjectFile;
                            region = expression.Region;
                        }
                    }
                }
                if (projectFile == null)
                {
                    // *** comment
                    ICommentInfo commInfo = element as ICommentInfo;
                    if (commInfo != null)
                    {
                        // Comments take their file from the info's project file rather than from
                        // the comment model object.
                        IComment comment = CodeElementFactory.GetComment(commInfo);
                        if (comment != null)
                        {
                            projectFile =
                                CodeElementFactory.GetProjectFile(commInfo.ProjectFile);
                            region = comment.Region;
                        }
                    }
                }
                if (projectFile == null)
                {
                    // *** XML comment
                    IXmlCommentInfo xmlCommInfo = element as IXmlCommentInfo;
                    if (xmlCommInfo != null)
                    {
                        IComment comment = CodeElementFactory.GetXmlComment(xmlCommInfo);
                        if (comment != null)
                        {
                            projectFile =
                                CodeElementFactory.GetProjectFile(xmlCommInfo.ProjectFile);
                            region = comment.Region;
                        }
                    }
                }
                if (projectFile == null)
                {
                    // *** code region
                    ICodeRegionInfo cdRgnInfo = element as ICodeRegionInfo;
                    if (cdRgnInfo != null)
                    {
                        // ProjectFileInfo is only reachable through the concrete CodeRegionInfo,
                        // so any other ICodeRegionInfo implementation throws an invalid cast here
                        // and ends in the catch below.
                        IProjectFileInfo pfInfo = ((CodeRegionInfo)cdRgnInfo).ProjectFileInfo;
                        if (pfInfo != null)
                        {
                            projectFile =
                                CodeElementFactory.GetProjectFile(pfInfo);
                        }

                        if (projectFile != null)
                        {
                            // for code regions, use the name region
                            IPPRegion nameRegion =
                                    CodeElementFactory.GetCodeRegion(
                                        cdRgnInfo, pfInfo);
                            if (nameRegion != null)
                            {
                                region = nameRegion.NameRegion;
                            }
                        }
                    }
                }
                if (projectFile == null)
                {
                    // *** Xaml tag
                    IXamlTagInfo xamlTagInfo = element as IXamlTagInfo;
                    if (xamlTagInfo != null)
                    {
                        projectFile =
                            CodeElementFactory.GetProjectFile(xamlTagInfo.ProjectFile);
                        if (projectFile != null)
                        {
                            ITag xamlTag =
                                CodeElementFactory.GetXamlTag(xamlTagInfo);
                            if (xamlTag != null)
                            {
                                region = xamlTag.Region;
                            }
                        }
                    }
                }
                if (projectFile == null)
                {
                    // *** Xaml tag attribute
                    IXamlTagAttributeInfo xamlTagAttInfo = element as IXamlTagAttributeInfo;
                    if (xamlTagAttInfo != null && xamlTagAttInfo.Parent != null)
                    {
                        projectFile =
                            CodeElementFactory.GetProjectFile(xamlTagAttInfo.Parent.ProjectFile);
                        if (projectFile != null)
                        {
                            ITagAttribute xamlTagAtt =
                                CodeElementFactory.GetXamlTagAttribute(xamlTagAttInfo);
                            if (xamlTagAtt != null)
                            {
                                region = xamlTagAtt.NameRegion;
                            }
                        }
                    }
                }
                if (projectFile == null)
                {
                    // *** namespace
                    INamespaceInfo nsInfo = element as INamespaceInfo;
                    if (nsInfo != null)
                    {
                        INamespace ns = CodeElementFactory.GetNamespace(nsInfo);
                        if (ns != null)
                        {
                            // A namespace has no single location, so the first inner type with a
                            // namespace declaration that has a region supplies it. The inner loop
                            // stops at that declaration; the outer loop stops only once both file
                            // and region are known, so a declaration whose last identifier has no
                            // region lets later types replace the result.
                            ClassBaseListDictionary classes = ns.InnerTypes;
                            int cCount = classes.Count;
                            for(int i = 0; i < cCount; i++)
                            {
                                IType t = classes[i];
                                TypeDeclarationListDictionary tds = t.TypeDeclarations;
                                int tdsCount = tds.Count;
                                for(int d = 0; d < tdsCount; d++)
                                {
                                    ITypeDeclaration item = tds[d];
                                    INamespaceDeclaration nd =
                                        item.NamespaceDeclaration;
                                    if (nd != null && nd.Region != null)
                                    {
                                        projectFile = nd.ProjectFile;
                                        if (getDeclarationRegion &&
                                            nd.DeclarationIdentifiers != null &&
                                            nd.DeclarationIdentifiers.Count > 0)
                                        {
                                            region = nd.DeclarationIdentifiers.LastItem.Region;
                                        }
                                        else
                                        {
                                            region = nd.Region;
                                        }
                                        break;
                                    }
                                }

                                if (projectFile != null && region != null)
                                {
                                    // break to first type
                                    break;
                                }
                            }
                        }
                    }
                }
                if (projectFile == null)
                {
                    // *** namespace declaration
                    INamespaceDeclarationInfo nsdInfo = element as INamespaceDeclarationInfo;
                    if (nsdInfo != null)
                    {
                        INamespaceDeclaration nsd =
                            CodeElementFactory.GetNamespaceDeclaration(nsdInfo);
                        if (nsd != null)
                        {
                            projectFile = nsd.ProjectFile;
                            if (getDeclarationRegion &&
                                nsd.DeclarationIdentifiers != null &&
                                nsd.DeclarationIdentifiers.Count > 0)
                            {
                                region = nsd.DeclarationIdentifiers.LastItem.Region;
                            }
                            else
                            {
                                region = nsd.Region;
                            }
                        }
                    }
                }
                if (projectFile == null)
                {
                    // *** parameter
                    IParameterInfo paramInfo = element as IParameterInfo;
                    if (paramInfo != null)
                    {
                        IParameter param = CodeElementFactory.GetParameter(paramInfo);
                        if (param != null)
                        {
                            // Parameters take the file of their parent member.
                            projectFile = param.Parent.ProjectFile;
                            if (getDeclarationRegion &&
                                param.DeclarationIdentifier != null &&
                                param.DeclarationIdentifier.Region != null)
                            {
                                region = param.DeclarationIdentifier.Region;
                            }
                            else
                            {
                                region = param.Region;
                            }
                        }
                    }
                }
                if (projectFile == null)
                {
                    // *** statement
                    IStatementInfo statementInfo = element as IStatementInfo;
                    if (statementInfo != null && statementInfo.Member != null)
                    {
                        IStatement statement = CodeElementFactory.GetStatement(statementInfo);
                        if (statement != null && statement.Member != null)
                        {
                            projectFile = statement.Member.ProjectFile;
                            region = statement.Region;

                            if (projectFile.Project != null &&
                                projectFile.Project.Language ==
                                ProjectLanguage.VisualBasic
                                && statement.StatementType != (StatementType.Try)
                                && statement.StatementType != (StatementType.Switch)
                                && statement.StatementType != (StatementType.Do)
                                && statement.StatementType != (StatementType.For)
                                && statement.StatementType != (StatementType.ForEach)
                                && statement.StatementType != (StatementType.With)
                                && statement.StatementType != (StatementType.Try)
                                )
                            {
                                // for the other statements,
                                // the region is from start to the end
                                // of the expression
                                if (statement != null && statement.Region != null &&
                                    statement.Expressions != null &&
                                    statement.Expressions.Count > 0)
                                {
                                    region = statement.Region.Clone();

                                    IExpression exp =
                                        statement.Expressions[statement.Expressions.Count - 1];
                                    if (exp != null && exp.Region != null)
                                    {
                                        region.EndColumn = exp.Region.EndColumn;
                                        region.EndLine = exp.Region.EndLine;
                                        region.EndOffset = exp.Region.EndOffset;
                                    }
                                }
                            }
                            else if ((statement.StatementType ==
                                        StatementType.Switch)
                                        && statement.Region != null &&
                                            statement.Expressions != null &&
                                                statement.Expressions.Count == 0)
                            {

                                // case Select..Case Else 
                                // go from line start to line start + len(Case)
                                region = statement.Region.Clone();
                                // Reached by a Switch statement without expressions in any
                                // language, since the branch above excludes Switch: the region
                                // covers four columns on the start line, so a start at column 9
                                // ends at column 13 and the end offset moves by the same four.
                                region.EndColumn = region.StartColumn + 4;
                                region.EndLine = region.StartLine;
                                region.EndOffset = region.StartOffset + 4;
                            }
                            else if (statement.StatementType ==
                                     StatementType.ForEach
                                     && statement.StartRegion != null)
                            {
                                // A foreach statement with a start region, in any language, is
                                // reduced to that start region; other statements keep their full
                                // region.
                                region = statement.StartRegion.Clone();
                            }
                        }
                    }
                }
                if (projectFile == null)
                {
                    // *** attribute section
                    IAttributeSectionInfo attSectionInfo =
                        element as IAttributeSectionInfo;
                    if (attSectionInfo != null)
                    {
                        IAttributeSection attSection =
                            CodeElementFactory.GetAttibuteSection(attSectionInfo);
                        if (attSection != null)
                        {
                            projectFile = attSection.ProjectFile;
                            region = attSection.Region;
                        }
                    }
                }
                if (projectFile == null)
                {
                    // *** project file
                    IProjectFileInfo pfInfo = element as IProjectFileInfo;
                    if (pfInfo != null)
                    {
                        // A project file element is its own location: its info is returned
                        // directly with no region.
                        projectFileInfo = pfInfo;
                        region = null;
                        return;
                    }
                }
                if (projectFile == null)
                {
                    // *** line info
                    ILineInfo lnInfo = element as ILineInfo;
                    if (lnInfo != null)
                    {
                        // Line infos already hold info objects, so they are returned without
                        // conversion.
                        projectFileInfo = lnInfo.ProjectFile;
                        regionInfo = lnInfo.Region;
                        return;
                    }
                }
                if (projectFile == null)
                {
                    // *** html tag
                    IHtmlTagInfo tagInfo = element as IHtmlTagInfo;
                    if (tagInfo != null)
                    {
                        projectFileInfo = tagInfo.ProjectFile;
                        regionInfo = tagInfo.Region;
                        return;
                    }
                }
                if (projectFile == null)
                {
                    // *** script function
                    IJavaScriptFunctionInfo jsFuncInfo = element as IJavaScriptFunctionInfo;
                    if (jsFuncInfo != null)
                    {
                        IScriptFunction function =
                            CodeElementFactory.GetJavaScriptFunction(jsFuncInfo);
                        if (function != null)
                        {
                            // Script functions take their file from the project file of the script
                            // that contains them.
                            projectFile = function.ProjectFileScript.ProjectFile;
                            if (getDeclarationRegion &&
                                function.DeclarationIdentifier != null)
                            {
                                region = function.DeclarationIdentifier.Region;
                            }
                            else
                            {
                                region = function.Region;
                            }
                        }
                    }
                }
                if (projectFile == null)
                {
                    // *** function parameter
                    IJavaScriptParameterInfo jsParInfo = element as IJavaScriptParameterInfo;
                    if (jsParInfo != null)
                    {
                        IScriptParameter parameter =
                            CodeElementFactory.GetJavaScriptParameter(jsParInfo);
                        if (parameter != null && 
                            parameter.ParentFunction != null &&
                            parameter.ParentFunction.ProjectFileScript != null)
                        {
                            projectFile = parameter.ParentFunction.ProjectFileScript.ProjectFile;
                            // A JavaScript parameter needs its parent function and that function's
                            // script to find its file; if any of them is missing, the element
                            // stays unresolved.
                            region = parameter.Region;
                        }
                    }
                }
                if (projectFile == null)
                {
                    // *** script global variable
                    IJavaScriptGlobalVariableInfo jsgVarInfo =
                        element as IJavaScriptGlobalVariableInfo;
                    if (jsgVarInfo != null)
                    {
                        IScriptVariable globalVariable =
                            CodeElementFactory.GetJavaScriptGlobalVariable(jsgVarInfo);
                        if (globalVariable != null)
                        {
                            projectFile = globalVariable.ProjectFileScript.ProjectFile;
                            region = globalVariable.Region;
                        }
                    }
                }
                if (projectFile == null)
                {
                    // *** script variable
                    IJavaScriptVariableInfo jsVarInfo = element as IJavaScriptVariableInfo;
                    if (jsVarInfo != null)
                    {
                        IScriptVariable variable =
                            CodeElementFactory.GetJavaScriptVariable(jsVarInfo);
                        if (variable != null)
                        {
                            projectFile = variable.ProjectFileScript.ProjectFile;
                            region = variable.Region;
                        }
                    }
                }

                // *** final value
                if (projectFile != null)
                {
                    // retrieve the info
                    projectFileInfo = CodeElementInfoFactory.GetProjectFileInfo(projectFile);
                }
                // A file found without a region still yields projectFileInfo while regionInfo
                // stays null.
                if (region != null)
                {
                    // retrieve the info
                    regionInfo = CodeElementInfoFactory.GetRegionInfo(region);
                }
                
            }
            catch (Exception ex)
            {
                // Errors are logged through IHandledExceptionService rather than propagated, so
                // callers get null outputs instead of an exception.
                IHandledExceptionService handledExcepSvc =
                    (IHandledExceptionService)
                    ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                handledExcepSvc.LogExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Finds the project name for an element by kind, checked in order. When a link in the
        /// chain from element to project is missing, the gap is logged and null returned. Project
        /// elements give their own name, solution and IVisualStudioInfo elements give fixed labels
        /// with a leading space, and unmatched kinds or a null element give null.
        /// </summary>
        private static string ResolveProject(IElementInfo element)
        {
            // Fetched once up front and used by every failure branch below, including the
            // null-element case.
            IHandledExceptionService handledExcepSvc =
                (IHandledExceptionService)
                ServiceManager.Services.GetService(typeof(IHandledExceptionService));

            if (element != null)
            {
                // Local variables are tested before members and reach their project through the
                // parent member's file.
                ILocalVariableInfo localVarInfo = element as ILocalVariableInfo;
                if (localVarInfo != null && localVarInfo.Parent != null)
                {
                    if (localVarInfo.Parent.ProjectFile == null)
                    {
                        handledExcepSvc.LogExceptionHandler(
                            string.Format(CultureInfo.InvariantCulture,
                            "Error in {0}->{1},{2},{3}",
                            "AbstractRuleBase", "ResolveProject", 
                            "localVar.Parent.ProjectFile == null",
                            "localVar:'" + localVarInfo.FullyQualifiedName + "'")
                            );
                        return null;
                    }
                    if (localVarInfo.Parent.ProjectFile.Project == null) 
                    {
                        handledExcepSvc.LogExceptionHandler(
                            string.Format(CultureInfo.InvariantCulture,
                            "Error in {0}->{1},{2},{3}",
                            "AbstractRuleBase", "ResolveProject",
                            "localVar.Parent.ProjectFile.Project == null",
                            "localVar:'" + localVarInfo.FullyQualifiedName + "'")
                            );
                        return null;
                    }
                    return localVarInfo.Parent.ProjectFile.Project.Name;
                }

                IMemberInfo mbrInfo = element as IMemberInfo;
                if (mbrInfo != null)
                {
                    if (mbrInfo.ProjectFile == null)
                    {
                        handledExcepSvc.LogExceptionHandler(
                            string.Format(CultureInfo.InvariantCulture,
                            "Error in {0}->{1},{2},{3}",
                            "AbstractRuleBase", "ResolveProject",
                            "member.ProjectFile == null",
                            "member:'" + mbrInfo.FullyQualifiedName + "'"));
                        return null;
                    }
                    if (mbrInfo.ProjectFile.Project == null)
                    {
                        handledExcepSvc.LogExceptionHandler(
                            string.Format(CultureInfo.InvariantCulture,
                            "Error in {0}->{1},{2},{3}",
                            "AbstractRuleBase", "ResolveProject",
                            "member.ProjectFile.Project == null",
                            "member:'" + mbrInfo.FullyQualifiedName + "'"
                            ));
                        return null;
                    }
                    return mbrInfo.ProjectFile.Project.Name;
                }

                ITypeInfo typeInfo = element as ITypeInfo;
                if (typeInfo != null)
                {
                    // A type can span several files; the project of the first file is used.
                    IProjectFileInfo[] projectFiles = typeInfo.GetProjectFiles();
                    if (projectFiles != null)
                    {
                        if (projectFiles.Length == 0)
                        {
                            handledExcepSvc.LogExceptionHandler(
                                string.Format(CultureInfo.InvariantCulture,
                                "Error in {0}->{1},{2},{3}",
                                "AbstractRuleBase", "ResolveProject",
                                "projectFiles.Length == 0",
                                "type:'" + typeInfo.FullyQualifiedName + "'")
                                );
                            return null;
                        }

                        // A null first entry skips the rest of the type branch, and the later
                        // checks run instead.
                        if (projectFiles[0] != null)
                        {
                            IProjectInfo project = 
                                projectFiles[0].Project;
                            if (project != null)
                            {
                                return project.Name;
                            }
                            else
                            {
                                handledExcepSvc.LogExceptionHandler(
                                string.Format(CultureInfo.InvariantCulture,
                                "Error in {0}->{1},{2},{3}",
                                "AbstractRuleBase", "ResolveProject",
                                "project == null",
                                "type:'" + typeInfo.FullyQualifiedName + "'"));
                                return null;
                            }
                        }
                    }
                    else
                    {
                        handledExcepSvc.LogExceptionHandler(
                            string.Format(CultureInfo.InvariantCulture,
                            "Error in {0}->{1},{2},{3}",
                            "AbstractRuleBase", "ResolveProject",
                            "projectFiles == null",
                            "type:'" + typeInfo.FullyQualifiedName + "'")
                            );
                        return null;
                    }
                }

                INamespaceInfo nsInfo = element as INamespaceInfo;
                if (nsInfo != null)
                {
                    if (nsInfo.Projects == null)
                    {
                        handledExcepSvc.LogExceptionHandler(
                            string.Format(CultureInfo.InvariantCulture,
                            "Error in {0}->{1},{2},{3}",
                            "AbstractRuleBase", "ResolveProject",
                            "ns.Projects",
                            "namespace:'" + nsInfo.FullyQualifiedName + "'")
                            );
                        return null;
                    }
                    if (nsInfo.Projects.Length == 0)
                    {
                        handledExcepSvc.LogExceptionHandler(
                            string.Format(CultureInfo.InvariantCulture,
                            "Error in {0}->{1},{2},{3}",
                            "AbstractRuleBase", "ResolveProject",
                            "ns.Projects.Length",
                            "namespace:'" + nsInfo.FullyQualifiedName + "'")
                            );
                        return null;
                    }
                    // A namespace can span several projects; the first one listed is used.
                    return nsInfo.Projects[0].Name;
                }

                IParameterInfo paramInfo = element as IParameterInfo;
                if (paramInfo != null)
                {
                    if (paramInfo.Parent == null)
                    {
                        handledExcepSvc.LogExceptionHandler(
                            string.Format(CultureInfo.InvariantCulture,
                            "Error in {0}->{1},{2},{3}",
                            "AbstractRuleBase", "ResolveProject",
                            "parameter.Parent == null",
                            "parameter:'" + paramInfo.FullyQualifiedName + "'")
                            );
                        return null;
                    }
                    if (paramInfo.Parent.ProjectFile == null)
                    {
                        handledExcepSvc.LogExceptionHandler(
                            string.Format(CultureInfo.InvariantCulture,
                            "Error in {0}->{1},{2},{3}",
                            "AbstractRuleBase", "ResolveProject",
                            "parameter.Parent.ProjectFile == null",
                            "parameter:'" + paramInfo.FullyQualifiedName + "'")
                            );
                        return null;
                    }
                    if (paramInfo.Parent.ProjectFile.Project == null)
                    {
                        handledExcepSvc.LogExceptionHandler(
                            string.Format(CultureInfo.InvariantCulture,
                            "Error in {0}->{1},{2},{3}",
                            "AbstractRuleBase", "ResolveProject",
                            "parameter.Parent.ProjectFile.Project == null",
                            "parameter:'" + paramInfo.FullyQualifiedName + "'")
                            );
                        return null;
                    }
                    return paramInfo.Parent.ProjectFile.Project.Name;
                }

                IProjectInfo prjInfo = element as IProjectInfo;
                if (prjInfo != null)
                {
                    return prjInfo.Name;
                }
                
                // A project file without a project falls through to the later checks.
                IProjectFileInfo prjFileInfo = element as IProjectFileInfo;
                if (prjFileInfo != null && prjFileInfo.Project != null)
                {
                    return prjFileInfo.Project.Name;
                }

                ISolutionInfo solutionInfo = element as ISolutionInfo;
                if (solutionInfo != null)
                {
                    // The leading space in these labels is part of the returned value.
                    return " Solution";
                }

                IVisualStudioInfo visualStudioInfo = element as IVisualStudioInfo;
                if (visualStudioInfo != null)
                {
                    return " Visual Studio";
                }

                ICodeRegionInfo cdRgnInfo = element as ICodeRegionInfo;
                if (cdRgnInfo != null)
                {
                    // Code regions reach their file only through the concrete CodeRegionInfo, so
                    // the same cast as in ResolveElementLocation applies here.
                    if (((CodeRegionInfo)cdRgnInfo).ProjectFileInfo == null)
                    {
                        handledExcepSvc.LogExceptionHandler(
                            string.Format(CultureInfo.InvariantCulture,
                            "Error in {0}->{1},{2},{3}",
                            "AbstractRuleBase", "ResolveProject",
                            "codeRegionInfo.ProjectFileInfo == null",
                            "codeRegionInfo:'" + cdRgnInfo.Name + "'")
                            );
                        return null;
                    }
                    if (((CodeRegionInfo)cdRgnInfo).ProjectFileInfo.Project == null)
                    {
                        handledExcepSvc.LogExceptionHandler(
                            string.Format(CultureInfo.InvariantCulture,
                            "Error in {0}->{1},{2},{3}",
                            "AbstractRuleBase", "ResolveProject",
                            "codeRegionInfo.ProjectFileInfo.Project == null",
                            "codeRegionInfo:'" + cdRgnInfo.Name + "'")
                            );
                        return null;
                    }
                    return ((CodeRegionInfo)cdRgnInfo).ProjectFileInfo.Project.Name;
                }

                ICommentInfo comInfo = element as ICommentInfo;
                if (comInfo != null)
                {
                    // The comment, XML comment, expression, statement, XAML and HTML tag branches
                    // log a short message naming the missing link instead of the formatted message
                    // used above.
                    if (comInfo.ProjectFile == null)
                    {
                        handledExcepSvc.LogExceptionHandler(
                            "commentInfo.ProjectFile == null");
                        return null;
                    }
                    if (comInfo.ProjectFile.Project == null)
                    {
                        handledExcepSvc.LogExceptionHandler(
                            "commentInfo.ProjectFile.Project == null");
                        return null;
                    }
                    return comInfo.ProjectFile.Project.Name;
                }

                IXmlCommentInfo xmlCommInfo = element as IXmlCommentInfo;
                if (xmlCommInfo != null)
                {
                    if (xmlCommInfo.ProjectFile == null)
                    {
                        handledExcepSvc.LogExceptionHandler(
                            "xmlCommentInfo.ProjectFile == null");
                        return null;
                    }
                    if (xmlCommInfo.ProjectFile.Project == null)
                    {
                        handledExcepSvc.LogExceptionHandler(
                            "xmlCommentInfo.ProjectFile.Project == null");
                        return null;
                    }
                    return xmlCommInfo.ProjectFile.Project.Name;
                }
                
                IExpressionInfo expInfo = element as IExpressionInfo;
                if (expInfo != null)
                {
                    if (expInfo.ProjectFile == null)
                    {
                        handledExcepSvc.LogExceptionHandler(
                            "expressionInfo.ProjectFile == null");
                        return null;
                    }
                    if (expInfo.ProjectFile.Project == null)
                    {
                        handledExcepSvc.LogExceptionHandler(
                            "expressionInfo.ProjectFile.Project == null");
                        return null;
                    }
                    return expInfo.ProjectFile.Project.Name;
                }

                IStatementInfo sInfo = element as IStatementInfo;
                if (sInfo != null)
                {
                    // Statements reach their project through their containing member, so a
                    // statement without one stops here.
                    if (sInfo.Member == null)
                    {
                        handledExcepSvc.LogExceptionHandler(
                            "statementInfo.Member == null");
                        return null;
                    }
                    if (sInfo.Member.ProjectFile == null)
                    {
                        handledExcepSvc.LogExceptionHandler(
                            "statementInfo.Member.ProjectFile == null");
                        return null;
                    }
                    if (sInfo.Member.ProjectFile.Project == null)
                    {
                        handledExcepSvc.LogExceptionHandler(
                            "statementInfo.Member.ProjectFile.Project == null");
                        return null;
                    }
                    return sInfo.Member.ProjectFile.Project.Name;
                }

                #region xaml

                IXamlTagInfo xamlTagInfo = element as IXamlTagInfo;
                if (xamlTagInfo != null)
                {
                    if (xamlTagInfo.ProjectFile == null)
                    {
                        handledExcepSvc.LogExceptionHandler(
                            "xamlTagInfo.ProjectFile == null");
                        return null;
                    }
                    if (xamlTagInfo.ProjectFile.Project == null)
                    {
                        handledExcepSvc.LogExceptionHandler(
                            "xamlTagInfo.ProjectFile.Project == null");
                        return null;
                    }
                    return xamlTagInfo.ProjectFile.Project.Name;
                }

                IXamlTagAttributeInfo xamlTagAttInfo = element as IXamlTagAttributeInfo;
                if (xamlTagAttInfo != null)
                {
                    if (xamlTagAttInfo.Parent == null)
                    {
                        handledExcepSvc.LogExceptionHandler(
                            "xamlTagAttributeInfo.Parent == null");
                        return null;
                    }
                    if (xamlTagAttInfo.Parent.ProjectFile == null)
                    {
                        handledExcepSvc.LogExceptionHandler(
                            "xamlTagAttributeInfo.Parent.ProjectFile == null");
                        return null;
                    }
                    if (xamlTagAttInfo.Parent.ProjectFile.Project == null)
                    {
                        handledExcepSvc.LogExceptionHandler(
                            "xamlTagAttributeInfo.Parent.ProjectFile.Project == null");
                        return null;
                    }
                    return xamlTagAttInfo.Parent.ProjectFile.Project.Name;
                }

                #endregion

                #region  java script

                IJavaScriptFunctionInfo jsFuncInfo = element as IJavaScriptFunctionInfo;
                if (jsFuncInfo != null)
                {
                    if (jsFuncInfo.ProjectFile == null)
                    {
                        handledExcepSvc.LogExceptionHandler(
                            string.Format(CultureInfo.InvariantCulture,
                            "Error in {0}->{1},{2},{3}",
                            "AbstractRuleBase", "ResolveProject",
                            "functionInfo.ProjectFile == null",
                            "member:'" + jsFuncInfo.FullyQualifiedName + "'"));
                        return null;
                    }
                    if (jsFuncInfo.ProjectFile.Project == null)
                    {
                        handledExcepSvc.LogExceptionHandler(
                            string.Format(CultureInfo.InvariantCulture,
                            "Error in {0}->{1},{2},{3}",
                            "AbstractRuleBase", "ResolveProject",
                            "functionInfo.ProjectFile.Project == null",
                            "member:'" + jsFuncInfo.FullyQualifiedName + "'"));
                        return null;
                    }
                    return jsFuncInfo.ProjectFile.Project.Name;
                }

                IJavaScriptParameterInfo jsParInfo = 
                            element as IJavaScriptParameterInfo;
                if (jsParInfo != null)
                {
                    if (jsParInfo.ProjectFile == null)
                    {
                        handledExcepSvc.LogExceptionHandler(
                            string.Format(CultureInfo.InvariantCulture,
                            "Error in {0}->{1},{2},{3}",
                            "AbstractRuleBase", "ResolveProject",
                            "functionParameterInfo.ProjectFile == null",
                            "member:'" + jsParInfo.FullyQualifiedName + "'"));
                        return null;
                    }
                    if (jsParInfo.ProjectFile.Project == null)
                    {
                        handledExcepSvc.LogExceptionHandler(
                            string.Format(CultureInfo.InvariantCulture,
                            "Error in {0}->{1},{2},{3}",
                            "AbstractRuleBase", "ResolveProject",
                            "functionParameterInfo.ProjectFile.Project == null",
                            "member:'" + jsParInfo.FullyQualifiedName + "'"));
                        return null;
                    }
                    return jsParInfo.ProjectFile.Project.Name;
                }

                IJavaScriptGlobalVariableInfo jsgVarInfo =
                            element as IJavaScriptGlobalVariableInfo;
                if (jsgVarInfo != null)
                {
                    if (jsgVarInfo.ProjectFile == null)
                    {
                        handledExcepSvc.LogExceptionHandler(
                            string.Format(CultureInfo.InvariantCulture,
                            "Error in {0}->{1},{2},{3}",
                            "AbstractRuleBase", "ResolveProject",
                            "globalVarInfo.ProjectFile == null",
                            "member:'" + jsgVarInfo.FullyQualifiedName + "'"));
                        return null;
                    }
                    if (jsgVarInfo.ProjectFile.Project == null)
                    {
                        handledExcepSvc.LogExceptionHandler(
                            string.Format(CultureInfo.InvariantCulture,
                            "Error in {0}->{1},{2},{3}",
                            "AbstractRuleBase", "ResolveProject",
                            "globalVarInfo.ProjectFile.Project == null",
                            "member:'" + jsgVarInfo.FullyQualifiedName + "'"));
                        return null;
                    }
                    return jsgVarInfo.ProjectFile.Project.Name;
                }

                IJavaScriptVariableInfo jsVarInfo = 
                            element as IJavaScriptVariableInfo;
                if (jsVarInfo != null)
                {
                    if (jsVarInfo.ProjectFile == null)
                    {
                        handledExcepSvc.LogExceptionHandler(
                            string.Format(CultureInfo.InvariantCulture,
                            "Error in {0}->{1},{2},{3}",
                            "AbstractRuleBase", "ResolveProject",
                            "varInfo.ProjectFile == null",
                            "member:'" + jsVarInfo.FullyQualifiedName + "'"));
                        return null;
                    }
                    if (jsVarInfo.ProjectFile.Project == null)
                    {
                        handledExcepSvc.LogExceptionHandler(
                            string.Format(CultureInfo.InvariantCulture,
                            "Error in {0}->{1},{2},{3}",
                            "AbstractRuleBase", "ResolveProject",
                            "varInfo.ProjectFile.Project == null",
                            "member:'" + jsVarInfo.FullyQualifiedName + "'"));
                        return null;
                    }
                    return jsVarInfo.ProjectFile.Project.Name;
                }

                IHtmlTagInfo tagInfo = element as IHtmlTagInfo;
                if (tagInfo != null)
                {
                    if (tagInfo.ProjectFile == null)
                    {
                        handledExcepSvc.LogExceptionHandler(
                            "tagInfo.ProjectFile == null");
                        return null;
                    }
                    if (tagInfo.ProjectFile.Project == null)
                    {
                        handledExcepSvc.LogExceptionHandler(
                            "tagInfo.ProjectFile.Project == null");
                        return null;
                    }
                    return tagInfo.ProjectFile.Project.Name;
                }
                #endregion
            }
            else
            {
                handledExcepSvc.LogExceptionHandler(
                    string.Format(CultureInfo.InvariantCulture,
                    "Error in {0}->{1},{2},{3}",
                    "AbstractRuleBase", "ResolveProject",
                    "element == null", ""));
                return null;
            }
            return null;
        }

        /// <summary>
        /// Asks the element for its project file first; only when that yields nothing are the
        /// project, project file, solution and IVisualStudioInfo fallbacks tried. The element must
        /// not be null, because ResolveProjectFile is called on it directly.
        /// </summary>
        private static string ResolveProjectFileName(IElementInfo element)
        {
            IProjectFileInfo projecFileInfo = element.ResolveProjectFile();
            if (projecFileInfo != null)
            {
                return projecFileInfo.FullName;
            }

            IProjectInfo projectInfo = element as IProjectInfo;
            if (projectInfo != null)
            {
                return ProjectPropertiesName;
            }

            // A project file element that did not resolve to a file above still gives its own full
            // name here.
            projecFileInfo = element as IProjectFileInfo;
            if (projecFileInfo != null)
            {
                return projecFileInfo.FullName;
            }

            ISolutionInfo solutionInfo = element as ISolutionInfo;
            if (solutionInfo != null)
            {
                return VSPropertiesName;
            }

            IVisualStudioInfo visualStudioInfo = element as IVisualStudioInfo;
            if (visualStudioInfo != null)
            {
                return VSPropertiesName;
            }
            
            return null;
        }

        /// <summary>
        /// Virtual so derived rules can supply their own name; the result feeds ItemName and the
        /// last segment of ItemFullyQualifiedName. Checks run in order and the first match wins, so
        /// a code element is named by its Name even when it also implements a later interface.
        /// </summary>
        protected virtual string ResolveItemName(IElementInfo element)
        {
            
            // If it has a Name property, use it
            ICodeElementInfo ceInfo = element as ICodeElementInfo;
            if(ceInfo != null)
            {
                return ceInfo.Name;
            }

            // Expression
            IExpressionInfo expInfo = element as IExpressionInfo;
            if (expInfo != null)
            {
                // Expression has not Name property, so use a constant
                return "Expression";
            }

            // Statement
            IStatementInfo sInfo = element as IStatementInfo;
            if (sInfo != null)
            {
                // Statement has not Name property, too
                return "Statement";
            }

            // Code Region
            ICodeRegionInfo cdRgnInfo = element as ICodeRegionInfo;
            if (cdRgnInfo != null)
            {
                // Code Region has not Name propety either, so use a constant
                return "Code Region";
            }

            // Comment
            ICommentInfo comInfo = element as ICommentInfo;
            if (comInfo != null)
            {
                // Comment has not Name property too
                return "Comment";
            }
            
            // XmlComment
            IXmlCommentInfo xmlCommInfo = element as IXmlCommentInfo;
            if (xmlCommInfo != null)
            {
                // Xml Comment has not Name property, so use a constant
                return "XML Comment";
            }

            // If it's project info, use its Name property.
            IProjectInfo prInfo = element as IProjectInfo;
            if (prInfo != null)
            {
                return prInfo.Name;
            }

            // If it's file, use its Name
            IProjectFileInfo pfInfo = element as IProjectFileInfo;
            if (pfInfo != null)
            {
                return pfInfo.Name;
            }

            // If it's solution info, use a constant value,
            // Solution has not Name property.
            ISolutionInfo soInfo = element as ISolutionInfo;
            if (soInfo != null)
            {
                return "Solution";
            }

            // If it's a Visual Studio, use a constant value,
            // VS has no Name property.
            IVisualStudioInfo vsInfo = element as IVisualStudioInfo;
            if (vsInfo != null)
            {
                return "Visual Studio";
            }

            // If it's a Xaml Object, use a constant value,
            // Xaml Object class has no Name property.
            IXamlTagInfo xamlTagInfo = element as IXamlTagInfo;
            if (xamlTagInfo != null)
            {
                return "Xaml Object";
            }

            // If it's a Xaml Member, use a constant value,
            // Xaml Member class has no Name property.
            IXamlTagAttributeInfo xamlTagAttInfo = element as IXamlTagAttributeInfo;
            if (xamlTagAttInfo != null)
            {
                return "Xaml Member";
            }

            // If it's an HTML Tag, use its name when it has one,
            // otherwise a constant value for its tag type.
            IHtmlTagInfo tagInfo = element as IHtmlTagInfo;
            // An HTML tag uses its own name when it is not empty, otherwise a label for its
            // TagType; CodeExpression and AspNetExpression both map to "HTML: expression", and tag
            // types not listed fall through to null.
            if (tagInfo != null)
            {
                if (!string.IsNullOrEmpty(tagInfo.Name))
                {
                    return tagInfo.Name;
                }
                else
                {
                    switch (tagInfo.Type)
                    {
                        case TagType.OpenTag:
                            return "HTML: Open tag";

                        case TagType.GeneralText:
                            return "HTML: text";

                        case TagType.CodeTag:
                            return "HTML: code tag";

                        case TagType.DataBindingTag:
                            return "HTML: binding tag";

                        case TagType.ServerSourceText:
                            return "HTML: script";

                        case TagType.ServerScriptTag:
                            return "HTML: script tag";

                        case TagType.CodeExpression:
                            return "HTML: expression";

                        case TagType.ControlTag:
                            return "HTML: control tag";

                        case TagType.AspNetExpression:
                            return "HTML: expression";

                        case TagType.CdataTag:
                        case TagType.XmlCdataOpenTag:
                            return "HTML: CDATA";

                        case TagType.EmptyTag:
                            return "HTML: tag";
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Replaces the info with a fresh one built from the live model object it points to, so the
        /// checks that follow see the current code. The first kind that resolves assigns and
        /// returns; if nothing resolves, elementInfo is left unchanged.
        /// </summary>
        private static void RefreshElement(ref IElementInfo elementInfo)
        {
            INamespaceInfo nsInfo = elementInfo as INamespaceInfo;
            if (nsInfo != null)
            {
                INamespace ns = CodeElementFactory.GetNamespace(nsInfo);
                if (ns != null)
                {
                    elementInfo = CodeElementInfoFactory.GetNamespaceInfo(ns);
                    return;
                }
            }
            INamespaceDeclarationInfo nsdInfo = elementInfo as INamespaceDeclarationInfo;
            if (nsdInfo != null)
            {
                INamespaceDeclaration nsd = CodeElementFactory.GetNamespaceDeclaration(nsdInfo);
                if (nsd != null)
                {
                    elementInfo = CodeElementInfoFactory.GetNamespaceDeclarationInfo(nsd);
                    return;
                }
            }
            ILocalVariableInfo lvInfo = elementInfo as ILocalVariableInfo;
            if (lvInfo != null)
            {
                // A local variable that turns out to be neither a constant nor a variable falls
                // through to the member check below.
                ILocalVariable localVar = CodeElementFactory.GetLocalVariable(lvInfo);
                if (localVar != null)
                {
                    // Constants are tested before plain variables so a local constant keeps its
                    // constant info.
                    ILocalConstant localConst = localVar as ILocalConstant;
                    if (localConst != null)
                    {
                        elementInfo = CodeElementInfoFactory.GetLocalConstantInfo(localConst);
                        return;
                    }

                    IVariable var = localVar as IVariable;
                    if (var != null)
                    {
                        elementInfo = CodeElementInfoFactory.GetVariableInfo(var);
                        return;
                    }
                }
            }
            IMemberInfo mbrInfo = elementInfo as IMemberInfo;
            if (mbrInfo != null)
            {
                IMember member = CodeElementFactory.GetMember(mbrInfo);
                if (member != null)
                {
                    elementInfo = CodeElementInfoFactory.GetMemberInfo(member);
                    return;
                }
            }
            ICodeRegionInfo rgInfo = elementInfo as ICodeRegionInfo;
            if (rgInfo != null)
            {
                IPPRegion member = CodeElementFactory.GetCodeRegion(rgInfo,
                    ((CodeRegionInfo)rgInfo).ProjectFileInfo);
                if (member != null)
                {
                    elementInfo = CodeElementInfoFactory.GetCodeRegionInfo(member,
                        ((CodeRegionInfo)rgInfo).ProjectFileInfo);
                    return;
                }
            }
            ICommentInfo comInfo = elementInfo as ICommentInfo;
            if (comInfo != null)
            {
                IComment member = CodeElementFactory.GetComment(comInfo);
                if (member != null)
                {
                    // The new comment info reuses the old info's Index and project file.
                    elementInfo = CodeElementInfoFactory.GetCommentInfo(member, comInfo.Index,
                        CodeElementFactory.GetProjectFile(comInfo.ProjectFile));
                    return;
                }
            }
            IXmlCommentInfo xmlComInfo = elementInfo as IXmlCommentInfo;
            if (xmlComInfo != null)
            {
                IComment member = CodeElementFactory.GetXmlComment(xmlComInfo);
                if (member != null)
                {
                    elementInfo = CodeElementInfoFactory.GetXmlCommentInfo(member, xmlComInfo.Index,
                        CodeElementFactory.GetProjectFile(xmlComInfo.ProjectFile));
                    return;
                }
            }
            ITypeInfo typeInfo = elementInfo as ITypeInfo;
            if (typeInfo != null)
            {
                IType type = CodeElementFactory.GetType(typeInfo);
                if (type != null)
                {
                    elementInfo = CodeElementInfoFactory.GetTypeInfo(type);
                    return;
                }
            }
            IParameterInfo paramInfo = elementInfo as IParameterInfo;
            if (paramInfo != null)
            {
                IParameter param = CodeElementFactory.GetParameter(paramInfo);
                if (param != null)
                {
                    elementInfo = CodeElementInfoFactory.GetParameterInfo(param);
                    return;
                }
            }
            IProjectFileInfo pfInfo = elementInfo as IProjectFileInfo;
            if (pfInfo != null)
            {
                IProjectFile projectFile = CodeElementFactory.GetProjectFile(pfInfo);
                if (projectFile != null)
                {
                    elementInfo = CodeElementInfoFactory.GetProjectFileInfo(projectFile);
                    return;
                }
            }
            IProjectInfo projectInfo = elementInfo as IProjectInfo;
            if (projectInfo != null)
            {
                if(projectInfo != null)
                {
                    IProject project = CodeElementFactory.GetProject(projectInfo);
                    if (project != null)
                    {
                        elementInfo = CodeElementInfoFactory.GetProjectInfo(project);
                        return;
                    }
                }
            }

            #region xaml

            IXamlTagInfo xamlTagInfo = elementInfo as IXamlTagInfo;
            if (xamlTagInfo != null)
            {
                IXamlTag xamlTagMember =
                        CodeElementFactory.GetXamlTag(xamlTagInfo);
                if (xamlTagMember != null)
                {
                    elementInfo =
                        CodeElementInfoFactory.GetXamlTagInfo(xamlTagMember,
                            CodeElementFactory.GetProjectFile(xamlTagInfo.ProjectFile));
                    return;
                }
            }

            IXamlTagAttributeInfo xamlTagAttInfo = 
                elementInfo as IXamlTagAttributeInfo;
            if (xamlTagAttInfo != null && 
                    xamlTagAttInfo.Parent != null)
            {
                ITagAttribute xamlTagAttMember =
                        CodeElementFactory.GetXamlTagAttribute(xamlTagAttInfo);
                if (xamlTagAttMember != null)
                {
                    elementInfo =
                        CodeElementInfoFactory.GetXamlTagAttributeInfo(xamlTagAttMember,
                            CodeElementFactory.GetProjectFile(xamlTagAttInfo.Parent.ProjectFile));
                    return;
                }
            }

            #endregion

            #region javascript

            IJavaScriptFunctionInfo jsFuncInfo =
                            elementInfo as IJavaScriptFunctionInfo;
            if (jsFuncInfo != null)
            {
                IScriptFunction function =
                    CodeElementFactory.GetJavaScriptFunction(jsFuncInfo);
                if (function != null)
                {
                    elementInfo =
                           CodeElementInfoFactory.GetJavaScriptFunctionInfo(function);
                    return;
                }
            }

            IJavaScriptParameterInfo jsParInfo = elementInfo as IJavaScriptParameterInfo;
            if (jsParInfo != null)
            {
                IScriptParameter parameter =
                    CodeElementFactory.GetJavaScriptParameter(jsParInfo);
                if (parameter != null)
                {
                    elementInfo =
                       CodeElementInfoFactory.GetJavaScriptParameterInfo(parameter);
                    return;
                }
            }

            IJavaScriptGlobalVariableInfo jsgVarInfo =
                elementInfo as IJavaScriptGlobalVariableInfo;
            if (jsgVarInfo != null)
            {
                IScriptVariable globalVariable =
                    CodeElementFactory.GetJavaScriptGlobalVariable(jsgVarInfo);
                if (globalVariable != null)
                {
                    elementInfo =
                       CodeElementInfoFactory.GetJavaScriptGlobalVariableInfo(globalVariable);
                    return;
                }
            }

            IJavaScriptVariableInfo jsVarInfo = elementInfo as IJavaScriptVariableInfo;
            if (jsVarInfo != null)
            {
                IScriptVariable variable =
                    CodeElementFactory.GetJavaScriptVariable(jsVarInfo);
                if (variable != null)
                {
                    elementInfo =
                       CodeElementInfoFactory.GetJavaScriptVariableInfo(variable);
                    return;
                }
            }

            #endregion

            #region html
            IHtmlTagInfo tagInfo = elementInfo as IHtmlTagInfo;
            if (tagInfo != null)
            {
                ITag member = CodeElementFactory.GetHtmlTag(tagInfo);
                if (member != null)
                {
                    // Last check, so it needs no return; the tag collection is passed only when
                    // the tag has a project file.
                    elementInfo =
                        CodeElementInfoFactory.GetHtmlTagInfo(member,
                            member.ProjectFile != null ? member.ProjectFile.Tags : null);
                }
            }
            #endregion
        }

        /// <summary>
        /// Loads a compilation unit's contents only while the parser is set to
        /// OptimizeFor.Behavior; under any other mode this does nothing. The file is parsed for the
        /// rule's project and its compilation unit deserialized.
        /// </summary>
        private void DeserializeFile(string fileName)
        {
            if (fileName != null)
            {
                IParserService parserSvc =
                    (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
                if (parserSvc != null &&
                    parserSvc.Optimization == OptimizeFor.Behavior)
                {
                    // Parsing is keyed by project name and file name; a missing parse result or
                    // compilation unit is skipped.
                    IParseInformation parseInfo =
                        parserSvc.ParseFile(_projectName, fileName);
                    if (parseInfo != null && parseInfo.CompilationUnit != null)
                    {
                        parseInfo.CompilationUnit.Deserialize();
                    }
                }
            }
        }

        /// <summary>
        /// Calls Cleanup on the compilation unit the parser already holds for this project and
        /// file, without parsing anything.
        /// </summary>
        private void CleanupFile(string fileName)
        {
            if (fileName != null)
            {
                IParserService parserSvc =
                    (IParserService)
                    ServiceManager.Services.GetService(typeof(IParserService));

                // A file with no compilation unit for the project is skipped.
                ICompilationUnit cu =
                    parserSvc.GetCompilationUnitFromProjectFileName(_projectName, fileName);
                if (cu != null)
                {
                    cu.Cleanup();
                }
            }
        }

        /// <summary>
        /// Finds the type to work on: the parent type of a parameter's member, else a member's
        /// parent type, else the element itself when it is a type. Any other element gives null,
        /// which sends Deserialize and Cleanup to their single-file path.
        /// </summary>
        private ITypeInfo GetTypeInfoFromRule()
        {
            ITypeInfo type = null;
            IParameterInfo paramInfo = Element as IParameterInfo;
            if (paramInfo != null && paramInfo.Parent != null)
            {
                type = paramInfo.Parent.Parent;
            }
            if (type == null)
            {
                IMemberInfo member = Element as IMemberInfo;
                if (member != null)
                {
                    type = member.Parent;
                }
            }
            if (type == null)
            {
                type = Element as ITypeInfo;
            }
            return type;
        }
        
        /// <summary>
        /// Removes duplicate and empty file names from the type's files, keyed by FullName. When
        /// nothing was removed the original array is returned; otherwise the survivors come from a
        /// Hashtable, whose order is not defined, so they may not keep the original order. Example:
        /// files a.cs, b.cs, a.cs give two entries.
        /// </summary>
        private IProjectFileInfo[] GetProjectFilesFromType(ITypeInfo typeInfo)
        {
            IProjectFileInfo[] projectFiles = typeInfo.GetProjectFiles();
            if (projectFiles != null)
            {
                Hashtable fileNames = new Hashtable();
                int length = projectFiles.Length;
                for (int i = 0; i < length; i++)
                {
                    IProjectFileInfo projectFile = projectFiles[i];
                    // Entries with a null or empty name are dropped, so they too make the count
                    // differ from the array length.
                    if (projectFile.FullName != null && projectFile.FullName.Length > 0 &&
                        !fileNames.ContainsKey(projectFile.FullName))
                    {
                        fileNames.Add(projectFile.FullName, projectFile);
                    }
                }
                if (fileNames != null)
                {
                    // Equal counts mean no entry was dropped or repeated, so the original array is
                    // returned as it is.
                    if (fileNames.Count == length)
                    {
                        return projectFiles;
                    }
                    IProjectFileInfo[] results = (IProjectFileInfo[])Array.CreateInstance(
                      typeof(IProjectFileInfo), fileNames.Count);
                    fileNames.Values.CopyTo(results, 0);
                    return results;
                }
            }
            return projectFiles;
        }

        /// <summary>
        /// Empty in the base; derived rules override it to react to index changes once
        /// SubscribeToCorrectionOptionIndexChanged has attached it.
        /// </summary>
        public virtual void DefaultCorrectionOptionIndex_Changed(
            object sender, EventArgs agrs)
        {
        }

        #endregion

    }
}
