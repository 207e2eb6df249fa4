/*
 * Reports a class that is not abstract, sealed or static yet declares only static members apart
 * from constructors and destructors, and adds the sealed or static modifier to it on request.
 * Check asks IsContainsOnlyStaticMembers, which on success also records in _options whether both
 * fixes or only the sealed one apply. AutoCorrectionOptions, ViolationDescription and
 * CorrectDescription build their texts from that field. AutoCorrectionOptions runs Check itself,
 * but the two description properties do not, so they reflect the last element examined. Correct
 * maps option index 0 to Correct_0, which applies the recorded choice, and index 1 to Correct_1,
 * which always seals.
 */
using System;

using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeItRight.Sdk.Utils;

namespace TalreLio.CodeItRight.Rules.Design
{
    /// <summary>
    /// A type that contains only static members should be marked with the
    /// static sealed modifier.
    /// </summary>
    [Serializable]
    [Category("TalreLio.Design")]
	[ModificationDate("10/22/2010")]
	[FxCopMapping("Microsoft.Design", "CA1052:StaticHolderTypesShouldBeSealed")]
    public class TypesContainStaticMembersShouldBeSealed : TalreLioDesignRuleBase
    {
        #region Constants...

        /// <summary>
        /// Which fix the rule offers and describes. Check, IsContainsOnlyStaticMembers and
        /// Correct_0 overwrite it, so the texts depend on the last element examined; the option
        /// list recomputes it for the current element.
        /// </summary>
        private enum CorrectOptions : int
        {
            /// <summary>
            /// Offers a single option at index 0. It is chosen for classes that are not case
            /// sensitive, classes with an instance constructor or destructor, and classes whose
            /// code element lists more than one base type.
            /// </summary>
            ChangeModifierToSealed,
            /// <summary>
            /// Offers static as option 0 and sealed as option 1, matching the Correct_0 and
            /// Correct_1 dispatch.
            /// </summary>
            ChangeModifierToStatic
        }

        private const String TITLE = "Type that contains only static members should be sealed (NotInheritable)";
        private const SeverityLevel SEVERITY = SeverityLevel.Warning;

        /// <summary>
        /// Several scopes are listed, but Check and both fixes act only when the element converts
        /// to a class info.
        /// </summary>
        private const RuleScopes SCOPES = RuleScopes.Types
                                        | RuleScopes.Interfaces
                                        | RuleScopes.Structures
                                        | RuleScopes.Enums
                                        | RuleScopes.Delegates;

        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Class;

        #endregion

        #region Fields...

        /// <summary>
        /// Instance state shared by every member of the rule. It keeps the sealed default until
        /// IsContainsOnlyStaticMembers first succeeds, and a failed check leaves the previous value
        /// in place.
        /// </summary>
        private CorrectOptions _options = CorrectOptions.ChangeModifierToSealed;

        #endregion

        #region Base overrides...

        /// <summary>
        /// Gets a set of automatic corrections which are available to fix the violated element.
        /// </summary>
        public override string[] AutoCorrectionOptions
        {
            get
            {
                IClassInfo type = Element as IClassInfo;
                if (type != null)
                {
                    // Called to refresh _options for this class before the texts are chosen; its
                    // return value is not used.
                    Check(type);
                    IProjectFileInfo[] projectFiles = type.GetProjectFiles();
                    // Modifier keywords are rendered for the language of the first project file,
                    // so a class with no project files gets no options.
                    if (projectFiles != null && projectFiles.Length > 0)
                    {
                        if (_options == CorrectOptions.ChangeModifierToSealed)
                        {
                            // One option, index 0, which seals the class.
                            return new string[]
                            {
                                String.Concat("Change the type modifier to ",
                                    AmbienceProxy.ConvertModifiers(projectFiles[0],
                                        MemberInfoModifiers.Sealed))
                            };
                        }
                        else if (_options == CorrectOptions.ChangeModifierToStatic)
                        {
                            // Two options in this order: index 0 makes the type static through
                            // Correct_0, and index 1 seals it through Correct_1.
                            return new string[]
                            {
                                String.Concat("Change the type modifier to ",
                                    AmbienceProxy.ConvertModifiers(projectFiles[0],
                                        MemberInfoModifiers.Static)),
                                String.Concat("Change the type modifier to ",
                                    AmbienceProxy.ConvertModifiers(projectFiles[0],
                                        MemberInfoModifiers.Sealed))
                            };
                        }
                    }
                }
                // Reached when the element is not a class info, has no project files, or _options
                // holds neither value.
                return new string[0];
            }
        }

