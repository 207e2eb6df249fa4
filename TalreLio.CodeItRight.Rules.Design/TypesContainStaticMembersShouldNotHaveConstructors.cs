/*
 * Reports a class that is not sealed, derives at most from System.Object, declares only static
 * members apart from constructors and destructors, and still has a public or protected
 * constructor. IsValid holds the member test and is shared by Check and both fixes, which re-run
 * it before editing. Correct maps index 0 to Correct_0, which makes the offending constructors
 * private, and index 1 to Correct_1, which comments them out. These follow the order
 * AutoCorrectionOptions lists them in. The rule keeps no fields, so its texts depend only on the
 * current Element.
 */
using System;

using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeItRight.Sdk.Utils;

namespace TalreLio.CodeItRight.Rules.Design
{
    /// <summary>
    /// A type that contains only static members does not have constructor.
    /// </summary>
    [Serializable]
    [Category("TalreLio.Design")]
	[ModificationDate("10/22/2010")]
	[FxCopMapping("Microsoft.Design", "CA1053:StaticHolderTypesShouldNotHaveConstructors")]
	public class TypesContainStaticMembersShouldNotHaveConstructors : TalreLioDesignRuleBase
    {
        #region Constants...

        private const String TITLE = "Type that contains only static members should not have public or protected constructors";
        private const SeverityLevel SEVERITY = SeverityLevel.Error;

        /// <summary>
        /// Several scopes are listed, but Check acts only when the element converts to a class
        /// info.
        /// </summary>
        private const RuleScopes SCOPES = RuleScopes.Types
                                        | RuleScopes.Interfaces
                                        | RuleScopes.Structures
                                        | RuleScopes.Enums
                                        | RuleScopes.Delegates;

        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Class;

        #endregion

        #region Constructor/Destructors...

