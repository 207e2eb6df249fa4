/*
 * Flags async methods that return System.Void and are not event handlers, and for C# offers to
 * change the return type to the task type named by the base class. The project language, read
 * through GetMethodLanguage, decides the rest. For VB.NET the rule is skipped in check-all runs,
 * CanCorrect is false, and the option and fix texts ask for a manual change. Correct with index 0
 * calls ChangeReturnType on the method; no other index does anything.
 */
using System;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Utils;
using System.Globalization;
using TalreLio.Core;
using Constants = TalreLio.Core.Constants;
using TalreLio.CodeItRight.Sdk.Core;

namespace TalreLio.CodeItRight.Rules.Async
{
    /// <summary>
    /// Rule AS00006 is a warning that applies to method elements only.
    /// </summary>
    [Serializable]
    [Category("TalreLio.Async")]
    [ModificationDate("02/13/2013")]
    public class DontCreateAsyncSubMethod : TalreLioAsyncRuleBase
    {
        private const string TITLE = @"Do not create async Sub method";
        private const SeverityLevel SEVERITY = SeverityLevel.Warning;
        private const RuleScopes SCOPES = RuleScopes.AllClasses | RuleScopes.AllDelegates | RuleScopes.AllEnums | RuleScopes.AllInterfaces | RuleScopes.AllMethods | RuleScopes.AllStructs | RuleScopes.AssemblyApplicationFramework | RuleScopes.AssemblyClass | RuleScopes.AssemblyPrivate | RuleScopes.AssemblyPublic | RuleScopes.AssemblyWindowsForms | RuleScopes.AssemblyWindowsPresentationFramework | RuleScopes.ClassInternal | RuleScopes.ClassPrivate | RuleScopes.ClassProtected | RuleScopes.ClassProtectedInternal | RuleScopes.ClassPublic;
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Method;

        public override string[] AutoCorrectionOptions
        {
            get
            {
                // C# and VB.NET each get one option with different wording; any other language, or
                // an element that is not a method, gets an empty array. String.Format has no
                // arguments here, so the text comes out unchanged.
                if (Element != null)
                {
                    var methodInfo = Element as IMethodInfo;
                    if (methodInfo != null)
                    {
                        var methodLanguage = GetMethodLanguage();
                        switch (methodLanguage)
                        {
                            case ProjectInfoLanguage.CSharp:
                                return new[] { String.Format(CultureInfo.InvariantCulture, @"Specify Task or Task<T> return type") };
                            case ProjectInfoLanguage.VBNet:
                                return new[] { String.Format(CultureInfo.InvariantCulture, @"Specify Task or Task<T> return type manually" )};
                        }
                    }
                }
                return new string[0];
            }
        }

        /// <summary>
        /// Only VB.NET methods are excluded from check-all runs; methods without a known project
        /// count as C# and are included.
        /// </summary>
        public override bool SkipOnCheckAll
        {
            get
            {
                var methodLanguage = GetMethodLanguage();
                if (methodLanguage == ProjectInfoLanguage.VBNet)
                {
                    return true;
                }
                return false;
            }
        }

        public override bool CanCorrect
        {
            // Answers from the project language alone: false for VB.NET and true for every other
            // language.
            get
            {
                var methodLanguage = GetMethodLanguage();
                if (methodLanguage == ProjectInfoLanguage.VBNet)
                {
                    return false;
                }
                return true;
            }

            set
            {
                _canCorrect = value;
            }
        }

        public override bool Check(IElementInfo element)
        {
            // Returns false unless Constants.Version matches one of the four listed strings.
            if (!(Constants.Version == @"11.0" || Constants.Version == @"12.0" || Constants.Version == @"14.0" || Constants.Version == @"15.0"))
            {
                return false;
            }
            var methodInfo = element as IMethodInfo;
            // The conditions run in order, so ReturnType is tested for null before the System.Void
            // comparison, which follows the method's case sensitivity; methods that
            // RuleUtilities.IsEventHandler recognises are exempt.
            if (methodInfo != null
                && methodInfo.ReturnType != null
                && methodInfo.IsAsync
                && !RuleUtilities.IsEventHandler(methodInfo)
                && UsageRuleUtilities.IsReturnTypeEqualsSpecifiedType(methodInfo.ReturnType, @"System.Void", methodInfo.CaseSensitive))
            {
                // VB.NET findings are still reported but are marked as not correctable.
                var methodLanguage = GetMethodLanguage();
                if (methodLanguage == ProjectInfoLanguage.VBNet)
                {
                    _canCorrect = false;
                }
                return true;
            }
            return false;
        }

        private bool Correct_0(IElementInfo elementInfo)
        {
            // A missing element counts as an internal error and throws CirCorrectException, while
            // a non-method element just returns false.
            if (elementInfo == null)
            {
                throw new CirCorrectException(@"Internal error - The element is not specified.");
            }
            var methodInfo = elementInfo as IMethodInfo;
            if (methodInfo != null)
            {
                // Replaces the return type with the type given by TaskNamespaceFullName and
                // TaskTypeShortName.
                methodInfo.ChangeReturnType(TaskNamespaceFullName, TaskTypeShortName);
                return true;
            }
            return false;
        }

        public DontCreateAsyncSubMethod()
        {
            Title = TITLE;
            Severity = SEVERITY;
            Targets = AvailableTargets;
            Scopes = SCOPES;
        }

        public override string ID
        {
            get { return @"AS00006"; }
        }

        public override RuleTargets AvailableTargets
        {
            get { return AVAILABLE_TARGETS; }
        }

        public override string ViolationDescription
        {
            get
            {
                if (Element != null)
                {
                    var methodInfo = Element as IMethodInfo;
                    if (methodInfo != null)
                    {
                        // The violation text uses Name, while the fix text uses DisplayName.
                        return GetAsyncRulesViolationDescription(methodInfo.Name);
                    }
                }
                return String.Empty;
            }
        }

        public override string CorrectDescription
        {
            get
            {
                if (Element != null)
                {
                    var methodInfo = Element as IMethodInfo;
                    if (methodInfo != null)
                    {
                        // Fix-text variant 0 is used for C# and variant 1 for VB.NET; other
                        // languages yield an empty string.
                        var methodLanguage = GetMethodLanguage();
                        switch (methodLanguage)
                        {
                            case ProjectInfoLanguage.CSharp:
                                return GetAsyncRulesFixDescription(0, methodInfo.DisplayName);
                            case ProjectInfoLanguage.VBNet:
                                return GetAsyncRulesFixDescription(1, methodInfo.DisplayName);
                        }
                    }
                }
                return String.Empty;
            }
        }

        public override bool Correct(int correctionOptionIndex)
        {
            // Index 0 is the only listed option, so any other index returns false after the base
            // call.
            base.Correct(correctionOptionIndex);
            switch (correctionOptionIndex)
            {
                case 0: return Correct_0(Element);
                default: return false;
            }

        }

        /// <summary>
        /// Defaults to C# when Element is not a method or has no project file or project; otherwise
        /// it returns the project's Language.
        /// </summary>
        private ProjectInfoLanguage GetMethodLanguage()
        {
            var result = ProjectInfoLanguage.CSharp;
            var methodInfo = Element as IMethodInfo;
            if (methodInfo != null && methodInfo.ProjectFile != null && methodInfo.ProjectFile.Project != null)
            {
                result = methodInfo.ProjectFile.Project.Language;
            }
            return result;
        }
    }
}
