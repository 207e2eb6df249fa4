/*
 * Implements a code-analysis rule that reports a Global.asax application class deriving from
 * System.Web.HttpApplication when it has no Application_Error method, or when every method found
 * under that name has an empty body. Check resolves the element to a code-model type, confirms the
 * file and the inheritance, and searches the members by name. While searching, it records the
 * matching method in _globalErrorHandler. Correct must run after Check on the same instance,
 * because the correction reads that field. If the field is set, the correction inserts a handler
 * body into the existing method; otherwise it adds a whole handler method built from C# or VB
 * resource patterns.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Reflection;
using System.Resources;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeItRight.Sdk.Rules;
using TalreLio.CodeObjectModel;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace TalreLio.CodeItRight.Rules.AspNet
{
    /// <summary> Verifies that the class is a derivative of the <c>HttpApplication</c> class defined 
    /// in the <c>System.Web.HttpApplication</c> namespace and its in the Global.asax file. 
    /// Always handling exceptions can inform you of problems that you may not know about in your application. </summary>
    [Serializable, Category("TalreLio.AspNet;TalreLio.Security"), ModificationDate("08/23/2011")]
    public class AlwaysDefineGlobalErrorHandler : TalreLioAspNetRuleBase
    {
        /// <summary>
        /// Passed to SearchMember in Check, which finds members by name.
        /// </summary>
        private const string ApplicationErrorHandler = "Application_Error";

        private const string TITLE = "Always define a global error handler";
        private const SeverityLevel SEVERITY = SeverityLevel.Warning;
        /// <summary>
        /// The rule can run at every level from the whole solution down to a single type, but Check
        /// only reports classes declared in a Global.asax file.
        /// </summary>
        private const RuleScopes SCOPES = RuleScopes.Solution | RuleScopes.Project | RuleScopes.ProjectFolder | RuleScopes.SourceFile | RuleScopes.SourceType;
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.AllTypes;

        /// <summary>
        /// Holds the last Application_Error method that IsNotEmptyMethod inspected. Check resets
        /// it, and Correct_0 reads it to choose between filling an existing method and adding a new
        /// one.
        /// </summary>
        private IMethodInfo _globalErrorHandler;

        public override string[] AutoCorrectionOptions
        {
            get
            {
                // Index 0 of this array maps to Correct_0 through the switch in Correct, so the
                // order of options must match those case labels.
                if (Element != null)
                {
                    return new string[] { "Add global error handler" };
                }
                return new string[] { };
            }
        }

        /// <summary> Checks whether the element info passed violates the rule. </summary>
        /// <param name="element"> The element info to check. </param>
        /// <returns> <c>True</c> value if the rule is violated, <c>false</c> value otherwise. </returns>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "This method should be revised and refactored.")]
        public override bool Check(IElementInfo element)
        {
            // The field is reset first so that a handler found for a previously checked class
            // cannot leak into the correction of this one.
            _globalErrorHandler = null;
            IClassInfo classInfo = element.ToClassInfo();
            if (classInfo != null)
            {
                ITypeInfo typeInfo = classInfo;
                if (typeInfo != null)
                {
                    IType type = CodeElementFactory.GetType(typeInfo);
                    if (type != null)
                    {
                        // The file name check comes before the inheritance check, so classes
                        // outside a Global.asax file are rejected without querying the parser
                        // service.
                        if (IsGlobalAsax(type))
                        {
                            IClassInterface classInterface = type as IClassInterface;
                            if (classInterface != null)
                            {
                                // Returns null when no parser service is registered, and then the
                                // rule reports nothing.
                                IClassInterface appType = GetSysClass("System.Web.HttpApplication");
                                if (appType != null)
                                {
                                    if (ClassHelperProxy.IsInheritedFrom(classInterface, appType))
                                    {
                                        // If the class derives from a non-system base class, the
                                        // handler is assumed to live there, so no violation is
                                        // reported.
                                        if (HasCodeBehind(classInterface, appType))
                                        {
                                            return false;
                                        }

                                        #pragma warning disable 168
                                        var caseSensitive = classInfo.Project.CaseSensitive;
                                        #pragma warning restore 168

                                        ITypeMembersInfo typeMembers = element as ITypeMembersInfo;
                                        if (typeMembers != null)
                                        {
                                            // Check treats the element as a violation only if it
                                            // also exposes its members; otherwise the search is
                                            // skipped and Check returns false.
                                            IMemberInfo[] matches = typeMembers.SearchMember(ApplicationErrorHandler, true);
                                            // A violation is reported both when there is no match
                                            // and when every matching method has no statements. In
                                            // the second case, _globalErrorHandler is left
                                            // pointing at an empty method.
                                            if (!IsNotEmptyMethod(matches))
                                            {
                                                return true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Depends on the state left by Check. It returns true only if it changed code, and false
        /// when there is no class, or when no Global.asax file and no existing handler are
        /// available.
        /// </summary>
        private bool Correct_0(IElementInfo elementInfo)
        {
            if (elementInfo != null)
            {
                var classInfo = elementInfo as IClassInfo;

                if (classInfo != null)
                {
                    IProjectFileInfo globalFileInfo = null;

                    // The Global.asax file is needed to add a new member and to choose the project
                    // language. When it is not found, globalFileInfo stays null.
                    IProjectFileInfo[] projectFiles = classInfo.GetProjectFiles();
                    if (projectFiles != null)
                    {
                        foreach (IProjectFileInfo projectFile in projectFiles)
                        {
                            // Uses the same case-insensitive prefix test as IsGlobalAsax, so
                            // "Global.asax.cs" also matches. The first file that matches wins.
                            if (projectFile.Name.StartsWith("GLOBAL.ASAX", StringComparison.OrdinalIgnoreCase))
                            {
                                globalFileInfo = projectFile;
                                break;
                            }
                        }
                    }

                    // An existing but empty handler is filled in place rather than duplicated.
                    // This path does not need the Global.asax file, because the body text falls
                    // back to C# when the file is null.
                    if (_globalErrorHandler != null)
                    {
                        string errorHandlerMethodBodyText = PrepareErrorHandlerMethodBodyText(globalFileInfo);
                        _globalErrorHandler.InsertCodeBlockAtStart(errorHandlerMethodBodyText, null);
                        return true;
                    }

                    string errorHandlerMethodText = PrepareErrorHandlerMethodText(globalFileInfo);
                    // A new method is added only when the target file is known and a pattern
                    // exists for the project's language. For a language other than C# or VB, the
                    // text is empty and nothing changes.
                    if (globalFileInfo != null && errorHandlerMethodText != null && errorHandlerMethodText.Length > 0)
                    {
                        classInfo.AddMember(globalFileInfo, errorHandlerMethodText);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>Initializes a new instance of the <see cref="AlwaysDefineGlobalErrorHandler"/> class with default values. </summary>
        public AlwaysDefineGlobalErrorHandler()
        {
            this.Title = TITLE;
            this.Severity = SEVERITY;
            // Reads the overridable AvailableTargets, which a derived rule could change, rather
            // than the constant directly.
            this.Targets = AvailableTargets;
            this.Scopes = SCOPES;
        }

        /// <summary>Gets a unique identifier of this rule. </summary>
        /// <value> A unique identifier of this rule. </value>
        public override string ID
        {
            get
            {
                return "AN00006";
            }
        }

        /// <summary>Gets the default targets of the rule. </summary>
        /// <value> The default targets of the rule. </value>
        public override RuleTargets AvailableTargets
        {
            get
            {
                return AVAILABLE_TARGETS;
            }
        }

        /// <summary>Gets the description of the rule. </summary>
        /// <value> The description of the rule. </value>
        public override string ViolationDescription
        {
            get
            {
                if (Element != null)
                {
                    return this.GetAspNetRulesViolationDescription();
                }
                return string.Empty;
            }
        }

        /// <summary>Gets a description that explains how this element should be modified. </summary>
        /// <value> The description that explains how this element should be modified. </value>
        public override string CorrectDescription
        {
            get
            {
                if (Element != null)
                {
                    return this.GetAspNetRulesFixDescription();
                }
                return string.Empty;
            }
        }

        /// <summary> Corrects the element with the specified <paramref name="correctionOptionIndex"/>. </summary>
        /// <param name="correctionOptionIndex">The correction option index that was selected. </param>
        /// <returns> Value of <c>true</c> in case the element was modified. </returns>
        public override bool Correct(int correctionOptionIndex)
        {
            // The base implementation runs first, and then the index picks the correction. Any
            // index other than 0 returns false.
            base.Correct(correctionOptionIndex);

            switch (correctionOptionIndex)
            {
                case 0:
                    return Correct_0(Element);
            }
            return false;
        }

        /// <summary> Gets the system class with the specified name. </summary>
        /// <param name="name"> The name of the class to be returned. </param>
        /// <returns> System class if found, <c>null</c> value otherwise. </returns>
        private IClassInterface GetSysClass(string name)
        {
            IClassInterface result = null;
            // Looks up the parser service from the shared service manager on every call. The true
            // argument is passed through to GetSystemClass unchanged.
            IParserService service = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            if (service != null)
            {
                result = service.GetSystemClass(name, true);
            }
            return result;
        }

        /// <summary>
        /// Returns true at the first matching method whose block has at least one statement. For
        /// example, with matches [empty, non-empty], the loop stops at the second method, leaves it
        /// in _globalErrorHandler and returns true. A null or empty array returns false and leaves
        /// the field null.
        /// </summary>
        private bool IsNotEmptyMethod(IMemberInfo[] methods)
        {
            bool result = false;
            if (methods != null)
            {
                int methodsCount = methods.Length;
                if (methodsCount > 0)
                {
                    for (int i = 0; i < methodsCount; i++)
                    {
                        IMethodInfo methodInfo = methods[i] as IMethodInfo;
                        if (methodInfo != null)
                        {
                            // The field is assigned before the body is inspected, so it holds a
                            // method even when that method's code model or block cannot be
                            // obtained.
                            _globalErrorHandler = methodInfo;
                            IMethod method = CodeElementFactory.GetMethod(methodInfo);
                            if (method != null)
                            {
                                IBlock block = method.Block;
                                if (block != null)
                                {
                                    if (block.Statements != null && block.Statements.Count > 0)
                                    {
                                        result = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Only the first declaration of the type is examined, so a class split across files counts
        /// only if its first part comes from a Global.asax file.
        /// </summary>
        private bool IsGlobalAsax(IType type)
        {
            bool result = false;
            if (type.TypeDeclarations != null)
            {
                ITypeDeclaration typeDeclaration = type.TypeDeclarations.FirstDeclaration;
                if (typeDeclaration != null)
                {
                    if (typeDeclaration.ProjectFile != null)
                    {
                        string fileName = typeDeclaration.ProjectFile.Name;
                        if (fileName != null && fileName.Length > 0)
                        {
                            // The prefix test ignores case and also accepts names longer than
                            // "Global.asax" that begin with it.
                            if (fileName.StartsWith("GLOBAL.ASAX", StringComparison.OrdinalIgnoreCase))
                            {
                                result = true;
                            }

                        }
                    }
                }
            }

            return result;
        }

        private static string PrepareErrorHandlerMethodBodyText(IProjectFileInfo projectFileInfo)
        {
            // C# is the default when the file or its project is unknown.
            ProjectInfoLanguage language = ProjectInfoLanguage.CSharp;
            if (projectFileInfo != null)
            {
                if (projectFileInfo.Project != null)
                {
                    language = projectFileInfo.Project.Language;
                }
            }

            // Loads the resource strings embedded in this assembly under the given base name.
            ResourceManager resourceManager = new ResourceManager("TalreLio.CodeItRight.Rules.AspNet.Resources.Strings", Assembly.GetExecutingAssembly());
            if (language.Equals(ProjectInfoLanguage.CSharp))
            {
                return resourceManager.GetString("AlwaysDefineGlobalErrorHandlerBodyCSharpPattern");
            }

            if (language.Equals(ProjectInfoLanguage.VB))
            {
                return resourceManager.GetString("AlwaysDefineGlobalErrorHandlerBodyVBPattern");
            }

            // Any language other than C# or VB gets no body text.
            return string.Empty;
        }

        /// <summary>
        /// Builds the full method declaration by substituting the body pattern into the method
        /// pattern as its format argument. For a VB project, the VB method pattern is formatted
        /// with the VB body pattern.
        /// </summary>
        private static string PrepareErrorHandlerMethodText(IProjectFileInfo projectFileInfo)
        {
            ProjectInfoLanguage language = ProjectInfoLanguage.CSharp;
            if (projectFileInfo != null)
            {
                if (projectFileInfo.Project != null)
                {
                    language = projectFileInfo.Project.Language;
                }
            }

            ResourceManager resourceManager = new ResourceManager("TalreLio.CodeItRight.Rules.AspNet.Resources.Strings", Assembly.GetExecutingAssembly());
            if (language.Equals(ProjectInfoLanguage.CSharp))
            {
                // Formats with the invariant culture so the generated code does not depend on the
                // current culture settings.
                return string.Format(CultureInfo.InvariantCulture, resourceManager.GetString("AlwaysDefineGlobalErrorHandlerCSharpPattern"), resourceManager.GetString("AlwaysDefineGlobalErrorHandlerBodyCSharpPattern"));
            }

            if (language.Equals(ProjectInfoLanguage.VB))
            {
                return string.Format(CultureInfo.InvariantCulture, resourceManager.GetString("AlwaysDefineGlobalErrorHandlerVBPattern"), resourceManager.GetString("AlwaysDefineGlobalErrorHandlerBodyVBPattern"));
            }

            return string.Empty;
        }

        /// <summary>
        /// The appType parameter is not consulted. Only the first entry of BaseClasses is tested.
        /// </summary>
        private bool HasCodeBehind(IClassInterface classInterface, IClassInterface appType)
        {
            ClassCollection baseClasses = classInterface.BaseClasses;

            if (baseClasses != null && baseClasses.Count > 0)
            {
                IClassInterface baseClass = baseClasses[0];

                // A direct base that is not a system class means the Global.asax class derives
                // from a user class rather than directly from HttpApplication.
                if (!(baseClass is ISystemClass))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
