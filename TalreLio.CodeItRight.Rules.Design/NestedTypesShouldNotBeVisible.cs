/*
 * Flags a public nested type with a parent, except types that pass an IsAssignableFrom test
 * against System.Collections.IEnumerator, types whose parent passes one against
 * System.Data.DataSet, and COM-visible types. Check runs these exclusions, then searches the
 * parent's base types and their generic arguments, the parent's non-private members, and the
 * sibling inner types and delegates, to choose a fix. It stores that choice in _options.
 * AutoCorrectionOptions, CorrectDescription, CanCorrect and Correct all read _options, so they
 * describe and apply the fix picked by the latest Check on the same instance.
 */
using System;
using System.Collections.Generic;

using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;

using CodeBase = TalreLio.CodeObjectModel;
using TalreLio.CodeItRight.Sdk.Utils;

namespace TalreLio.CodeItRight.Rules.Design
{
    /// <summary>
    /// Rule implementation.
    /// </summary>
    [Serializable]
    [FxCopMapping("Microsoft.Design", new string[] { "CA1034:NestedTypesShouldNotBeVisible" })]
    [ModificationDate("10/22/2010")]
    [Category("TalreLio.Design")]
    
    public class NestedTypesShouldNotBeVisible : TalreLioDesignRuleBase
    {
        #region Constants

        /// <summary>
        /// Rule title.
        /// </summary>
        private const string TITLE = "Nested types should not be visible";

        /// <summary>
        /// Severity.
        /// </summary>
        private const SeverityLevel SEVERITY = SeverityLevel.Warning;

        /// <summary>
        /// Scopes.
        /// </summary>
        private const RuleScopes SCOPES = RuleScopes.Type;

        /// <summary>
        /// Available targets.
        /// </summary>
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.AllTypes;

        #endregion Constants

        #region Nested Types

        /// <summary>
        /// Enumeration of resolve options.
        /// </summary>
        private enum CorrectOptions
        {
            /// <summary>
            /// These values are the states held in _options. ChangeNestedTypeModifier is 0, so it
            /// is also the field's value before any Check runs. MoveNestedTypeManually is the only
            /// state in which the CanCorrect setter ignores assignments.
            /// </summary>
            ChangeNestedTypeModifier = 0,
            MoveNestedType,
            MoveNestedTypeManually
        }

        #endregion Nested Types

        #region Variables

        /// <summary>
        /// Current correct option.
        /// </summary>
        private CorrectOptions _options;

        #endregion Variables

        #region Properties

        /// <summary>
        /// Gets if rule can be corrected.
        /// </summary>
        public override bool CanCorrect
        {
            // Returns the flag that Check, Correct_0 and the AutoCorrectionOptions getter clear
            // directly when the type can only be moved or must be handled by hand.
            get { return _canCorrect; }
            set
            {
                // While an element is loaded and was classified as needing a manual move, outside
                // callers cannot switch correction back on; the assignment is dropped without
                // notice.
                if (base.Element != null &&
                    _options == CorrectOptions.MoveNestedTypeManually)
                    return;

                _canCorrect = value;
            }
        }

