/*
 * Flags instance fields that are public or protected, not const, and declared in a public or
 * protected class, and offers two kinds of fix: make the field private, or wrap it in a property.
 * Check selects the field, primes the default option and subscribes to selection changes.
 * AutoCorrectionOptions builds the option list from _userCorrectOptions, whose entries are
 * ';'-joined property settings produced by DesignRuleUtilities or the encapsulate-field dialog.
 * When options exist, index 0 is the private fix, the middle entries are stored settings, and the
 * last entry opens the dialog instead of correcting. Correct routes an index to Correct_0, and
 * DefaultCorrectionOptionIndex_Changed keeps _options and the stored settings in step with the
 * user's choice.
 */
using System;
using System.Globalization;
using System.Collections.Specialized;

using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeItRight.Sdk.Utils;

namespace TalreLio.CodeItRight.Rules.Design
{
    #region DO NOT DECLARE EXTERNALLY VISIBLE INSTANCE FIELDS!

    /// <summary>
    /// <para>Represents the "Do not declare externally visible instance fields" rule.</para>
    /// </summary>
    [Serializable]
    [ModificationDateAttribute("10/22/2010")]
    [FxCopMappingAttribute("Microsoft.Design", new string[] { "CA1051:DoNotDeclareVisibleInstanceFields" })]
    [CategoryAttribute("TalreLio.Design")]
    public class DoNotDeclareExternallyVisibleInstanceFields : TalreLioDesignRuleBase
    {
        #region Consts

        // Format for a stored-settings entry: {0} is the property's modifier keywords, {1} the
        // property name, and {2} either "update" or "do not update" for local references.
        protected const string CorrectOptionPattern = "Create {0} property \"{1}\" and {2} local references";
        // Always the final entry of a non-empty AutoCorrectionOptions; selecting it opens the
        // encapsulate-field dialog through DefaultCorrectionOptionIndex_Changed or the CanCorrect
        // setter rather than correcting directly.
        protected const string CorrectOptionLastMessage = "Create property from the field...";

        private const string TITLE = "Do not declare externally visible instance fields";
        private const SeverityLevel SEVERITY = SeverityLevel.Error;
        private const RuleScopes SCOPES = RuleScopes.Project | RuleScopes.Namespace | RuleScopes.Type;
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Field;

        #endregion

        #region Fields

        // Set only around the SelectedCorrectionIndex change in Correct_0, so
        // DefaultCorrectionOptionIndex_Changed ignores that change and opens no dialog; it is
        // excluded from serialization.
        [NonSerialized]
        private bool _suppress;

        // Chooses which fix text CorrectDescription returns; Check sets it to EncapsulateField,
        // and the index-changed handler switches it to ChangeFieldModifier when index 0 is
        // selected.
        private CorrectOptions _options;

        // Each entry is one ';'-joined settings string: property name, modifier flags as an
        // integer, two booleans, and optionally a new field name; entry k is shown and applied as
        // correction option k+1.
        private StringCollection _userCorrectOptions = new StringCollection();

        #endregion

        #region CorrectOptions

        private enum CorrectOptions
        {
            ChangeFieldModifier,
            EncapsulateField
        }

        #endregion

        #region Properties

        // Check-all passes skip the field when there are no options or when the final dialog entry
        // is selected, because that entry needs user input.
        public override bool SkipOnCheckAll
        {
            get
            {
                string[] options = this.AutoCorrectionOptions;

                int length = options.Length;

                if (length == 0 || this.SelectedCorrectionIndex == length - 1)
                {
                    return true;
                }

                return base.SkipOnCheckAll;
            }
        }	
		