        /// <summary>
        /// Constructor.
        /// </summary>
        public TypesContainStaticMembersShouldNotHaveConstructors()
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
            get { return "DE00011"; }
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
                            // Passes the type name and the static, public and protected keywords,
                            // all rendered for the language of the first project file.
                            return GetDesignRulesViolationDescription(
                                type.FullyQualifiedName,
                                AmbienceProxy.ConvertModifiers(projectFiles[0],
                                    MemberInfoModifiers.Static),
                                AmbienceProxy.ConvertModifiers(projectFiles[0],
                                    MemberInfoModifiers.Public),
                                AmbienceProxy.ConvertModifiers(projectFiles[0],
                                    MemberInfoModifiers.Protected));
                        }
                    }
                }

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
                            // The private keyword comes before the type name in this call.
                            return GetDesignRulesFixDescription(
                                AmbienceProxy.ConvertModifiers(projectFiles[0],
                                    MemberInfoModifiers.Private),
                                type.FullyQualifiedName);
                        }
                    }
                }

                return String.Empty;
            }
        }

        /// <summary>
        /// Gets a set of automatic corrections which are available to fix the violated element.
        /// </summary>
        public override String[] AutoCorrectionOptions
        {
            get
            {
                IClassInfo type = Element as IClassInfo;
                if (type != null)
                {
                    IProjectFileInfo[] projectFiles = type.GetProjectFiles();
                    if (projectFiles != null && projectFiles.Length > 0)
                    {
                        // Index 0 makes the constructors private and index 1 comments them out,
                        // matching the Correct switch.
                        return new string[]
                        {
                            String.Concat("Change the constructor(s) modifier to ",
                                AmbienceProxy.ConvertModifiers(projectFiles[0],
                                    MemberInfoModifiers.Private)),
                            "Comment out the constructor(s) in type"
                        };
                    }
                }
                // Empty when the element is not a class info or has no project files.
                return new string[0];
            }
        }

        #endregion

        #region Methods...

        /// <summary>
        /// Checks specified element is violated rules.
        /// </summary>
        /// <param name="element">Element to be checked.</param>
        public override Boolean Check(IElementInfo element)
        {
            if (element != null)
            {
                IClassInfo type = element.ToClassInfo();
                // Sealed classes are skipped.
                if (type != null
                    && !type.IsSealed)
                {
                    // Only classes whose base types come back null, or as exactly one entry named
                    // System.Object, qualify. An empty array matches neither and returns false.
                    ITypeInfo[] typeInfos = type.GetBaseTypes();
                    if (typeInfos == null
                        || (typeInfos.Length == 1
                        && typeInfos[0].FullyQualifiedName == "System.Object"))
                    {
                        // IsValid decides the violation for the remaining classes.
                        return IsValid(type);
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Corrects specified element violated rules.
        /// </summary>
        /// <param name="correctionOptionIndex">Correction option to use in correcting.</param>
        public override Boolean Correct(Int32 correctionOptionIndex)
        {
            // The base call runs first. Indices 0 and 1 follow the AutoCorrectionOptions order,
            // and any other index returns false.
            base.Correct(correctionOptionIndex);

            switch (correctionOptionIndex)
            {
                case 0:
                    return Correct_0(Element.ToClassInfo());

                case 1:
                    return Correct_1(Element.ToClassInfo());

                default:
                    return false;
            }
        }

        /// <summary>
        /// Corrects the specified element that violated rules.
        /// </summary>
        /// <param name="classInfo">A class to be correct.</param>
        private static Boolean Correct_0(IClassInfo classInfo)
        {
            if (classInfo == null)
            {
                throw new CirCorrectException("Internal error - Type is not specified.");
            }

            // Rechecks the class so that a change since Check throws instead of editing.
            if (!IsValid(classInfo))
            {
                throw new CirCorrectException(
                    String.Format("The type \"{0}\" has non static members or does not have public constructor.",
                        classInfo.FullyQualifiedName));
            }

            IMemberInfo[] members = classInfo.GetMembers();
            if (members != null)
            {
                Int32 membersLength = members.Length;
                for (Int32 i = 0; i < membersLength; i++)
                {
                    IMethodInfo methodInfo = members[i] as IMethodInfo;
                    if (methodInfo != null && methodInfo.IsConstructor)
                    {
                        // Only public or protected constructors change; every other constructor
                        // keeps its access.
                        if (methodInfo.IsPublic || methodInfo.IsProtected)
                        {
                            MemberInfoModifiers modifiers = methodInfo.Modifiers;
                            RuleUtilities.SetAccessibilityModifiers(ref modifiers, MemberInfoModifiers.Private);
                            // A Sealed flag on the constructor is cleared by XOR only after the
                            // mask test, so the toggle cannot add the flag.
                            if ((modifiers & MemberInfoModifiers.Sealed) == MemberInfoModifiers.Sealed)
                            {
                                modifiers ^= MemberInfoModifiers.Sealed;
                            }
                            methodInfo.SetModifier(modifiers);
                            continue;
                        }
                    }
                }
                // True even if the loop changed nothing. The IsValid check above requires a public
                // or protected instance constructor, so at least one is normally found.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Corrects the specified element that violated rules.
        /// </summary>
        /// <param name="classInfo">A class to be correct.</param>
        private static Boolean Correct_1(IClassInfo classInfo)
        {
            if (classInfo == null)
            {
                throw new CirCorrectException("Internal error - Type is not specified.");
            }

            // Same recheck as Correct_0 before any constructor is touched.
            if (!IsValid(classInfo))
            {
                throw new CirCorrectException(
                    String.Format("The type \"{0}\" has non static members or does not have public constructor.",
                        classInfo.FullyQualifiedName));
            }

            IMemberInfo[] members = classInfo.GetMembers();
            if (members != null)
            {
                Int32 membersLength = members.Length;
                for (Int32 i = 0; i < membersLength; i++)
                {
                    IMethodInfo methodInfo = members[i] as IMethodInfo;
                    if (methodInfo != null && methodInfo.IsConstructor)
                    {
                        // Each public or protected constructor is commented out in place through
                        // Comment; other members are left alone.
                        if (methodInfo.IsPublic || methodInfo.IsProtected)
                        {
                            methodInfo.Comment();
                            continue;
                        }
                    }
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets a value whose indicates type contains only static members.
        /// </summary>
        /// <param name="classInfo">A type to be checked.</param>
        private static Boolean IsValid(IClassInfo classInfo)
        {
            // Counts static members and non-static constructors or destructors, and notes whether
            // any instance constructor is public or protected. A null member list returns false.
            IMemberInfo[] members = classInfo.GetMembers();
            if (members != null)
            {
                Int32 membersLength = members.Length;
                Int32 staticMembers = 0;
                Int32 constructorDestructorOrNewMembers = 0;
                Boolean publicOrPorectedConstructor = false;
                for (Int32 i = 0; i < membersLength; i++)
                {
                    IMemberInfo member = members[i];
                    // Null entries are still counted in membersLength, so any null makes the
                    // totals fall short.
                    if (member != null)
                    {
                        // A protected instance member other than a constructor fails the check.
                        if (member.IsProtected && !member.IsStatic
                            && !(member is IMethodInfo && ((IMethodInfo)member).IsConstructor))
                        {
                            return false;
                        }
                        else if (member.IsStatic)
                        {
                            // Static members count here, including static constructors, which
                            // therefore never set the public-or-protected flag.
                            staticMembers++;
                            continue;
                        }
                        else
                        {
                            IMethodInfo method = member as IMethodInfo;
                            if (method != null)
                            {
                                if (method.IsConstructor || method.IsDestructor)
                                {
                                    constructorDestructorOrNewMembers++;
                                }
                            }

                            // Only instance constructors set the flag. A protected instance
                            // constructor got past the first test because constructors are exempt
                            // from it.
                            if (method != null
                                && method.IsConstructor)
                            {
                                if (method.IsPublic || method.IsProtected)
                                {
                                    publicOrPorectedConstructor = true;
                                    continue;
                                }
                            }
                        }
                    }
                }
                // Example: one static method plus a public instance constructor gives 1 + 1 == 2
                // with the flag set, so the result is true. With a private constructor instead,
                // the flag stays false. An added instance field leaves a member uncounted. Either
                // way the result is false.
                if (publicOrPorectedConstructor && membersLength > 0
                    && staticMembers > 0
                    && staticMembers
                    + constructorDestructorOrNewMembers == membersLength)
                {
                    return true;
                }
            }

            return false;
        }

        #endregion
    }
}