        /// <summary>
        /// Gets correction options.
        /// </summary>
        public override string[] AutoCorrectionOptions
        {
            get
            {
                // Reading this getter has a side effect: in the manual state it clears
                // _canCorrect. Elements that are not ITypeInfo get an empty list.
                ITypeInfo type = base.Element as ITypeInfo;
                if (type != null)
                {
                    // List order matters because Correct maps index 0 to Correct_0 and index 1 to
                    // Correct_1. In the MoveNestedType state the single entry sits at index 0, and
                    // Correct_0 handles that state by moving the type.
                    switch (_options)
                    {
                        case CorrectOptions.ChangeNestedTypeModifier:
                            // The Private keyword text is produced by AmbienceProxy in the context
                            // of the first project file that contains the type.
                            IProjectFileInfo[] wgs = type.GetProjectFiles();
                            if (wgs != null && wgs.Length > 0)
                                return new string[] {
                                            "Change the nested type modifier to " + AmbienceProxy.ConvertModifiers(wgs[0], 
                                                MemberInfoModifiers.Private),
                                            "Move the nested type from its parent type"                                        
                                        };

                            // Without project files the literal spelling Private is used instead.
                            return new string[] {
                                         "Change the nested type modifier to Private",
                                         "Move the nested type from its parent type"
                                    };

                        case CorrectOptions.MoveNestedType:
                            return new string[] {
                                        "Move the nested type from its parent type"
                                    };

                        case CorrectOptions.MoveNestedTypeManually:
                            // Manual case: automatic correction is turned off and only a pointer
                            // to the description is offered.
                            _canCorrect = false;

                            return new string[] {
                                        "see description..."
                                    };
                    }
                }

                // Reached for non-type elements and for any _options value not matched above.
                return new string[] { };
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Checks if rule is broken.
        /// </summary>
        /// <param name="element">Element that should be checked.</param>
        /// <returns>Return true if rule presents violation, 
        /// otherwise false if it passes.</returns>
        public override bool Check(IElementInfo element)
        {
            // Returns true (a violation) for every public type that has a parent and survives the
            // exclusions below; the rest of the method only chooses which fix to offer.
            if (element != null)
            {
                ITypeInfo type = element.ToTypeInfo();
                if (type != null)
                {
                    // Only public nested types are considered; top-level types have no Parent, and
                    // non-public nested types pass.
                    if (type.Parent != null && type.IsPublic)
                    {
                        // Enumerator-like types and types nested in a DataSet-compatible parent
                        // are not reported, and _options is left unchanged for them.
                        if (type.IsAssignableFrom("System.Collections.IEnumerator") ||
                            type.Parent.IsAssignableFrom("System.Data.DataSet"))
                        {
                            return false;
                        }

                        // exclude all COM visible types
                        if (RuleUtilities.IsComVisibleSetAndEqualToSpecifiedValue(type, true))
                        {
                            return false;
                        }

                        // If the parent is not an ITypeMembersInfo, parentType is null and the
                        // member checks below return false, which leaves the modifier change as
                        // the fix.
                        ITypeMembersInfo parentType = type.Parent as ITypeMembersInfo;

                        // Default fix, reset on every Check so that a value from an earlier
                        // element does not carry over.
                        _options = CorrectOptions.ChangeNestedTypeModifier;
                        // This test runs first, so it wins over the member tests: use in the
                        // parent's base types or their generic arguments forces the manual option
                        // with correction off. Example: class Outer : List<Outer.Inner> matches
                        // through the generic argument of List.
                        if (IsUsedInParentTypeGenericArgument(type.FullyQualifiedName, parentType))
                        {
                            _canCorrect = false;
                            _options = CorrectOptions.MoveNestedTypeManually;
                        }
                        else if (IsUsedInPublicMembers(type, parentType))
                        {
                            // The type appears in a non-private member signature of the parent, so
                            // making it private would clash with that member's accessibility; only
                            // moving it is offered.
                            _canCorrect = false;
                            _options = CorrectOptions.MoveNestedType;
                        }
                        else
                        {
                            // Sibling inner types of the parent are scanned next. A sibling's
                            // non-private member or a sibling delegate's signature that uses the
                            // type also leads to the move option. Parents that are not IClassInfo
                            // yield null and skip this loop.
                            ITypeInfo[] innerTypes = GetInnerTypes(parentType);
                            if (innerTypes != null)
                            {
                                for (int i = 0, n = innerTypes.Length; i < n; i++)
                                {
                                    ITypeMembersInfo innerType = innerTypes[i] as ITypeMembersInfo;
                                    // Reference comparison skips the flagged type itself, so its
                                    // own members are not counted.
                                    if (innerType != type)
                                    {
                                        if (innerType != null && IsUsedInPublicMembers(type, innerType))
                                        {
                                            _canCorrect = false;
                                            _options = CorrectOptions.MoveNestedType;
                                            break;
                                        }

                                        // Delegates are checked through the method returned by
                                        // GetMethod, using the delegate project's case
                                        // sensitivity. The first hit ends the scan.
                                        IDelegateInfo delegateInfo = innerTypes[i] as IDelegateInfo;
                                        if (delegateInfo != null && delegateInfo.Project != null)
                                        {
                                            if (IsUsedInMember(type, delegateInfo.GetMethod(), delegateInfo.Project.CaseSensitive))
                                            {
                                                _canCorrect = false;
                                                _options = CorrectOptions.MoveNestedType;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Reaching here always reports a violation, whichever fix was chosen.
                        return true;
                    }
                }
            }

            // Null elements, non-types, top-level types and non-public types do not violate the
            // rule.
            return false;
        }

        /// <summary>
        /// Corrects rule.
        /// </summary>
        /// <returns>Returns true if rule has been successfully corrected,
        /// otherwise false.</returns>
        public override bool Correct(int correctionOptionIndex)
        {
            // The base call runs first. Index 0 then follows whatever fix _options holds, while
            // index 1 always moves the type; any other index returns false.
            base.Correct(correctionOptionIndex);

            switch (correctionOptionIndex)
            {
                case 0:
                    return Correct_0(base.Element.ToTypeInfo());

                case 1:
                    return Correct_1(base.Element.ToTypeInfo());
            }

            return false;
        }

        /// <summary>
        /// Correct the nested type
        /// </summary>
        /// <param name="typeInfo">Type that should be corrected.</param>
        /// <returns>True if rule is corrected, otherwise false.</returns>
        private bool Correct_0(ITypeInfo typeInfo)
        {
            // A null type is reported to the caller as a correction exception rather than returned
            // as false.
            if (typeInfo == null)
                throw new CirCorrectException("Internal error - Type is not specified.");
            
            switch (_options)
            {
                case CorrectOptions.ChangeNestedTypeModifier:
                    // A type referenced outside its parent cannot be made private without breaking
                    // those references. When a second option exists, selection switches to index 1
                    // (move) and automatic correction is turned off before throwing, which steers
                    // the caller to the move fix.
                    if (RuleUtilities.IsTypeUsedOutsideParentType(typeInfo))
                    {
                        string[] correctionOptions = this.AutoCorrectionOptions; 
                        if (correctionOptions != null && correctionOptions.Length > 1)
                        {
                            _canCorrect = false;
                            this.SelectedCorrectionIndex = 1;
                        }

                        throw new CirCorrectException("The type \"" + typeInfo.DisplayName +
                            "\" is used outside the parent type.");
                    }

                    // change nested type modifier
                    MemberInfoModifiers modifiers = typeInfo.Modifiers;
                    // The modifier is rewritten only for public types; otherwise the break leads
                    // to false.
                    if (typeInfo.IsPublic)
                    {
                        // The helper changes a local copy of Modifiers passed by ref; the change
                        // takes effect only once SetModifier writes it back.
                        RuleUtilities.SetAccessibilityModifiers(ref modifiers, MemberInfoModifiers.Private);
                        typeInfo.SetModifier(modifiers);

                        return true;
                    }
                    break;

                // Reached when the only listed option, at index 0, is the move, as
                // AutoCorrectionOptions shows for that state.
                case CorrectOptions.MoveNestedType:
                    // Moves the type into the namespace that currently contains it, taking it out
                    // of its parent; the null argument is passed to Move as it stands.
                    typeInfo.Move(null, typeInfo.Namespace.FullyQualifiedName);
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Correct the nested type
        /// </summary>
        /// <param name="typeInfo">Type that should be corrected.</param>
        /// <returns>True if rule is corrected, otherwise false.</returns>
        private bool Correct_1(ITypeInfo typeInfo)
        {
            // Unlike Correct_0, this ignores _options and the outside-use check and always moves
            // the type.
            if (typeInfo == null)
                throw new CirCorrectException("Internal error - Type is not specified.");

            // move nested type
            typeInfo.Move(null, typeInfo.Namespace.FullyQualifiedName);

            return true;
        }

        /// <summary>
        /// Gets the inner types from given parent type.
        /// </summary>
        /// <param name="typeInfo">Parent type info.</param>
        /// <returns>Inner types.</returns>
        private static ITypeInfo[] GetInnerTypes(ITypeInfo typeInfo)
        {
            // Only IClassInfo parents supply inner types; for any other type null is returned,
            // which Check treats as having no siblings.
            IClassInfo parentType = typeInfo as IClassInfo;
            if (parentType != null)
                return parentType.GetInnerTypes();

            return null;
        }

        /// <summary>
        /// Checks if specfied nested type is used in parent type members.
        /// </summary>
        /// <param name="nestedTypeInfo">Nested type info.</param>
        /// <param name="parentTypeInfo">Parent type info.</param>
        /// <returns>True if nested type is used in parent type members, otherwise false.</returns>
        private static bool IsUsedInPublicMembers(ITypeInfo nestedTypeInfo, ITypeMembersInfo parentTypeInfo)
        {
            // The parent's project is needed for its case-sensitivity setting; without a project
            // nothing counts as used. Every member is passed on, and IsUsedInMember skips only
            // private ones, so protected and internal members count too.
            if (parentTypeInfo != null && parentTypeInfo.Project != null)
            {
                bool caseSensitive = parentTypeInfo.Project.CaseSensitive;
                
                IMemberInfo[] members = parentTypeInfo.GetMembers();
                if (members != null)
                {
                    for (int i = 0, n = members.Length; i < n; i++)
                    {
                        IMemberInfo memberInfo = members[i];
                        
                        // Stops at the first member that uses the type.
                        if (IsUsedInMember(nestedTypeInfo, memberInfo, caseSensitive))
                            return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Checks if nested type is used in given member.
        /// </summary>
        /// <param name="nestedTypeInfo">Nested type info.</param>
        /// <param name="memberInfo">Member info.</param>
        /// <param name="isCaseSensitive">Is project case-sensitive.</param>
        /// <returns>True if nested type is used in member, otherwise false.</returns>
        private static bool IsUsedInMember(ITypeInfo nestedTypeInfo, IMemberInfo memberInfo, bool isCaseSensitive)
        {
            // Private members are skipped. The return type is tested first, then the method, event
            // and property parameter lists; a member that implements more than one of these
            // interfaces is checked through each.
            if (!memberInfo.IsPrivate)
            {
                // check return type
                IReturnTypeInfo returnTypeInfo = memberInfo.ReturnType as IReturnTypeInfo;
                if (returnTypeInfo != null)
                {
                    ITypeInfo typeInfo  = returnTypeInfo.GetType() as ITypeInfo;
                    // Comparing lengths first skips the string comparison for names that cannot be
                    // equal. For example, "Outer.Inner" (11 characters) is compared only with
                    // other 11-character names, and in a case-insensitive project "outer.inner"
                    // then matches.
                    if (typeInfo != null && typeInfo.FullyQualifiedName != null && nestedTypeInfo.FullyQualifiedName != null && 
                        typeInfo.FullyQualifiedName.Length == nestedTypeInfo.FullyQualifiedName.Length)
                    {
                        if (string.Compare(typeInfo.FullyQualifiedName, nestedTypeInfo.FullyQualifiedName,
                            isCaseSensitive ? StringComparison.Ordinal : 
                                StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            return true;
                        }
                    }
                }

                // check method parameters
                IMethodInfo methodInfo = memberInfo as IMethodInfo;
                if (methodInfo != null)
                {
                    IParameterInfo[] parametersInfo = methodInfo.GetParameters();

                    if (IsUsedInParameters(nestedTypeInfo, parametersInfo, isCaseSensitive))
                        return true;
                }

                // check event parameters
                IEventInfo eventInfo = memberInfo as IEventInfo;
                if (eventInfo != null)
                {
                    IParameterInfo[] parametersInfo = eventInfo.GetParameters();

                    if (IsUsedInParameters(nestedTypeInfo, parametersInfo, isCaseSensitive))
                        return true;
                }

                // check property parameters
                IPropertyBaseInfo propertyInfo = memberInfo as IPropertyBaseInfo;
                // Covers property parameters, such as those of an indexer; a null array counts as
                // no match.
                if (propertyInfo != null)
                {
                    IParameterInfo[] parametersInfo = propertyInfo.GetParameters();

                    if (IsUsedInParameters(nestedTypeInfo, parametersInfo, isCaseSensitive))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks if nested type is used in given parameters.
        /// </summary>
        /// <param name="nestedTypeInfo">Nested type info.</param>
        /// <param name="parametersInfo">Parameters info.</param>
        /// <param name="isCaseSensitive">Is project case-sensitive.</param>
        /// <returns>True if nested type is used in parameters, otherwise false.</returns>
        private static bool IsUsedInParameters(ITypeInfo nestedTypeInfo, IParameterInfo[] parametersInfo, bool isCaseSensitive)
        {
            // A null array means no parameters and returns false; the loop stops at the first
            // matching parameter.
            if (parametersInfo != null)
            {
                for (int i = 0, n = parametersInfo.Length; i < n; i++)
                {
                    if (IsUsedInParameter(nestedTypeInfo, parametersInfo[i], isCaseSensitive))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks if nested type is used in given parameter.
        /// </summary>
        /// <param name="nestedTypeInfo">Nested type info.</param>
        /// <param name="parameterInfo">Parameter info.</param>
        /// <param name="isCaseSensitive">Is project case-sensitive.</param>
        /// <returns>True if nested type is used in parameter, otherwise false.</returns>
        private static bool IsUsedInParameter(ITypeInfo nestedTypeInfo, IParameterInfo parameterInfo, bool isCaseSensitive)
        {
            // check return type
            IReturnTypeInfo returnTypeInfo = parameterInfo.ReturnType as IReturnTypeInfo;
            // Uses the same name test as for member return types: the parameter's type must have a
            // non-null fully qualified name of equal length that compares equal under the
            // project's case rule.
            if (returnTypeInfo != null)
            {
                ITypeInfo typeInfo = returnTypeInfo.GetType() as ITypeInfo;
                if (typeInfo != null && typeInfo.FullyQualifiedName != null && nestedTypeInfo.FullyQualifiedName != null &&
                    typeInfo.FullyQualifiedName.Length == nestedTypeInfo.FullyQualifiedName.Length)
                {
                    if (string.Compare(typeInfo.FullyQualifiedName, nestedTypeInfo.FullyQualifiedName,
                            isCaseSensitive ? StringComparison.Ordinal :
                                StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Checks if nested type is used in parent type generic argument.
        /// </summary>
        /// <param name="typeFullyQualifiedName">Type fully qualified name.</param>
        /// <param name="parentTypeInfo">Parent type info.</param>
        /// <returns>True if nested type is used in parent type generic argument 
        /// otherwise false.</returns>
        private bool IsUsedInParentTypeGenericArgument(string typeFullyQualifiedName,
            ITypeInfo parentTypeInfo)
        {
            // Switches from the rule SDK view to the code object model to reach the parent's
            // declarations and base types. The result is false when no class or interface is
            // resolved or it has no declarations.
            CodeBase.Reflection.IClassInterface parentType =
                CodeElementFactory.GetType(parentTypeInfo) as CodeBase.Reflection.IClassInterface;
            if (parentType != null && parentType.TypeDeclarations != null)
            {
                // Only the first declaration is used as the context for resolving base type names.
                CodeBase.Reflection.ITypeDeclaration typeDeclaration = parentType.TypeDeclarations.FirstDeclaration;

                // Case sensitivity here comes from the parent type itself, whereas the member
                // checks use the project's setting.
                return this.IsUsedInParentTypeGenericArgument(typeFullyQualifiedName, typeDeclaration, parentType.BaseTypes,
                    parentTypeInfo.CaseSensitive);
            }

            return false;
        }

        /// <summary>
        /// Checks if nested type is used in parent type generic arguments.
        /// </summary>
        /// <param name="typeFullyQualifiedName">Type fully qualified name.</param>
        /// <param name="typeDeclaration">Parent type declaration.</param>
        /// <param name="returnTypes">Return types.</param>
        /// <param name="caseSensitive">Is project case-sensitive.</param>
        /// <returns>True if nested type is used in the given return types or their generic arguments,
        /// otherwise false.</returns>
        private bool IsUsedInParentTypeGenericArgument(string typeFullyQualifiedName, 
            CodeBase.Reflection.ITypeDeclaration typeDeclaration,
            CodeBase.Reflection.ReturnTypeCollection returnTypes, bool caseSensitive)
        {
            // Walks the base types depth-first. Each one is resolved against the declaration and
            // compared by name, then its generic arguments are searched the same way, so
            // Dictionary<string, List<Outer.Inner>> is found at any depth. A null collection
            // yields false.
            if (returnTypes != null)
            {
                for (int i = 0, n = returnTypes.Count; i < n; i++)
                {
                    CodeBase.Reflection.IReturnType returnType = returnTypes[i];

                    // An unresolved type gives null and skips the name test, but its generic
                    // arguments are still searched.
                    CodeBase.Reflection.IType type = returnType.FindType(typeDeclaration, null, caseSensitive, false);
                    if (type != null && type.FullyQualifiedName != null && type.FullyQualifiedName.Length ==
                        typeFullyQualifiedName.Length)
                    {
                        if (string.Compare(type.FullyQualifiedName, typeFullyQualifiedName,
                                caseSensitive ? StringComparison.Ordinal :
                                    StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            return true;
                        }
                    }

                    if (returnType.GenericArguments != null)
                    {
                        if (IsUsedInParentTypeGenericArgument(typeFullyQualifiedName, typeDeclaration, 
                            returnType.GenericArguments, caseSensitive))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        #endregion Methods

        #region Constructor

        /// <summary>
        /// Default public constructor.
        /// </summary>
        public NestedTypesShouldNotBeVisible()
        {
            // Targets starts from AvailableTargets (all types), and Scopes limits the rule to type
            // level.
            this.Title = TITLE;
            this.Severity = SEVERITY;
            this.Targets = this.AvailableTargets;
            this.Scopes = SCOPES;
        }

        #endregion Constructor

        #region Rule Description

        /// <summary>
        /// Overriden. Return rule's id.
        /// </summary>
        public override string ID
        {
            // Fixed identifier reported for this rule.
            get { return "DE00009"; }
        }

        /// <summary>
        /// Overriden. Return available targets.
        /// </summary>
        public override RuleTargets AvailableTargets
        {
            get { return AVAILABLE_TARGETS; }
        }

        /// <summary>
        /// Overriden. Gets Violation description.
        /// </summary>
        public override string ViolationDescription
        {
            get
            {
                // Returns empty text when no element is loaded or it is not a nested type.
                // Otherwise the parent and type names fill the shared design-rule violation
                // template.
                if (base.Element != null)
                {
                    ITypeInfo type = base.Element as ITypeInfo;
                    if (type != null && type.Parent != null)
                    {
                        return GetDesignRulesViolationDescription(type.Parent.FullyQualifiedName,
                                type.FullyQualifiedName);
                    }
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Overriden. Gets Correct description.
        /// </summary>
        public override string CorrectDescription
        {
            get
            {
                if (base.Element != null)
                {
                    ITypeInfo type = base.Element as ITypeInfo;
                    if (type != null && type.Parent != null)
                    {
                        // Template index 0, 1 or 2 follows the fix chosen by Check, so these texts
                        // line up with the entries in AutoCorrectionOptions.
                        switch (_options)
                        {
                            case CorrectOptions.ChangeNestedTypeModifier:
                                IProjectFileInfo[] wgs = type.GetProjectFiles();
                                if (wgs != null && wgs.Length > 0)
                                {
                                    return GetDesignRulesFixDescription(0, type.FullyQualifiedName,
                                        AmbienceProxy.ConvertModifiers(wgs[0], 
                                            MemberInfoModifiers.Private), type.Parent.FullyQualifiedName);
                                }
                                // Without project files the modifier text cannot be produced, and
                                // the empty string below is returned.
                                break;

                            case CorrectOptions.MoveNestedType:
                                return GetDesignRulesFixDescription(1, type.FullyQualifiedName,
                                    type.Parent.FullyQualifiedName);

                            case CorrectOptions.MoveNestedTypeManually:
                                return GetDesignRulesFixDescription(2, type.FullyQualifiedName,
                                    type.Parent.FullyQualifiedName);
                        }
                    }
                }

                return string.Empty;
            }
        }

        #endregion Rule Description
    }
}
