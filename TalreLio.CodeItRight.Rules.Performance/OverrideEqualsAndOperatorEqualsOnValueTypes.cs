/*
 * Implements a code-analysis rule that flags structs lacking an overridden Equals(object) or the
 * equality and inequality operators, and can insert the missing members into the source. Check
 * inspects the struct's members and records in _options which members are missing.
 * AutoCorrectionOptions, ViolationDescription, CorrectDescription and Correct all read that stored
 * choice, so Check must run on the same instance before any of them. Correct re-examines the
 * struct, adds a GetHashCode override when none exists, and then adds whichever Equals method or
 * operators the stored choice calls for. The inserted code comes from resource string patterns for
 * C# or Visual Basic.
 */
namespace TalreLio.CodeItRight.Rules.Performance
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.Resources;

    using TalreLio.CodeItRight.Sdk;
    using TalreLio.CodeItRight.Sdk.Core.Exceptions;
    using TalreLio.CodeItRight.Sdk.Core.Reflection;
    using TalreLio.CodeItRight.Sdk.Core.Rules;
    using TalreLio.CodeItRight.Sdk.Core.Utils;
    using TalreLio.CodeItRight.Sdk.Utils;
    using TalreLio.CodeObjectModel.Reflection;

    [Serializable]
    [ModificationDate("10/22/2010")]
    [Category("TalreLio.Performance")]
    [FxCopMapping("Microsoft.Performance", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes")]
    public class OverrideEqualsAndOperatorEqualsOnValueTypes : TalreLioPerformanceRuleBase
    {
        /// <summary>
        /// The three outcomes Check can record; their declaration order matches the indexes 0, 1
        /// and 2 passed to the description helpers.
        /// </summary>
        private enum CorrectOptions
        {
            OverrideEquals,

            ImplementEqualsOperator,

            OverrideEqualsAndImplementEqualsOperator
        }

        private const string TITLE = "Override equals and operator equals on value types";

        private const SeverityLevel SEVERITY = SeverityLevel.Error;

        private const RuleScopes SCOPES = RuleScopes.Struct;

        private const string CATEGORY = "Performance";

        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Code;

        /// <summary>
        /// Written only by Check and read by the description properties and Correct_0, so its value
        /// is only meaningful for the element most recently checked.
        /// </summary>
        private CorrectOptions _options;
        
        /// <summary>
        /// Each outcome yields exactly one option, which is why Correct accepts only index 0; an
        /// element that is not an ITypeInfo yields an empty array.
        /// </summary>
        public override string[] AutoCorrectionOptions
        {
            get
            {
                ITypeInfo typeInfo = Element as ITypeInfo;
                if (typeInfo != null)
                {
                    switch (_options)
                    {
                        case CorrectOptions.OverrideEquals:
                            return new string[] { "Override System.Object.Equals method" };
                        case CorrectOptions.ImplementEqualsOperator:
                            return new string[] { "Implement the equality operator" };
                        case CorrectOptions.OverrideEqualsAndImplementEqualsOperator:
                            return new string[] { "Override System.Object.Equals method and implement the equality operator" };
                    }
                }

                return new string[0];
            }
        }

        /// <summary>
        /// Returns true only for a struct that lacks the Equals override or, in the cases below,
        /// one of the operators, and stores which members are missing; anything else, including
        /// null, returns false.
        /// </summary>
        public override bool Check(IElementInfo element)
        {
            if (element != null)
            {
                // The rule's scope is the structure (RuleScopes.Struct), which the engine does not test.
                ITypeMembersInfo typeInfo = element as IStructInfo;
                if (typeInfo != null)
                {
                    // The language decides operator spelling: C# uses "==" and "!=", any other
                    // language uses "=" and "<>".
                    ProjectInfoLanguage projectInfoLanguage = typeInfo.Project.Language;
                    // The Length check before Substring keeps a short version string from
                    // throwing; for example "8.0.50727" matches "8.0" while "10.0" yields "10."
                    // and does not.
                    string visualStudioVersion = RuleUtilities.GetVisualStudioVersion();

                    // Check membership.
                    IMethodInfo equalsMethod = FindEqualsMethod(typeInfo);
                    IOperatorInfo equalityOperator = FindOperator(typeInfo, projectInfoLanguage == ProjectInfoLanguage.CSharp ? "==" : "=", 2);
                    IOperatorInfo inequalityOperator = FindOperator(typeInfo, projectInfoLanguage == ProjectInfoLanguage.CSharp ? "!=" : "<>", 2);
                    // Missing Equals plus a missing operator gives the combined outcome, but only
                    // for C# or when the version string begins with "8.0"; other non-C# cases fall
                    // through to OverrideEquals alone.
                    if (equalsMethod == null)
                    {
                        if (projectInfoLanguage == ProjectInfoLanguage.CSharp || (visualStudioVersion != null &&
                            visualStudioVersion.Length >= 3 && visualStudioVersion.Substring(0, 3) == "8.0"))
                        {
                            // One missing operator is enough: a C# struct with "==" but no "!="
                            // and no Equals gets the combined outcome.
                            if (equalityOperator == null || inequalityOperator == null)
                            {
                                _options = CorrectOptions.OverrideEqualsAndImplementEqualsOperator;
                                return true;
                            }
                        }
                    }

                    // Reached when Equals is missing but the combined case did not apply, for
                    // example a Visual Basic struct under version "9.0" with no operators, which
                    // is flagged only for Equals.
                    if (equalsMethod == null)
                    {
                        _options = CorrectOptions.OverrideEquals;
                        return true;
                    }
                    else if (projectInfoLanguage == ProjectInfoLanguage.CSharp)
                    {
                        if (equalityOperator == null || inequalityOperator == null)
                        {
                            _options = CorrectOptions.ImplementEqualsOperator;
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Re-finds the members instead of trusting Check's snapshot and throws CirCorrectException
        /// when a member the stored outcome would add already exists, so stale state cannot cause
        /// duplicate definitions.
        /// </summary>
        private bool Correct_0(ITypeMembersInfo typeInfo)
        {
            if (typeInfo == null)
            {
                throw new CirCorrectException("Internal error - Type is not specified.");
            }

            // Prepare.
            ProjectInfoLanguage language = typeInfo.Project.Language;
            bool isEqualsAdded = false;
            bool isEqualsOperatorAdded = false;
            bool isUnequalsOperatorAdded = false;

            // Determine project file to add.
            IProjectFileInfo[] projectFileInfos = typeInfo.GetProjectFiles();
            // A type with no project files cannot be edited, so the method reports false without
            // changing anything.
            if (projectFileInfos != null && projectFileInfos.Length > 0)
            {
                // New members are always written into the first project file listed for the type,
                // which for a type spread over several files is whichever one comes first.
                IProjectFileInfo targetProjectFile = projectFileInfos[0];
                IMethodInfo equalsMethod = FindEqualsMethod(typeInfo);
                IOperatorInfo equalityOperator = FindOperator(typeInfo, language == ProjectInfoLanguage.CSharp ? "==" : "=", 2);
                IOperatorInfo inequalityOperator = FindOperator(typeInfo, language == ProjectInfoLanguage.CSharp ? "!=" : "<>", 2);

                // Add 'using System;'
                SaveCommandUtilities.InsertUsings("System", typeInfo, targetProjectFile);

                // Every branch adds GetHashCode first, and only if no override exists; its result
                // is not counted in the return value, so true means an Equals method or operator
                // was inserted.
                switch (_options)
                {
                    case CorrectOptions.OverrideEquals:
                        if (equalsMethod != null)
                        {
                            throw new CirCorrectException("The Equals method already exists.");
                        }
                        AddGetHashCodeMethod(typeInfo, targetProjectFile, language);
                        return AddEqualsMethod(typeInfo, targetProjectFile, language);
                    case CorrectOptions.ImplementEqualsOperator:
                        // Throws only when both operators exist; with one present, the Add methods
                        // check again and insert only the missing one.
                        if (equalityOperator != null && inequalityOperator != null)
                        {
                            throw new CirCorrectException("The equality operator already exists.");
                        }
                        AddGetHashCodeMethod(typeInfo, targetProjectFile, language);
                        isEqualsOperatorAdded = AddEqualsOperator(typeInfo, targetProjectFile, language);
                        isUnequalsOperatorAdded = AddNotEqualsOperator(typeInfo, targetProjectFile, language);
                        return isEqualsOperatorAdded || isUnequalsOperatorAdded;
                    case CorrectOptions.OverrideEqualsAndImplementEqualsOperator:
                        // Throws if Equals exists or both operators exist, matching the condition
                        // under which Check chose this outcome.
                        if (equalsMethod != null || (equalityOperator != null && inequalityOperator != null))
                        {
                            throw new CirCorrectException("The Equals method or equality operator already exists.");
                        }
                        AddGetHashCodeMethod(typeInfo, targetProjectFile, language);
                        isEqualsAdded = AddEqualsMethod(typeInfo, targetProjectFile, language);
                        isEqualsOperatorAdded = AddEqualsOperator(typeInfo, targetProjectFile, language);
                        isUnequalsOperatorAdded = AddNotEqualsOperator(typeInfo, targetProjectFile, language);
                        return isEqualsAdded || isEqualsOperatorAdded || isUnequalsOperatorAdded;
                }
            }
            return false;
        }

	    public OverrideEqualsAndOperatorEqualsOnValueTypes()
        {
            Title = TITLE;
            Severity = SEVERITY;
            // Uses the overridable AvailableTargets property rather than the constant, so a
            // derived class's override would take effect here.
            Targets = AvailableTargets;
            Scopes = SCOPES;
        }

        #region ICodeItRightRule Members

        public override string ID
        {
            get
            {
                return "PE00002";
            }
        }

        public override RuleTargets AvailableTargets
        {
            get
            {
                return AVAILABLE_TARGETS;
            }
        }

        /// <summary>
        /// Passes the outcome's index, 0 to 2, with the type's fully qualified name; returns an
        /// empty string when there is no element, the element is not an ITypeInfo, or the stored
        /// value matches no case.
        /// </summary>
        public override string ViolationDescription
        {
            get
            {
                if (Element != null)
                {
                    ITypeInfo typeInfo = Element as ITypeInfo;
                    if (typeInfo != null)
                    {
                        switch (_options)
                        {
                            case CorrectOptions.OverrideEquals:
                                return GetPerformanceRulesViolationDescription(0, typeInfo.FullyQualifiedName);
                            case CorrectOptions.ImplementEqualsOperator:
                                return GetPerformanceRulesViolationDescription(1, typeInfo.FullyQualifiedName);
                            case CorrectOptions.OverrideEqualsAndImplementEqualsOperator:
                                return GetPerformanceRulesViolationDescription(2, typeInfo.FullyQualifiedName);
                        }
                    }
                }

                return String.Empty;
            }
        }

        /// <summary>
        /// Unlike ViolationDescription this needs only a non-null Element, not an ITypeInfo, before
        /// choosing the text by the stored outcome.
        /// </summary>
        public override string CorrectDescription
        {
            get
            {
                if (Element != null)
                {
                    switch (_options)
                    {
                        case CorrectOptions.OverrideEquals:
                            return GetPerformanceRulesFixDescription(0);
                        case CorrectOptions.ImplementEqualsOperator:
                            return GetPerformanceRulesFixDescription(1);
                        case CorrectOptions.OverrideEqualsAndImplementEqualsOperator:
                            return GetPerformanceRulesFixDescription(2);
                    }
                }

                return String.Empty;
            }
        }

        public override bool Correct(int correctionOptionIndex)
        {
            // The base call runs before dispatch for every index, including unsupported ones.
            base.Correct(correctionOptionIndex);

            switch (correctionOptionIndex)
            {
                // Index 0 is the only one offered by AutoCorrectionOptions; if Element is not an
                // ITypeMembersInfo, Correct_0 receives null and throws.
                case 0:
                    return Correct_0(Element as ITypeMembersInfo);
                default:
                    Debug.WriteLine("Error - correct option not supported.");
                    break;
            }

            return false;
        }

        #endregion ICodeItRightRule Members

        #region Private methods

        /// <summary>
        /// Matches only an override returning a plain System.Int32 with no parameters, a null
        /// parameter array counting as none; the first match wins.
        /// </summary>
        private static IMethodInfo FindGetHashCodeMethod(ITypeMembersInfo typeInfo)
        {
            IMemberInfo[] members = typeInfo.SearchMember("GetHashCode");
            if (members != null)
            {
                int membersLength = members.Length;
                for (int i = 0; i < membersLength; i++)
                {
                    IMethodInfo method = members[i] as IMethodInfo;
                    if (method != null && method.IsOverride && method.ReturnType != null && !method.ReturnType.IsArray &&
                        !method.ReturnType.IsPointer && method.ReturnType.FullyQualifiedName == "System.Int32")
                    {
                        IParameterInfo[] parameters = method.GetParameters();
                        if (parameters == null || parameters.Length == 0)
                        {
                            return method;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Matches only the override taking exactly one System.Object parameter and returning
        /// System.Boolean, so an Equals(MyStruct) overload without override does not satisfy the
        /// rule.
        /// </summary>
        private static IMethodInfo FindEqualsMethod(ITypeMembersInfo typeInfo)
        {
            IMemberInfo[] members = typeInfo.SearchMember("Equals");
            if (members != null)
            {
                int membersLength = members.Length;
                for (int i = 0; i < membersLength; i++)
                {
                    IMethodInfo method = members[i] as IMethodInfo;
                    if (method != null && method.IsOverride && method.ReturnType != null && !method.ReturnType.IsArray &&
                        !method.ReturnType.IsPointer && method.ReturnType.FullyQualifiedName == "System.Boolean")
                    {
                        IParameterInfo[] parameters = method.GetParameters();
                        if (parameters != null && parameters.Length == 1 && parameters[0].ReturnType != null &&
                            !parameters[0].ReturnType.IsArray && !parameters[0].ReturnType.IsPointer &&
                            parameters[0].ReturnType.FullyQualifiedName == "System.Object")
                        {
                            return method;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Operators are matched by name, a System.Boolean return and the parameter count only;
        /// parameter types are not compared and IsOverride is not required.
        /// </summary>
        private static IOperatorInfo FindOperator(ITypeMembersInfo typeInfo, string operatorName, int parametersCount)
        {
            IMemberInfo[] members = typeInfo.SearchMember(operatorName);
            if (members != null)
            {
                int membersLength = members.Length;
                for (int i = 0; i < membersLength; i++)
                {
                    IOperatorInfo op = members[i] as IOperatorInfo;
                    if (op != null && op.ReturnType != null && !op.ReturnType.IsArray && !op.ReturnType.IsPointer &&
                        op.ReturnType.FullyQualifiedName == "System.Boolean")
                    {
                        IParameterInfo[] parameters = op.GetParameters();
                        if (parameters != null && parameters.Length == parametersCount)
                        {
                            return op;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Each call builds a new ResourceManager over the rule assembly's string table; the
        /// returned text is indented with two tabs to sit inside a type body.
        /// </summary>
        private string GetHashCodeMethodCodeToInsert(ProjectInfoLanguage language)
        {
            ResourceManager resourceManager = new ResourceManager("TalreLio.CodeItRight.Rules.Performance.Resources.Strings", GetType().Assembly);

            if (language.Equals(ProjectInfoLanguage.CSharp))
            {
                return "\t\t" + resourceManager.GetString("GetHashCodeMethodCSharpPattern");
            }
            else if (language.Equals(ProjectInfoLanguage.VisualBasic))
            {
                return "\t\t" + resourceManager.GetString("GetHashCodeMethodVBPattern");
            }

            // Any language other than C# or Visual Basic gets an empty string, which makes
            // AddGetHashCodeMethod skip insertion.
            return String.Empty;
        }

        private string GetEqualsMethodCodeToInsert(ProjectInfoLanguage language)
        {
            ResourceManager resourceManager = new ResourceManager("TalreLio.CodeItRight.Rules.Performance.Resources.Strings", GetType().Assembly);

            if (language.Equals(ProjectInfoLanguage.CSharp))
            {
                return "\t\t" + resourceManager.GetString("EqualsMethodCSharpPattern");
            }
            else if (language.Equals(ProjectInfoLanguage.VisualBasic))
            {
                return "\t\t" + resourceManager.GetString("EqualsMethodVBPattern");
            }

            // Empty for other languages, so AddEqualsMethod then inserts nothing and returns
            // false.
            return String.Empty;
        }

        /// <summary>
        /// The operator token and the type name are passed as the first and second format arguments
        /// of the language's pattern, so one pattern serves both equality and inequality.
        /// </summary>
        private string GetEqualsOperatorCodeToInsert(ProjectInfoLanguage language, string operatorName, ITypeInfo typeInfo,
            IProjectFileInfo projectFileInfo)
        {
            ResourceManager resourceManager = new ResourceManager("TalreLio.CodeItRight.Rules.Performance.Resources.Strings", GetType().Assembly);
            string typeName = typeInfo.Name;

            IClassInterface classInterface = CodeElementFactory.GetType(typeInfo) as IClassInterface;
            // For a generic type the plain name is replaced by the display name plus the converted
            // type parameter list, so the operator's parameters name the constructed type.
            if (classInterface != null && classInterface.TypeParameters != null && classInterface.TypeParameters.Count > 0)
            {
                // A project file without a project passes null as the project name to the
                // converter.
                typeName = classInterface.DisplayName + AmbienceProxy.Convert(projectFileInfo.Project != null ? 
                    projectFileInfo.Project.Name : null, projectFileInfo.FullName, classInterface.TypeParameters);
            }

            if (language.Equals(ProjectInfoLanguage.CSharp))
            {
                return "\t\t" + String.Format(CultureInfo.InvariantCulture, resourceManager.GetString("EqualsOperatorCSharpPattern"), operatorName, typeName);
            }
            else if (language.Equals(ProjectInfoLanguage.VisualBasic))
            {
                return "\t\t" + String.Format(CultureInfo.InvariantCulture, resourceManager.GetString("EqualsOperatorVBPattern"), operatorName, typeName);
            }

            return String.Empty;
        }

        /// <summary>
        /// Inserts the hash code override only when FindGetHashCodeMethod finds none, so repeated
        /// corrections do not add a second one.
        /// </summary>
        private void AddGetHashCodeMethod(ITypeMembersInfo typeInfo, IProjectFileInfo projectFileInfo, ProjectInfoLanguage language)
        {
            IMethodInfo getHashCodeMethod = FindGetHashCodeMethod(typeInfo);
            if (getHashCodeMethod == null)
            {
                string codeToInsert = GetHashCodeMethodCodeToInsert(language);
                if (codeToInsert != null && codeToInsert.Length > 0)
                {
                    typeInfo.AddMember(projectFileInfo, codeToInsert);
                }
            }
        }

        /// <summary>
        /// Unlike the operator helpers this does not look for an existing Equals; Correct_0's check
        /// before calling it is what prevents a duplicate.
        /// </summary>
        private bool AddEqualsMethod(ITypeMembersInfo typeInfo, IProjectFileInfo projectFileInfo, ProjectInfoLanguage language)
        {
            string codeToInsert = GetEqualsMethodCodeToInsert(language);
            if (codeToInsert != null && codeToInsert.Length > 0)
            {
                typeInfo.AddMember(projectFileInfo, codeToInsert);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Re-checks for the operator so that, when only "!=" was missing, the existing "==" is
        /// left alone and false is returned for it.
        /// </summary>
        private bool AddEqualsOperator(ITypeMembersInfo typeInfo, IProjectFileInfo projectFileInfo, ProjectInfoLanguage language)
        {
            IOperatorInfo equalityOperator = FindOperator(typeInfo, language == ProjectInfoLanguage.CSharp ? "==" : "=", 2);
            if (equalityOperator == null)
            {
                string codeToInsert = GetEqualsOperatorCodeToInsert(language, language == ProjectInfoLanguage.CSharp ? "==" : "=",
                    typeInfo, projectFileInfo);
                if (codeToInsert != null && codeToInsert.Length > 0)
                {
                    typeInfo.AddMember(projectFileInfo, codeToInsert);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same flow as AddEqualsOperator with "!=" for C# and "&lt;&gt;" otherwise; returns true
        /// only when code was actually inserted.
        /// </summary>
        private bool AddNotEqualsOperator(ITypeMembersInfo typeInfo, IProjectFileInfo projectFileInfo, ProjectInfoLanguage language)
        {
            IOperatorInfo inequalityOperator = FindOperator(typeInfo, language == ProjectInfoLanguage.CSharp ? "!=" : "<>", 2);
            if (inequalityOperator == null)
            {
                string codeToInsert = GetEqualsOperatorCodeToInsert(language, language == ProjectInfoLanguage.CSharp ? "!=" : "<>",
                    typeInfo, projectFileInfo);
                if (codeToInsert != null && codeToInsert.Length > 0)
                {
                    typeInfo.AddMember(projectFileInfo, codeToInsert);
                    return true;
                }
            }

            return false;
        }

        #endregion Private methods
    }
}
