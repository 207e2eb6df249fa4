/*
 * Reports public instance fields of public or protected classes that declare a LinkDemand or
 * Demand security action, and offers two automatic corrections. Check decides whether there is a
 * violation and records the encapsulation choice in _options and in the base class's default
 * correction index. AutoCorrectionOptions, ViolationDescription and CorrectDescription then build
 * their text from the current Element. Correct sends an option index to Correct_0, which narrows
 * the field to protected, or to Correct_1, which wraps the field in a property and renames it.
 * Both paths read the same encapsulation options array from DesignRuleUtilities and pick values
 * from it by position.
 */
using System;
using System.Security.Permissions;
using System.Globalization;
using TalreLio.CodeItRight.Sdk.Core;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeItRight.Sdk.Utils;
using TalreLio.CodeItRight.Sdk.Rules;

namespace TalreLio.CodeItRight.Rules.Security{
    /// <summary>
    /// Defines a rule that checks whether the fields in a type that exposes its data to partially trusted callers.
    /// </summary>
    [Serializable, CategoryAttribute("TalreLio.Security")]
    [ModificationDate("10/22/2010")]
    [FxCopMapping("Microsoft.Security", "CA2112:SecuredTypesShouldNotExposeFields")]
    public class SecuredTypesShouldNotExposeFields : TalreLioSecurityRuleBase{
        #region constants
        /// <summary>
        /// Text of the second correction option. {0} is the property's accessibility as rendered
        /// for the file's language, {1} is element 0 of the encapsulation options and {2} is
        /// element 4.
        /// </summary>
        private const string CorrectOptionPattern="Create {0} property \"{1}\", rename field to \"{2}\" and mark it as read-only";
        /// <summary>
        /// Shown as the second option when no encapsulation options can be computed, so the list
        /// still has two entries.
        /// </summary>
        private const string CorrectOptionLastMessage= "Create property from the field...";
        private const string TITLE= "Secured types should not expose fields";
        private const SeverityLevel SEVERITY= SeverityLevel.Information;
        private const RuleScopes SCOPES=RuleScopes.FxCopRule;
        private const RuleTargets AVAILABLE_TARGETS=RuleTargets.Field;
        #endregion

        /// <summary>
        /// Tells CorrectDescription which fix to describe. Check sets it to EncapsulateField on
        /// each reported violation; before that it holds the enum's zero value,
        /// ChangeFieldModifier.
        /// </summary>
        private CorrectOptions _options;

        /// <summary>
        /// Gets the options to the correct errors in the code.
        /// </summary>
        /// <value></value>
        /// <returns>The options to correct errors.</returns>
        public override string[] AutoCorrectionOptions{
            // Rebuilt on every read from the current Element. It returns two entries when the
            // element is a field with a parent type and a project file, and an empty array
            // otherwise. Position 0 matches Correct_0 and position 1 matches Correct_1, so this
            // order must stay in step with the switch in Correct.
            get{
                if(Element!=null){
                    IFieldInfo field=Element as IFieldInfo;
                    if(field!=null && field.Parent!=null){
                        IProjectFileInfo projectFile=field.ProjectFile;

                        if(projectFile!=null){
                            // The result may be null. Otherwise its entries are joined with ';' so
                            // that GetDisplayedCorrectName can split them back into the same
                            // positions.
                            string[] options=DesignRuleUtilities.GetEncapsulateFieldOptions(projectFile,
                                field);

                            if(options != null){
                                return new string[]{
                                                       "Change field modifier to "+
                                                       AmbienceProxy.ConvertModifiers(projectFile,
                                                       MemberInfoModifiers.Protected),
                                                       GetDisplayedCorrectName(projectFile, string.Join(";", options)) };
                            }else{
                                // With no encapsulation options, index 1 can still be selected,
                                // but Correct_1 then throws a CirCorrectException because it
                                // fetches the same null options.
                                return new string[]{
                                                       "Change field modifier to "+
                                                       AmbienceProxy.ConvertModifiers(projectFile,
                                                       MemberInfoModifiers.Protected),
                                                       CorrectOptionLastMessage };

                            }
                        }
                    }
                }

                return new string[] { };
            }
        }