        // Correct can never apply the final dialog entry, so CanCorrect reports false for it
        // regardless of _canCorrect.
        public override bool CanCorrect
        {
            get
            {
                string[] options = this.AutoCorrectionOptions;

                int length = options.Length;

                if (length == 0)
                {
                    return _canCorrect;
                }

                if (this.SelectedCorrectionIndex == length - 1)
                {
                    return false;
                }

                return _canCorrect;
            }

            // With an element and either no options or the dialog entry selected, the dialog is
            // shown first; if the user cancels, _canCorrect keeps its old value. Accepting appends
            // the dialog's settings to _userCorrectOptions.
            set
            {
                if (this.Element != null)
                {
                    string[] options = this.AutoCorrectionOptions;

                    int length = options.Length;

                    if (length == 0 || this.SelectedCorrectionIndex == length - 1)
                    {
                        if (!this.ShowEncapsulateFieldDialog(null, -1))
                        {
                            return;
                        }

                        _canCorrect = value;
                        return;
                    }

                    _canCorrect = value;
                    return;
                }

                _canCorrect = value;
            }
        }	
		

        // Reading this getter can change state: the first read with an empty _userCorrectOptions
        // stores the generated settings, so later reads take the first branch. Example: with two
        // stored entries the result has four items, namely the private fix, the two settings
        // entries, and then the dialog entry.
        public override string[] AutoCorrectionOptions
        {
            get
            {
                if (this.Element != null)
                {
                    IFieldInfo elementFieldInfo = this.Element as IFieldInfo;

                    if (elementFieldInfo != null && elementFieldInfo.Parent != null)
                    {
                        IProjectFileInfo projectFile = elementFieldInfo.ProjectFile;
						
                        if (projectFile != null)
                        {
                            int userOptionCount = _userCorrectOptions.Count;

                            if (userOptionCount > 0)
                            {
                                string[] options = null;

                                // Two extra slots: index 0 holds the private-modifier fix and the
                                // last slot holds the dialog entry; stored entry i-1 fills slot i.
                                options = new string[userOptionCount + 2];
                                options[0] = "Change field modifier to " + AmbienceProxy.ConvertModifiers(projectFile, MemberInfoModifiers.Private);

                                for (int i = 1; i < userOptionCount + 1; i++)
                                {
                                    options[i] = this.GetDisplayedCorrectName(projectFile, _userCorrectOptions[i - 1]);
                                }

                                options[options.Length - 1] = DoNotDeclareExternallyVisibleInstanceFields.CorrectOptionLastMessage;

                                return options;
                            }

                            // When the helper returns no settings, only the private fix and the
                            // dialog entry are offered.
                            string[] encapsulateFieldOptions = DesignRuleUtilities.GetEncapsulateFieldOptions(projectFile, elementFieldInfo);

                            if (encapsulateFieldOptions != null)
                            {
                                _userCorrectOptions.Add(string.Join(";", encapsulateFieldOptions));

                                return new string[] 
                                    { 
                                        "Change field modifier to " + AmbienceProxy.ConvertModifiers(projectFile, MemberInfoModifiers.Private), 
                                        this.GetDisplayedCorrectName(projectFile, string.Join(";", encapsulateFieldOptions)),
                                        DoNotDeclareExternallyVisibleInstanceFields.CorrectOptionLastMessage
                                    };
                            }

                            return new string[] 
                                { 
                                    "Change field modifier to " + AmbienceProxy.ConvertModifiers(projectFile, MemberInfoModifiers.Private),
                                    DoNotDeclareExternallyVisibleInstanceFields.CorrectOptionLastMessage
                                };
                        }
                    }
                }

                // A missing field, parent or project file yields no options, which SkipOnCheckAll
                // and CanCorrect treat specially.
                return new string[0];
            }
        }	

        #endregion

        #region Ctor

        public DoNotDeclareExternallyVisibleInstanceFields()
        {
            this.Title = DoNotDeclareExternallyVisibleInstanceFields.TITLE;
            this.Severity = DoNotDeclareExternallyVisibleInstanceFields.SEVERITY;
            this.Targets = this.AvailableTargets;
            this.Scopes = DoNotDeclareExternallyVisibleInstanceFields.SCOPES;
        }

        #endregion

        #region Check

