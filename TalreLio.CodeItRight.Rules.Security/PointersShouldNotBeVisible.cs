/*
 * Defines an analysis rule that reports fields declared in public types whose type RuleUtilities
 * judges unmanaged, unless the field is read-only. Check decides the violation, while the
 * description properties and Correct work on the inherited Element and do nothing useful unless it
 * is a field. AutoCorrectionOptions lists three fixes (read-only, protected, internal) in the same
 * order as the indexes Correct dispatches on. Each fix reads the field's modifiers, adjusts them
 * through RuleUtilities.SetAccessibilityModifiers and writes them back with SetModifier.
 */
using System;

using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core;
using TalreLio.CodeItRight.Sdk.Rules;
using TalreLio.CodeItRight.Sdk.Utils;

namespace TalreLio.CodeItRight.Rules.Security {
    [Serializable]
    [FxCopMapping("Microsoft.Security", new string[] { "CA2111:PointersShouldNotBeVisible" })]
    [ModificationDate("10/22/2010")]
    [Category("TalreLio.Security")]
    public class PointersShouldNotBeVisible : TalreLioSecurityRuleBase {

        private const string TITLE = "Pointers should not be visible";
        private const SeverityLevel SEVERITY = SeverityLevel.Error;
        private const RuleScopes SCOPES = RuleScopes.Method | RuleScopes.Property;
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Field;

        // The order of the three strings must match the indexes handled in Correct: 0 is
        // read-only, 1 is protected, 2 is internal. The modifier keywords are rendered by
        // AmbienceProxy for the field's project file. An empty array is returned when Element is
        // not a field, has no return type or has no project file.
        public override string[] AutoCorrectionOptions {
            get {
                if (Element != null) {
                    IFieldInfo fieldInfo = Element as IFieldInfo;
                    if (fieldInfo != null && fieldInfo.ReturnType != null) {
                        IProjectFileInfo projectFileInfo = fieldInfo.ProjectFile;
                        if (projectFileInfo != null) {
                            return new string[] { 
                                "Make field read-only",
                                "Change field modifier to " + AmbienceProxy.ConvertModifiers(projectFileInfo, MemberInfoModifiers.Protected),
                                "Change field modifier to " + AmbienceProxy.ConvertModifiers(projectFileInfo, MemberInfoModifiers.Internal)};
                        }
                    }
                }
                return new string[0];
            }
        }

        public override bool Check(IElementInfo element) {
            IFieldInfo fieldInfo = element as IFieldInfo;
            if (fieldInfo != null && fieldInfo.Parent != null) {
                // Visibility is judged only from the parent's IsPublic flag, not from the field's
                // own modifier, so a field in a non-public type is never reported.
                if (!(fieldInfo.Parent.IsPublic) || fieldInfo.IsReadonly) {
                    return false;
                }
                IReturnTypeInfo returnTypeInfo = fieldInfo.ReturnType;
                // The case-sensitivity flag of the field is passed on so the type name is compared
                // the way the field's language requires.
                if (RuleUtilities.IsUnmanagedType(returnTypeInfo, fieldInfo.CaseSensitive)) {
                    // The inherited _canCorrect flag is cleared every time a violation is
                    // reported.
                    _canCorrect = false;
                    return true;
                }
            }
            // Non-field elements, fields without a parent and fields of managed types all land
            // here.
            return false;
        }

        bool Correct_0(IElementInfo elementInfo) {
            IFieldInfo fieldInfo = elementInfo as IFieldInfo;
            if (fieldInfo != null) {
                MemberInfoModifiers modifiers = fieldInfo.Modifiers;
                // ReadOnly is handed to the same helper the other fixes use for access modifiers,
                // so the result depends on how that helper merges it into the existing set.
                RuleUtilities.SetAccessibilityModifiers(ref modifiers, MemberInfoModifiers.ReadOnly);
                fieldInfo.SetModifier(modifiers);
                return true;
            }
            return false;
        }

        bool Correct_1(IElementInfo elementInfo) {
            IFieldInfo fieldInfo = elementInfo as IFieldInfo;
            if (fieldInfo != null) {
                MemberInfoModifiers modifiers = fieldInfo.Modifiers;
                RuleUtilities.SetAccessibilityModifiers(ref modifiers, MemberInfoModifiers.Protected);
                fieldInfo.SetModifier(modifiers);
                return true;
            }
            return false;
        }

        bool Correct_2(IElementInfo elementInfo) {
            IFieldInfo fieldInfo = elementInfo as IFieldInfo;
            if (fieldInfo != null) {
                // This fix aborts by throwing instead of returning false, so the caller sees an
                // exception when the field is referenced from outside its declaring type.
                if (RuleUtilities.IsMemberUsedOutsideParentType(fieldInfo)) {
                    throw new CirCorrectException("The field is used outside of parent type.");
                }
                MemberInfoModifiers modifiers = fieldInfo.Modifiers;
                RuleUtilities.SetAccessibilityModifiers(ref modifiers, MemberInfoModifiers.Internal);
                fieldInfo.SetModifier(modifiers);
                return true;
            }
            return false;
        }

        public PointersShouldNotBeVisible() {
            Title = TITLE;
            Severity = SEVERITY;
            // Targets comes from the AvailableTargets property, which yields only fields, while
            // the scopes are methods and properties.
            Targets = AvailableTargets;
            Scopes = SCOPES;
        }

        #region IRule Members

        public override string ID {
            get {
                return "SE00001";
            }
        }

        public override RuleTargets AvailableTargets {
            get {
                return AVAILABLE_TARGETS;
            }
        }
        public override string ViolationDescription {
            get {
                if (Element != null) {
                    IFieldInfo fieldInfo = Element as IFieldInfo;
                    if (fieldInfo != null && fieldInfo.ReturnType != null) {
                        // The message is built from the field name and the fully qualified name of
                        // its type; an empty string is returned when either cannot be read.
                        return GetSecurityRulesViolationDescription(
                            fieldInfo.Name, fieldInfo.ReturnType.FullyQualifiedName);
                    }
                }
                return string.Empty;
            }
        }

        public override string CorrectDescription {
            get {
                if (Element != null) {
                    IFieldInfo fieldInfo = Element as IFieldInfo;
                    if (fieldInfo != null && fieldInfo.ReturnType != null) {
                        IProjectFileInfo projectFileInfo = fieldInfo.ProjectFile;
                        if (projectFileInfo != null) {
                            // Both alternative modifiers are written in the project's language,
                            // matching the wording of options 1 and 2.
                            return GetSecurityRulesFixDescription(
                                fieldInfo.Name,
                                AmbienceProxy.ConvertModifiers(projectFileInfo, MemberInfoModifiers.Protected),
                                AmbienceProxy.ConvertModifiers(projectFileInfo, MemberInfoModifiers.Internal));
                        }
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// <para>Fixes a rule violation.</para>
        /// </summary>
        /// <param name="correctionOptionIndex">The index of the correction option to apply</param>
        public override bool Correct(int correctionOptionIndex) {
            // The base call runs before any fix is applied, for every index including invalid
            // ones.
            base.Correct(correctionOptionIndex);
            switch (correctionOptionIndex) {
                case 0:
                    return Correct_0(Element);
                case 1:
                    return Correct_1(Element);
                case 2:
                    return Correct_2(Element);
                default:
                    // Any index other than 0, 1 or 2 applies no change and reports failure.
                    return false;
            }
        }
        #endregion
    }
}
