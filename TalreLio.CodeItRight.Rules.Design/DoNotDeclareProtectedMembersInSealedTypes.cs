/*
 * Flags a sealed class that declares a protected member that is not const, not an override, and
 * not a destructor or Finalize method, and offers four fixes. AutoCorrectionOptions lists them in
 * the order that Correct switches on: index 0 unseals the class through Correct_0, and indices 1
 * to 3 move every qualifying protected member to private, public or internal through Correct_1.
 * Modifier keywords in the option, violation and fix texts come from the class's first project
 * file. Check marks the first matching member as the displayed element, while the corrections act
 * on the class held in Element.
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
	/// The scope is the selected element only, and although the targets include all types, Check
	/// reports only when the element converts to a sealed class.
	/// </summary>
	[Serializable]
    [ModificationDateAttribute("10/22/2010")]
    [FxCopMappingAttribute("Microsoft.Design", new string[] { "CA1047:DoNotDeclareProtectedMembersInSealedTypes" })]
    [CategoryAttribute("TalreLio.Design")]
    public class DoNotDeclareProtectedMembersInSealedTypes : TalreLioDesignRuleBase
    {
        private const string TITLE = "Do not declare protected members in sealed types";
        private const SeverityLevel SEVERITY = SeverityLevel.Warning;
        private const RuleScopes SCOPES = RuleScopes.SelectedElement;

        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.AllTypes;

        #region Properties

        // Options require the element to be a class with at least one project file; otherwise the
        // list is empty and nothing can be corrected.
        public override string[] AutoCorrectionOptions
        {
            get
            {
                IClassInfo classInfo = this.Element as IClassInfo;

                if (classInfo != null)
                {
                    IProjectFileInfo[] projectFiles = classInfo.GetProjectFiles();

                    if (projectFiles != null && projectFiles.Length > 0)
                    {
                        return new string[] 
                            { 
                                "Change type to inheritable",						 
                                "Change the member(s) access level to " + AmbienceProxy.ConvertModifiers(projectFiles[0], MemberInfoModifiers.Private),
                                "Change the member(s) access level to " + AmbienceProxy.ConvertModifiers(projectFiles[0], MemberInfoModifiers.Public),
                                "Change the member(s) access level to " + AmbienceProxy.ConvertModifiers(projectFiles[0], MemberInfoModifiers.Internal)
                            };
                    }
                }

                return new string[0];
            }
        }

        #endregion

        #region Overrides

        #region Check

        // Scans members in GetMembers order and stops at the first qualifying one, so only that
        // member is displayed even when several qualify.
        public override bool Check(IElementInfo element)
        {
            if (element != null)
            {
                IClassInfo classInfo = element.ToClassInfo();

                if (classInfo != null && classInfo.IsSealed)
                {
                    IMemberInfo[] memberInfos = classInfo.GetMembers();

                    // A null member list means nothing is reported.
                    if (memberInfos != null)
                    {
                        int memberCount = memberInfos.Length;

                        IMemberInfo memberInfo;
                        IMethodInfo methodInfo;

                        for (int i = 0; i < memberCount; i++)
                        {
                            memberInfo = memberInfos[i];

                            // Const members never cause a report, even when they are protected.
                            if (memberInfo != null && (memberInfo.Modifiers & MemberInfoModifiers.Const) != MemberInfoModifiers.Const)
                            {
                                methodInfo = memberInfo as IMethodInfo;

                                // Destructors and Finalize methods may stay protected in a sealed
                                // class without being reported.
                                if (methodInfo != null && (methodInfo.IsDestructor || UsageRuleUtilities.IsFinalizeMethod(methodInfo)))
                                {
                                    continue;
                                }

                                // An override cannot change the access level of the member it
                                // overrides, so protected overrides are not reported.
                                if (memberInfo.IsProtected && ! RuleUtilities.IsMemberOverride(memberInfo))
                                {
                                    this.SetDisplayedElement(memberInfo);

                                    return true;
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }

		// Throws when the class is null, returns false when the class has no project file, and
		// throws when the class is no longer sealed.
		private static bool Correct_0(IClassInfo classInfo)
        {
            if (classInfo == null)
            {
                throw new CirCorrectException("Internal error - Type is not specified.");
            }

            IProjectFileInfo[] projectFiles = classInfo.GetProjectFiles();

            if (projectFiles != null && projectFiles.Length > 0)
            {
                if (classInfo.IsSealed)
                {
                    // XOR clears the Sealed flag, which IsSealed has just confirmed is set; the
                    // other modifier bits stay as they are. Example: sealed public becomes public.
                    classInfo.SetModifier(classInfo.Modifiers ^ MemberInfoModifiers.Sealed);

                    return true;
                }

                throw new CirCorrectException(string.Format("The type \"{0}\" not marked as {1}.", classInfo.FullyQualifiedName, 
                                                                    AmbienceProxy.ConvertModifiers(projectFiles[0], MemberInfoModifiers.Sealed)));
            }

            return false;
        }

        // Unlike Check, this loop also changes protected const members, and it applies the new
        // access level to every qualifying member rather than only the first one found.
        private static bool Correct_1(IClassInfo classInfo,
									  int optionIndex)
        {
            if (classInfo == null)
            {
                throw new CirCorrectException("Internal error - Type is not specified.");
            }

            IProjectFileInfo[] projectFiles = classInfo.GetProjectFiles();

            if (projectFiles != null && projectFiles.Length > 0)
            {
                if (classInfo.IsSealed)
                {
                    // Indices outside 1 to 3 fall back to private; Correct only passes 1, 2 or 3.
                    MemberInfoModifiers newModifier = MemberInfoModifiers.Private;

                    switch (optionIndex)
                    {
                        case 1:

                            newModifier = MemberInfoModifiers.Private;
                            break;

                        case 2:

                            newModifier = MemberInfoModifiers.Public;
                            break;

                        case 3:

                            newModifier = MemberInfoModifiers.Internal;
                            break;
                    }

                    IMemberInfo[] memberInfos = classInfo.GetMembers();

                    if (memberInfos != null)
                    {
                        int memberCount = memberInfos.Length;

                        IMemberInfo memberInfo;
                        IMethodInfo methodInfo;
                        MemberInfoModifiers modifiers;

                        for (int i = 0; i < memberCount; i++)
                        {
                            memberInfo = memberInfos[i];

                            // Overrides are left alone before the destructor test, matching
                            // Check's exclusions.
                            if (memberInfo != null && ! RuleUtilities.IsMemberOverride(memberInfo))
                            {
                                methodInfo = memberInfo as IMethodInfo;

                                if (methodInfo != null && (methodInfo.IsDestructor || UsageRuleUtilities.IsFinalizeMethod(methodInfo)))
                                {
                                    continue;
                                }

                                if (memberInfo.IsProtected)
                                {
                                    modifiers = memberInfo.Modifiers;

                                    // The current modifiers are passed by ref so
                                    // SetAccessibilityModifiers can adjust them toward the chosen
                                    // level before they are written back.
                                    RuleUtilities.SetAccessibilityModifiers(ref modifiers, newModifier);

                                    memberInfo.SetModifier(modifiers);
                                }
                            }
                        }

                        // Returns true even when no member was protected, as long as the member
                        // list was obtained. A null list falls through to the "not sealed"
                        // exception, even though the class is sealed.
                        return true;
                    }
                }

                throw new CirCorrectException(string.Format("The type \"{0}\" not marked as {1}.", classInfo.FullyQualifiedName, 
                                                                    AmbienceProxy.ConvertModifiers(projectFiles[0], MemberInfoModifiers.Sealed)));
            }

            return false;
        }

        #endregion

        #region Ctor

        public DoNotDeclareProtectedMembersInSealedTypes()
        {
            this.Title = DoNotDeclareProtectedMembersInSealedTypes.TITLE;
            this.Severity = DoNotDeclareProtectedMembersInSealedTypes.SEVERITY;
            this.Targets = this.AvailableTargets;
            this.Scopes = DoNotDeclareProtectedMembersInSealedTypes.SCOPES;
        }

        #endregion

        #region ID

        public override string ID
        {
            get
            {
                return "DE00002";
            }
        }

        #endregion
		
        #region AvailableTargets

        public override RuleTargets AvailableTargets
        {
            get
            {
                return DoNotDeclareProtectedMembersInSealedTypes.AVAILABLE_TARGETS;
            }
        }

        #endregion

        #region ViolationDescription

        // Describes the violation using the type's full name and its language's sealed and
        // protected keywords; returns empty when there is no type or no project file.
        public override string ViolationDescription
        {
            get
            {
                if (this.Element != null)
                {
                    ITypeInfo elementTypeInfo = this.Element as ITypeInfo;

                    if (elementTypeInfo != null)
                    {
                        IProjectFileInfo[] projectFiles = elementTypeInfo.GetProjectFiles();

                        if (projectFiles != null && projectFiles.Length > 0)
                        {
                            return GetDesignRulesViolationDescription(
                                elementTypeInfo.FullyQualifiedName,
                                AmbienceProxy.ConvertModifiers(projectFiles[0], MemberInfoModifiers.Sealed), 
                                AmbienceProxy.ConvertModifiers(projectFiles[0], MemberInfoModifiers.Protected));
                        }
                    }
                }				
				
                return string.Empty;
            }
        }

        #endregion

        #region CorrectDescription

        // The fix text lists the private, public and internal keywords, matching options 1 to 3.
        public override string CorrectDescription
        {
			get
            {
                if (this.Element != null)
                {
                    ITypeInfo elementTypeInfo = this.Element as ITypeInfo;

                    if (elementTypeInfo != null)
                    {
                        IProjectFileInfo[] projectFiles = elementTypeInfo.GetProjectFiles();

                        if (projectFiles != null && projectFiles.Length > 0)
                        {
                            return GetDesignRulesFixDescription(
                                elementTypeInfo.FullyQualifiedName,
                                AmbienceProxy.ConvertModifiers(projectFiles[0], MemberInfoModifiers.Private),
                                AmbienceProxy.ConvertModifiers(projectFiles[0], MemberInfoModifiers.Public), 
                                AmbienceProxy.ConvertModifiers(projectFiles[0], MemberInfoModifiers.Internal));
                        }
                    }
                }				
				
                return string.Empty;
            }
        }
		
        #endregion

         // Indices 0 to 3 follow the AutoCorrectionOptions order, and any other index returns
         // false after base.Correct. If ToClassInfo yields null, both helpers throw
         // CirCorrectException.
         public override bool Correct(int correctionOptionIndex)
        {
            base.Correct(correctionOptionIndex);

            switch (correctionOptionIndex)
            {
                case 0:

                    return Correct_0(this.Element.ToClassInfo());

                case 1:
                case 2:
                case 3:

                    return Correct_1(this.Element.ToClassInfo(), correctionOptionIndex);
            }

            return false;
        }
        #endregion Overrides
		
    }
}