        // Returns true only for instance fields that pass every test below; on a hit it also
        // primes the rule's correction state for this field.
        public override bool Check(IElementInfo element)
        {
            if (element != null)
            {
                IFieldInfo fieldInfo = element.ToFieldInfo();

                if (fieldInfo != null && ! fieldInfo.IsStatic)
                {
                    if (fieldInfo.IsPublic || fieldInfo.IsProtected)
                    {
                        if ((fieldInfo.Modifiers & MemberInfoModifiers.Const) == MemberInfoModifiers.Const)
                        {
                            return false;
                        }

                        ITypeInfo parentTypeInfo = fieldInfo.Parent;

                        if (parentTypeInfo != null && parentTypeInfo.IsClassInfo)
                        {
                            if (parentTypeInfo.IsPublic || parentTypeInfo.IsProtected)
                            {
                                IReturnTypeInfo returnTypeInfo = fieldInfo.ReturnType;

                                if (returnTypeInfo != null)
                                {
                                    // Fields whose type passes IsAssignableFrom for
                                    // System.Web.UI.Control are not reported.
                                    ITypeInfo fieldType = returnTypeInfo.GetType();

                                    if (fieldType != null && fieldType.IsAssignableFrom("System.Web.UI.Control"))
                                    {
                                        return false;
                                    }
                                }

                                if (DoNotDeclareExternallyVisibleInstanceFields.IsExcludedField(fieldInfo))
                                {
                                    return false;
                                }

                                // The default selection is option 1, the first stored property
                                // settings, and the described fix is encapsulation.
                                _options = CorrectOptions.EncapsulateField;
                                _defaultCorrectionOptionIndex = 1;

                                // Slot 0 is refreshed from the current field, so settings carried
                                // over from another field are replaced for the default option;
                                // later slots are kept.
                                if (_userCorrectOptions != null && _userCorrectOptions.Count > 0)
                                {
                                    string[] options = DesignRuleUtilities.GetEncapsulateFieldOptions(fieldInfo.ProjectFile, fieldInfo);

                                    if (options != null)
                                    {
                                        _userCorrectOptions[0] = string.Join(";", options);
                                    }
                                }

                                // Hooks DefaultCorrectionOptionIndex_Changed so that later
                                // selection changes update _options and may open the dialog.
                                this.SubscribeToCorrectionOptionIndexChanged();

                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }	

        #endregion

        #region Sample rule routines
		
        #region Correct_0
		
        // A null options string means make the field private; any other string is a stored
        // settings entry that is applied as an encapsulation.
        private bool Correct_0(string options)
        {
            IFieldInfo fieldInfo = this.Element as IFieldInfo;

            if (fieldInfo != null)
            {
                if (options == null)
                {
                    // Making the field private would break outside uses, so the fix is refused
                    // with an exception. If settings options exist (more than two options), the
                    // selection first moves to option 1 so encapsulation is offered instead.
                    if (RuleUtilities.IsMemberUsedOutsideParentType(fieldInfo))
                    {
                        if (this.AutoCorrectionOptions != null && this.AutoCorrectionOptions.Length > 2)
                        {
                            // _suppress stops this selection change from running the handler and
                            // opening the dialog.
                            _suppress = true;
                            this.SelectedCorrectionIndex = 1;
                            _suppress = false;
                        }

                        throw new CirCorrectException("The field is used outside of parent type.");
                    }

                    MemberInfoModifiers modifiers = fieldInfo.Modifiers;

                    // The current modifiers are passed by ref so that SetAccessibilityModifiers
                    // can adjust them toward private before they are written back.
                    RuleUtilities.SetAccessibilityModifiers(ref modifiers, MemberInfoModifiers.Private);

                    fieldInfo.SetModifier(modifiers);
                    return true;
                }

                string[] optionParts;

                optionParts = options.Split(';');

                string fieldName = fieldInfo.Name;

                // A fifth part gives a new field name. With four parts, for example
                // "Total;<flags>;true;false", fieldName stays the current name and no rename
                // happens.
                if (optionParts.Length > 4)
                {
                    fieldName = optionParts[4];
                }

                // Parts 1 to 3 must parse as an integer and two booleans; otherwise Parse throws
                // FormatException, and fewer than four parts throws IndexOutOfRangeException.
                fieldInfo.EncapsulateField(
								fieldName, 
                                optionParts[0], 
                                (MemberInfoModifiers)int.Parse(optionParts[1]), 
                                bool.Parse(optionParts[2]), 
                                bool.Parse(optionParts[3]));

                // Renames only when the name really differs. The comparison ignores case when the
                // field's language is not case sensitive, so "Total" versus "total" causes no
                // rename there.
                if (fieldName != null && fieldName.Length > 0 &&
                    string.Compare(fieldName, fieldInfo.Name, !fieldInfo.CaseSensitive, CultureInfo.InvariantCulture) != 0)
                {
                    fieldInfo.Rename(fieldName);
                }

                return true;
            }
            
            if (fieldInfo == null)
            {
                throw new CirCorrectException("Internal error - The field not found.");
            }

            return false;
        }
		
        #endregion

        #endregion
        
        #region ID

        public override string ID
        {
            get
            {
                return "DE00014";
            }
        }

        #endregion

        #region AvailableTargets

        public override RuleTargets AvailableTargets
        {
            get
            {
                return DoNotDeclareExternallyVisibleInstanceFields.AVAILABLE_TARGETS;
            }
        }

        #endregion

        #region ViolationDescription

        // Fills the violation text with the declaring type's full name, the field name and its
        // current modifier keywords; returns empty when any piece is missing.
        public override string ViolationDescription
        {
            get
            {
                if (this.Element != null)
                {
                    IFieldInfo elementFieldInfo = this.Element as IFieldInfo;

                    if (elementFieldInfo != null && elementFieldInfo.Parent != null)
                    {
                        IProjectFileInfo projectFile = elementFieldInfo.ProjectFile;

                        if (projectFile != null)
                        {
                            return GetDesignRulesViolationDescription(
                                    elementFieldInfo.Parent.FullyQualifiedName, elementFieldInfo.Name,
                                    AmbienceProxy.ConvertModifiers(projectFile, elementFieldInfo.Modifiers));
                        }
                    }
                }				
				
                return string.Empty;
            }
        }

        #endregion

        #region CorrectDescription

        public override string CorrectDescription
        {
            get
            {
                if (this.Element != null)
                {IFieldInfo elementFieldInfo = this.Element as IFieldInfo;

                    if (elementFieldInfo != null)
                    {
                        if (elementFieldInfo != null && elementFieldInfo.Parent != null)
                        {
                            IProjectFileInfo projectFile = elementFieldInfo.ProjectFile;

                            if (projectFile != null)
                            {
                                // The fix text follows the selected kind of option: the private
                                // fix passes the target and current modifiers, and encapsulation
                                // passes only the current modifiers.
                                switch(_options)
                                {
                                    case CorrectOptions.ChangeFieldModifier:

                                        return GetDesignRulesFixDescription(0, 
                                            AmbienceProxy.ConvertModifiers(projectFile, MemberInfoModifiers.Private), 
                                            AmbienceProxy.ConvertModifiers(projectFile, elementFieldInfo.Modifiers));

                                    case CorrectOptions.EncapsulateField:

                                        return GetDesignRulesFixDescription(1, 
                                            AmbienceProxy.ConvertModifiers(projectFile, elementFieldInfo.Modifiers));
                                }
                            }
                        }
                    }
                }				
				
                return string.Empty;
            }
        }	

        #endregion
		
        #region Correct

        // Index 0 makes the field private, and index k maps to stored entry k-1. Example: with one
        // stored entry the options are private, entry, dialog; index 1 applies entry 0, while
        // index 2 fails the k <= Count test and returns false without changing anything.
        public override bool Correct(int correctionOptionIndex)
        {
            base.Correct(correctionOptionIndex);

            if (correctionOptionIndex == 0)
            {				
                return Correct_0(null);
            }
			
            return (correctionOptionIndex <= _userCorrectOptions.Count && Correct_0(_userCorrectOptions[correctionOptionIndex - 1]));
        }

        #endregion

        #region GetUserOptions

        // Returns the rule's own collection rather than a copy, so the caller sees later additions
        // and replacements.
        public override StringCollection GetUserOptions()
        {
            return _userCorrectOptions;
        }	

        #endregion

        #region SetUserOptions

        // Keeps the given collection itself, so later Add or replace calls in this rule change the
        // caller's collection; also restores the default index and the correctable flag.
        public override void SetUserOptions(StringCollection userOptions, int currentIndex, 
                                            bool canCorrect)
        {
            _userCorrectOptions = userOptions;

            _defaultCorrectionOptionIndex = currentIndex;

            _canCorrect = canCorrect;
        }	
		

        #endregion

        #region DefaultCorrectionOptionIndex_Changed

        // Does nothing while _suppress is set. Index 0 selects the private fix. Any other index
        // selects encapsulation, and the dialog opens blank for the final entry, appending new
        // settings. For a middle entry that has stored settings, the dialog opens prefilled with
        // entry index-1 and replaces it.
        public override void DefaultCorrectionOptionIndex_Changed(					
            object sender, EventArgs agrs)
        {
            if (_suppress)
            {
                return;
            }

            string[] autoCorrecitionOptions = this.AutoCorrectionOptions;
            int correctionOptionCount = autoCorrecitionOptions.Length;

            int optionIndex = -1;
            string option = null;
            bool shouldShowEncapsulateFieldDialog = false;

            if (this.SelectedCorrectionIndex > 0)			
            {
                if (correctionOptionCount > 0 && this.SelectedCorrectionIndex == correctionOptionCount - 1)
                {
                    shouldShowEncapsulateFieldDialog = true;
                }
                else if (_userCorrectOptions != null && _userCorrectOptions.Count > 0)
                {
                    option = _userCorrectOptions[this.SelectedCorrectionIndex - 1];
                    optionIndex = this.SelectedCorrectionIndex - 1;

                    shouldShowEncapsulateFieldDialog = true;
                }

                _options = CorrectOptions.EncapsulateField;
            }
            else
            {
                _options = CorrectOptions.ChangeFieldModifier;
            }

            if (shouldShowEncapsulateFieldDialog)
            {
                this.ShowEncapsulateFieldDialog(option, optionIndex);
            }
        }

        #endregion

        #region ShowEncapsulateFieldDialog
		
        // Returns whether the user accepted the dialog. When an existing entry was edited, slot
        // index is replaced; otherwise the result is appended, which adds one option before the
        // dialog entry on the next AutoCorrectionOptions read.
        private bool ShowEncapsulateFieldDialog(string option, int index)
        {
            string[] ci = null;

            if (DesignRuleUtilities.ShowEncapsulateFieldDialog(this.Element, option, index, ref ci))
            {
                if (option != null && ci != null)
                {
                    _userCorrectOptions[index] = string.Join(";", ci);
                }
                else
                {
                    _userCorrectOptions.Add(string.Join(";", ci));
                }

                return true;
            }

            return false;
        }
				
        #endregion

        #region GetDisplayedCorrectName

        // Example: "Total;<flags>;true;false" becomes Create <keywords> property "Total" and do
        // not update local references. Part 2 is not displayed, and a null or empty entry gives a
        // single space.
        private string GetDisplayedCorrectName(IProjectFileInfo projectFile, string options)
        {
            if (options != null && options.Length > 0)
            {
                string[] optionsa = options.Split(';');

                return string.Format(
                    DoNotDeclareExternallyVisibleInstanceFields.CorrectOptionPattern,
                    AmbienceProxy.ConvertModifiers(projectFile, (MemberInfoModifiers)int.Parse(optionsa[1])), // 'Modifiers'
                    optionsa[0], // 'Property Name'
                    bool.Parse(optionsa[3]) ? "update" : "do not update"); // 'Should Update Local References'
            }
			
            return " ";
        }

        #endregion

        // Exempts only a protected field named exactly "disposed" (case-sensitive) whose type is
        // System.Boolean; a public field with that name is still reported.
        private static bool IsExcludedField(IFieldInfo fieldInfo)
        {
            if (fieldInfo.IsProtected && fieldInfo.Name == "disposed" && fieldInfo.ReturnType != null && fieldInfo.ReturnType.FullyQualifiedName == "System.Boolean")
            {
                return true;
            }

            return false;
        }
    }

    #endregion
}