        /// <summary>
        /// Checks whether a type exposes its fields to partially trusted callers.
        /// </summary>
        /// <param name="element"></param>
        /// <returns><b>true</b> if the violation is detected otherwise, <b>false</b>.</returns>
        public override bool Check(IElementInfo element){
            // A violation needs every condition: a non-static public field, a parent that is a
            // class, that parent being public or protected, and a LinkDemand or Demand declared on
            // the parent. A null element, field or parent gives false.
            if(element!=null){
                IFieldInfo field=element.ToFieldInfo();

                // Static and non-public fields are not reported; only public instance fields of
                // the type count.
                if(field!=null && !field.IsStatic && field.IsPublic){
                    ITypeInfo type=field.Parent;
                    if(type!=null && type.IsClassInfo){
                        // Classes that are neither public nor protected are not reported, even
                        // when they declare demands.
                        if(type.IsPublic || type.IsProtected){
                            //get link demands from the type
                            if((SecurityRuleUtilities.HasSecurityAction(type,
                                SecurityAction.LinkDemand) ||
                                SecurityRuleUtilities.HasSecurityAction(type,
                                SecurityAction.Demand))){

                                // Encapsulation is the suggested fix. Index 1 selects the second
                                // AutoCorrectionOptions entry, which Correct_1 handles.
                                _options=CorrectOptions.EncapsulateField;
                                _defaultCorrectionOptionIndex=1;
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Changes the option to protected.
        /// </summary>
        /// <param name="elementInfo"></param>
        /// <returns></returns>
        private bool Correct_0(IElementInfo elementInfo){
            IFieldInfo field=elementInfo as IFieldInfo;

            if(field!=null){
                // Protected accessibility would break callers outside the parent type. In that
                // case the selection moves to the encapsulation option when it exists, and the
                // correction stops with an exception instead of returning false.
                if(RuleUtilities.IsMemberUsedOutsideParentType(field)){
                    if(AutoCorrectionOptions != null && AutoCorrectionOptions.Length > 1){
                        // Each read of AutoCorrectionOptions rebuilds the array. With this getter,
                        // a non-empty result always has exactly two entries, so index 1 is valid
                        // here.
                        SelectedCorrectionIndex=1;
                    }

                    throw new CirCorrectException("The field is used outside of parent type.");
                }

                // The modifier set is copied into a local and passed by reference so the
                // accessibility can be set to protected. It is then written back to the field with
                // SetModifier.
                MemberInfoModifiers modifiers=field.Modifiers;

                RuleUtilities.SetAccessibilityModifiers(ref modifiers,
                    MemberInfoModifiers.Protected);

                field.SetModifier(modifiers);

                return true;
            }

            // Reached when the element is not a field. The failure is reported through an
            // exception rather than a false result.
            throw new CirCorrectException("Internal error - The field is not specified.");
        }

        /// <summary>
        /// Properties to the field, renames it and changes its accessibility to read-only.
        /// </summary>
        /// <param name="elementInfo"></param>
        /// <returns></returns>
        private bool Correct_1(IElementInfo elementInfo){
            IFieldInfo field=elementInfo as IFieldInfo;

            if(field!=null){
                // Entries 0 and 4 become the first two EncapsulateField arguments, entry 1 is
                // parsed as an integer MemberInfoModifiers value, and entries 2 and 3 are parsed
                // as booleans. An entry that is not numeric or not a boolean makes int.Parse or
                // bool.Parse throw FormatException.
                string[] options=DesignRuleUtilities.GetEncapsulateFieldOptions(field.ProjectFile,
                    field);

                if(options==null){
                    throw new CirCorrectException("The encapsulation options are not available.");
                }

                string defaultValue=options[0];
                string defaultName=options[4];

                field.EncapsulateField(defaultName, defaultValue,
                    (MemberInfoModifiers)int.
                    Parse(options[1]), bool.Parse(options[2]),
                    bool.Parse(options[3]));

                //rename field
                if(defaultName!=null && defaultName.Length>0 &&
                    string.Compare(defaultName, field.Name, !field.CaseSensitive,
                    CultureInfo.InvariantCulture)!=0){
                    // The rename happens only when entry 4 is non-empty and differs from the
                    // field's current name. The comparison ignores case for fields that are not
                    // case sensitive, so a name that differs from the field's name only in case is
                    // skipped for such fields.
                    field.Rename(defaultName);
                }

                return true;
            }

            if(field==null){
                throw new CirCorrectException("Internal error - The field is not specified.");
            }

            return false;
        }

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        public SecuredTypesShouldNotExposeFields(){
            // Targets is taken from the virtual AvailableTargets property rather than the
            // constant, so an override in a derived class is used.
            Title=TITLE;
            Severity=SEVERITY;
            Targets=AvailableTargets;
            Scopes=SCOPES;
        }

        /// <summary>
        /// Gets the unique ID of the rule.
        /// </summary>
        /// <value></value>
        /// <returns>The unique ID of the rule.</returns>
        public override string ID{
            get{
                return "SE00013";
            }
        }

        /// <summary>
        /// Gets the rule's available targets.
        /// </summary>
        /// <value></value>
        /// <returns>The rule's available targets.</returns>
        public override RuleTargets AvailableTargets{
            get{
                return AVAILABLE_TARGETS;
            }
        }

        /// <summary>
        /// Gets the violation description.
        /// </summary>
        /// <value></value>
        /// <returns>The violation description.</returns>
        public override string ViolationDescription{
            // Passes the parent type's fully qualified name and then the field name as format
            // arguments. The result is empty unless the element is a field with a parent type and
            // a project file.
            get{
                if(Element!=null){
                    IFieldInfo field=Element as IFieldInfo;

                    if(field!=null && field.Parent!=null){
                        IProjectFileInfo projectFile=field.ProjectFile;

                        if(projectFile!=null){
                            return GetSecurityRulesViolationDescription(new object[]{
                                                                                       field.
                                                                                       Parent.
                                                                                       FullyQualifiedName,
                                                                                       field.Name
                                                                                   });
                        }
                    }
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the correct description.
        /// </summary>
        /// <value></value>
        /// <returns>The correct description.</returns>
        public override string CorrectDescription{
            get{
                if(Element!=null){
                    IFieldInfo field=Element as IFieldInfo;

                    if(field!=null && field!=null && field.Parent!=null){
                        IProjectFileInfo projectFile=field.ProjectFile;

                        if(projectFile!=null){
                            // Only the two enum values have cases. Because Check stores
                            // EncapsulateField, the fix description with index 1 is the one
                            // returned after any reported violation.
                            switch(_options){
                                case CorrectOptions.ChangeFieldModifier:
                                    return
                                        GetSecurityRulesFixDescription(0,
                                        AmbienceProxy.
                                        ConvertModifiers(projectFile,
                                        MemberInfoModifiers.Protected));

                                case CorrectOptions.EncapsulateField:
                                    return GetSecurityRulesFixDescription(1);
                            }
                        }
                    }
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Corrects the errors in code.
        /// </summary>
        /// <param name="correctionOptionIndex"></param>
        /// <returns></returns>
        public override bool Correct(int correctionOptionIndex){
            // The base call runs first for every index. Indices other than 0 and 1 do nothing more
            // and return false.
            base.Correct(correctionOptionIndex);

            switch(correctionOptionIndex){
                case 0:
                    return Correct_0(Element);

                case 1:
                    return Correct_1(Element);
            }

            return false;
        }

        /// <summary>
        /// Creates properly displayed correct option value.
        /// </summary>
        /// <param name="projectFile"></param>
        /// <param name="options"></param>
        /// <returns></returns>
        private string GetDisplayedCorrectName(IProjectFileInfo projectFile, string options){
            // Example: the joined text "Value;6;True;False;_value" splits into five parts. "6" is
            // parsed and cast to MemberInfoModifiers for ConvertModifiers, "Value" fills {1} and
            // "_value" fills {2}.
            if(options != null && options.Length > 0){
                string[] parameters=options.Split(';');

                return string.Format(CorrectOptionPattern,
                    AmbienceProxy.ConvertModifiers(projectFile,
                    (MemberInfoModifiers)
                    int.Parse(parameters[1])),
                    parameters[0], parameters[4]);
            }

            // Returns a single space, not an empty string, when there are no options to show.
            return " ";
        }

        /// <summary>
        /// The values equal the option positions in AutoCorrectionOptions and the indices handled
        /// by Correct.
        /// </summary>
        private enum CorrectOptions{
            ChangeFieldModifier= 0,
            EncapsulateField= 1
        }
    }
}