        /// <summary>
        /// Checks specified element is violated rules.
        /// </summary>
        /// <param name="element">Element to be checked.</param>
        public override Boolean Check(IElementInfo element)
        {
            if (element != null)
            {
                IClassInfo type = element.ToClassInfo();

                // A type already abstract, sealed or static needs no change. The last test also
                // sets _options when it passes.
                if (type != null
                    && !type.IsAbstract
                    && !type.IsSealed
                    && !type.IsStatic
                    && IsContainsOnlyStaticMembers(type))
                {
                    if (_options == CorrectOptions.ChangeModifierToStatic)
                    {
                        //If another start inheritance is available. This rule
                        //must be set to be sealed
                        TalreLio.CodeObjectModel.Reflection.IClassInterface classElement =
                            CodeElementFactory.GetType(type) as
                                TalreLio.CodeObjectModel.Reflection.IClassInterface;
                        // A null BaseTypes or a count of 0 or 1 keeps the static option; a count
                        // of 2 or more downgrades it to sealed.
                        if (classElement != null
                            && classElement.BaseTypes != null
                            && classElement.BaseTypes.Count > 1)
                        {
                            _options = CorrectOptions.ChangeModifierToSealed;
                        }
                    }

                    // True means the rule is violated by this element.
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Applies whichever modifier _options names after recomputing it the same way Check does,
        /// so index 0 acts on the choice for this class rather than a stale one.
        /// </summary>
        private Boolean Correct_0(IClassInfo classInfo)
        {
            if (classInfo == null)
            {
                throw new CirCorrectException("Internal error - Type is not specified.");
            }

            // Re-runs the member test. It throws if the class no longer qualifies and otherwise
            // refreshes _options.
            if (!IsContainsOnlyStaticMembers(classInfo))
            {
                throw new CirCorrectException(
                    String.Format("The type \"{0}\" has non static members.",
                        classInfo.FullyQualifiedName));
            }

            // Same base-type downgrade as in Check, so static is never applied to a code element
            // with more than one base type.
            if (_options == CorrectOptions.ChangeModifierToStatic)
            {
                TalreLio.CodeObjectModel.Reflection.IClassInterface classElement =
                    CodeElementFactory.GetType(classInfo) as
                        TalreLio.CodeObjectModel.Reflection.IClassInterface;
                if (classElement != null
                    && classElement.BaseTypes != null
                    && classElement.BaseTypes.Count > 1)
                {
                    _options = CorrectOptions.ChangeModifierToSealed;
                }
            }

            // Refuses when another type derives from this one, since a sealed or static class
            // cannot serve as a base type and those derived types would stop compiling.
            if (RuleUtilities.IsAnyTypeDerivedFromType(classInfo))
            {
                throw new CirCorrectException(
                    String.Format("Another type derived from the type \"{0}\". Please ignore this violation.",
                        classInfo.FullyQualifiedName));
            }

            // Without a project file nothing is changed and the method returns false.
            IProjectFileInfo[] projectFiles = classInfo.GetProjectFiles();
            if (projectFiles != null && projectFiles.Length > 0)
            {
                if (_options == CorrectOptions.ChangeModifierToSealed)
                {
                    // The modifier is OR-ed into the existing ones. An already sealed class is
                    // reported rather than changed.
                    if (classInfo.IsSealed)
                    {
                        throw new CirCorrectException(
                            String.Format("The type \"{0}\" marked as {1}.",
                                classInfo.FullyQualifiedName,
                                AmbienceProxy.ConvertModifiers(projectFiles[0],
                                    MemberInfoModifiers.Sealed)));
                    }
                    classInfo.SetModifier(classInfo.Modifiers |
                        MemberInfoModifiers.Sealed);
                    return true;
                }
                else if (_options == CorrectOptions.ChangeModifierToStatic)
                {
                    // Same guard for static: the static flag is OR-ed in only if it is not already
                    // present.
                    if (classInfo.IsStatic)
                    {
                        throw new CirCorrectException(
                            String.Format("The type \"{0}\" marked as {1}.",
                                classInfo.FullyQualifiedName,
                                AmbienceProxy.ConvertModifiers(projectFiles[0],
                                    MemberInfoModifiers.Static)));
                    }
                    classInfo.SetModifier(classInfo.Modifiers |
                        MemberInfoModifiers.Static);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Backs option index 1, which always seals the class whatever _options held before.
        /// </summary>
        private Boolean Correct_1(IClassInfo classInfo)
        {
            if (classInfo == null)
            {
                throw new CirCorrectException("Internal error - Type is not specified.");
            }

            if (!IsContainsOnlyStaticMembers(classInfo))
            {
                throw new CirCorrectException(
                    String.Format("The type \"{0}\" has non static members.",
                        classInfo.FullyQualifiedName));
            }
            // Set before the derived-type test, so even a refused fix leaves _options at sealed,
            // and later description texts name the sealed fix.
            _options = CorrectOptions.ChangeModifierToSealed;

            if (RuleUtilities.IsAnyTypeDerivedFromType(classInfo))
            {
                throw new CirCorrectException(
                    String.Format("Another type derived from type \"{0}\". Please ignore this violation.",
                        classInfo.FullyQualifiedName));
            }

            IProjectFileInfo[] projectFiles = classInfo.GetProjectFiles();
            if (projectFiles != null && projectFiles.Length > 0)
            {
                if (classInfo.IsSealed)
                {
                    throw new CirCorrectException(
                        String.Format("The type \"{0}\" marked as {1}.",
                            classInfo.FullyQualifiedName,
                            AmbienceProxy.ConvertModifiers(projectFiles[0],
                                MemberInfoModifiers.Sealed)));
                }
                classInfo.SetModifier(classInfo.Modifiers |
                    MemberInfoModifiers.Sealed);
                return true;
            }

            // No project file means nothing is changed.
            return false;
        }
        #endregion

        #region Constructor/Destructors...

        /// <summary>
        /// Constructor.
        /// </summary>
        public TypesContainStaticMembersShouldBeSealed()
        {
            Title = TITLE;
            Severity = SEVERITY;
            // Read through the virtual AvailableTargets property, which here returns Class.
            Targets = AvailableTargets;
            Scopes = SCOPES;
        }

        #endregion

        #region Properties...

        ///<summary>Gets a unique identifier for this rule.</summary>
        public override String ID
        {
            get { return "DE00010"; }
        }

        ///<summary>Gets a targets, ex. VB, C#</summary>
        public override RuleTargets AvailableTargets
        {
            get { return AVAILABLE_TARGETS; }
        }

        /// <summary>
        /// Gets a string that shows a violation.
        /// </summary>
        public override String ViolationDescription
        {
            get
            {
                if (Element != null)
                {
                    ITypeInfo type = Element as ITypeInfo;
                    if (type != null)
                    {
                        IProjectFileInfo[] projectFiles = type.GetProjectFiles();
                        if (projectFiles != null && projectFiles.Length > 0)
                        {
                            String projectFileName = projectFiles[0].FullName;
                            // Arguments are the type name, the static keyword, and the keyword of
                            // the recommended fix: sealed or static according to _options. Only
                            // Check, AutoCorrectionOptions or a fix refreshes that field.
                            if (_options == CorrectOptions.ChangeModifierToSealed)
                            {
                                return GetDesignRulesViolationDescription(
                                    type.FullyQualifiedName,
                                    AmbienceProxy.ConvertModifiers(projectFiles[0],
                                        MemberInfoModifiers.Static),
                                    AmbienceProxy.ConvertModifiers(projectFiles[0],
                                        MemberInfoModifiers.Sealed));
                            }
                            else if (_options == CorrectOptions.ChangeModifierToStatic)
                            {
                                return GetDesignRulesViolationDescription(
                                    type.FullyQualifiedName,
                                    AmbienceProxy.ConvertModifiers(projectFiles[0],
                                        MemberInfoModifiers.Static),
                                    AmbienceProxy.ConvertModifiers(projectFiles[0],
                                        MemberInfoModifiers.Static));
                            }
                        }
                    }
                }

                // Empty when the element is not an ITypeInfo or has no project files.
                return String.Empty;
            }
        }

        /// <summary>
        /// Gets the sentence that describe what CIR should fix the violated element.
        /// </summary>
        public override String CorrectDescription
        {
            get
            {
                if (Element != null)
                {
                    ITypeInfo type = Element as ITypeInfo;
                    if (type != null)
                    {
                        IProjectFileInfo[] projectFiles = type.GetProjectFiles();
                        if (projectFiles != null && projectFiles.Length > 0)
                        {
                            if (_options == CorrectOptions.ChangeModifierToSealed)
                            {
                                // Description index 0 names the sealed fix; index 1 names both
                                // static and sealed. These match the one or two entries
                                // AutoCorrectionOptions returns.
                                return GetDesignRulesFixDescription(0,
                                    type.FullyQualifiedName,
                                    AmbienceProxy.ConvertModifiers(projectFiles[0],
                                        MemberInfoModifiers.Sealed));
                            }
                            else if (_options == CorrectOptions.ChangeModifierToStatic)
                            {
                                return GetDesignRulesFixDescription(1,
                                    type.FullyQualifiedName,
                                    AmbienceProxy.ConvertModifiers(projectFiles[0],
                                        MemberInfoModifiers.Static),
                                    AmbienceProxy.ConvertModifiers(projectFiles[0],
                                        MemberInfoModifiers.Sealed));
                            }
                        }
                    }
                }
                return String.Empty;
            }
        }

        #endregion

        #region Methods...

        /// <summary>
        /// Corrects specified element violated rules.
        /// </summary>
        /// <param name="correctionOptionIndex">Correction option to use in correcting.</param>
        public override Boolean Correct(Int32 correctionOptionIndex)
        {
            // The base call runs before dispatch. Option indices follow the order
            // AutoCorrectionOptions lists them in.
            base.Correct(correctionOptionIndex);

            switch (correctionOptionIndex)
            {
                case 0:
                    return Correct_0(Element.ToClassInfo());

                case 1:
                    return Correct_1(Element.ToClassInfo());

                default:
                    // Any other index changes nothing.
                    return false;
            }
        }

        /// <summary>
        /// Gets a value whose indicates type contains only static members.
        /// </summary>
        /// <param name="classInfo">A type to be checked.</param>
        private Boolean IsContainsOnlyStaticMembers(IClassInfo classInfo)
        {
            // Counts static members and non-static constructors or destructors. The class
            // qualifies only when those two counts cover every entry of GetMembers and at least
            // one member is static. A null member list returns false and leaves _options
            // untouched.
            IMemberInfo[] members = classInfo.GetMembers();
            if (members != null)
            {
                Int32 membersLength = members.Length;
                Int32 staticMembers = 0;
                Int32 constructorDestructorOrNewMembers = 0;

                // Static is the default choice, but a class that is not case sensitive is given
                // only the sealed option.
                CorrectOptions correctOptions = CorrectOptions.ChangeModifierToStatic;
                if (!classInfo.CaseSensitive)
                {
                    correctOptions = CorrectOptions.ChangeModifierToSealed;
                }

                for (Int32 i = 0; i < membersLength; i++)
                {
                    IMemberInfo member = members[i];
                    // A null entry is skipped yet still counted in membersLength, so it makes the
                    // totals fall short and the result false.
                    if (member != null)
                    {
                        // Any protected member, static or not, rejects the class at once without
                        // touching _options.
                        if (member.IsProtected)
                        {
                            return false;
                        }
                        else if (member.IsStatic)
                        {
                            staticMembers++;
                            continue;
                        }
                        else
                        {
                            // Non-static members other than constructors and destructors, such as
                            // instance fields or methods, fall through uncounted and so make the
                            // result false.
                            IMethodInfo method = member as IMethodInfo;
                            if (method != null)
                            {
                                if (method.IsConstructor || method.IsDestructor)
                                {
                                    // The member has already failed the static test here, so each
                                    // instance constructor or destructor limits the fix to sealed.
                                    if (!method.IsStatic)
                                    {
                                        correctOptions = CorrectOptions.ChangeModifierToSealed;
                                    }
                                    constructorDestructorOrNewMembers++;
                                    continue;
                                }
                            }
                        }
                    }
                }
                // Example: two static methods and one instance constructor give 2 + 1 == 3
                // members, so the result is true with the sealed option. A class holding only
                // constructors has no static member and fails.
                if (membersLength > 0 && staticMembers > 0
                    && staticMembers
                    + constructorDestructorOrNewMembers == membersLength)
                {
                    // _options changes only on success.
                    _options = correctOptions;
                    return true;
                }
            }
            return false;
        }
        #endregion
    }
}
