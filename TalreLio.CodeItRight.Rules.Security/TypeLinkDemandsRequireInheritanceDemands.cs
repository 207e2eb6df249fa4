/*
 * Reports unsealed types that declare a LinkDemand but have an overridable method without an
 * InheritanceDemand. It can copy the link-demand attributes onto the type or method as inheritance
 * demands. Check scans the members, stops at the first such method, and stores it in instance
 * fields together with the LinkDemand attributes of the type and of that method.
 * AutoCorrectionOptions, both descriptions and the four Correct_ methods all read those fields, so
 * Check must have reported the element before they produce useful output. GetAttributeArguments
 * turns each stored attribute's argument text into the inheritance-demand form that the
 * corrections add.
 */
using System;
using System.Globalization;
using System.Security.Permissions;
using TalreLio.CodeItRight.Sdk.Core;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Utils;
using TalreLio.CodeItRight.Sdk.Rules;

namespace TalreLio.CodeItRight.Rules.Security{
    /// <summary>
    /// Defines a rule that checks whether a type fails to apply the same security demand declaratively to virtual 
    /// methods that the type link demand demands to the class.
    /// </summary>
    [Serializable, CategoryAttribute("TalreLio.Security")]
    [FxCopMapping("Microsoft.Security", "CA2126:TypeLinkDemandsRequireInheritanceDemands")]
    [ModificationDate("09/25/2008")]
    public class TypeLinkDemandsRequireInheritanceDemands : TalreLioSecurityRuleBase{
        #region constants
        private const string TITLE="Type link demands require inheritance demands";
        private const SeverityLevel SEVERITY=SeverityLevel.Information;
        private const RuleScopes SCOPES=RuleScopes.Solution | RuleScopes.FxCopRule;
        private const RuleTargets AVAILABLE_TARGETS=RuleTargets.AllTypes;
        #endregion

        /// <summary>
        /// The method from the most recent reported violation. The three fields are assigned only
        /// when Check returns true, so a later false result leaves the earlier values in place.
        /// </summary>
        private IMemberInfo _methodInfo;
        /// <summary>
        /// LinkDemand attributes of the type, used as the source by Correct_0 and Correct_1.
        /// </summary>
        private IAttributeInfo[] _typeAttributes;
        /// <summary>
        /// LinkDemand attributes of the reported method, used as the source by Correct_2 and
        /// Correct_3. When this is null or empty, only the first two correction options are
        /// offered.
        /// </summary>
        private IAttributeInfo[] _methodAttributes;

        /// <summary>
        /// Gets the options to the correct errors in the code.
        /// </summary>
        /// <value></value>
        /// <returns>The options to correct errors.</returns>
        public override string[] AutoCorrectionOptions{
            // Entries follow the order of the Correct switch. Entries 0 and 1 copy the type's link
            // demand to the type and to the method. Entries 2 and 3 copy the method's link demand
            // to the type and to the method, and they appear only when the method has link-demand
            // attributes. Nothing is offered until Check has recorded a method.
            get{
                if(Element!=null){
                    ITypeMembersInfo type=Element as ITypeMembersInfo;

                    if(type!=null && _methodInfo!=null){
                        if(_methodAttributes != null && _methodAttributes.Length > 0){
                            return new string[]{
                                                   string.Format(CultureInfo.InvariantCulture,
                                                   "Apply inheritance demands for the same permission as the type link demand to the '{0}' type",
                                                   type.DisplayName),
                                                   string.Format(CultureInfo.InvariantCulture,
                                                   "Apply inheritance demands for the same permission as the type link demand to the '{0}' method",
                                                   _methodInfo.DisplayName),
                                                   string.Format(CultureInfo.InvariantCulture,
                                                   "Apply inheritance demands for the same permission as the method link demand to the '{0}' type",
                                                   type.DisplayName),
                                                   string.Format(CultureInfo.InvariantCulture,
                                                   "Apply inheritance demands for the same permission as the method link demand to the '{0}' method",
                                                   _methodInfo.DisplayName)
                                               };
                        }else{
                            return new string[]{
                                                   string.Format(CultureInfo.InvariantCulture,
                                                   "Apply inheritance demands for the same permission as the type link demand to the '{0}' type",
                                                   type.DisplayName),
                                                   string.Format(CultureInfo.InvariantCulture,
                                                   "Apply inheritance demands for the same permission as the type link demand to the '{0}' method",
                                                   _methodInfo.DisplayName)
                                               };

                        }
                    }
                }

                return new string[]{};
            }
        }

        /// <summary>
        /// Checks whether a type applies the same security demand declaratively to virtual 
        /// methods that the type link demands demands to the class.
        /// </summary>
        /// <param name="element"></param>
        /// <returns><b>true</b> if the violation is detected otherwise, <b>false</b>.</returns>
        public override bool Check(IElementInfo element){
            // A type is skipped before any member is inspected when its only permission is host
            // protection, when it is sealed (no class can derive from it) or when it declares no
            // LinkDemand.
            ITypeMembersInfo type=element as ITypeMembersInfo;

            if(type!=null){
                if(SecurityRuleUtilities.HasOnlyHostProtectionPermission(type,
                    type.CaseSensitive)){
                    return false;
                }

                if(type.IsSealed){
                    return false;
                }

                if(!SecurityRuleUtilities.HasSecurityAction(type,
                    SecurityAction.LinkDemand)){
                    return false;
                }

                IMemberInfo[] members=type.GetMembers();

                if(members != null){
                    // Only the first matching member, in the order GetMembers returns them, is
                    // reported on each call.
                    for(int i=0, loopTo=members.Length; i < loopTo; i++){
                        IMethodInfo method=members[i] as IMethodInfo;

                        if(method!=null && method.IsVirtual){
                            //check virtual methods for inheritance demands
                            if(!method.IsConstructor && !method.IsDestructor && !method.IsExtern &&
                                !method.IsPrivate){
                                // Constructors, destructors, extern methods and private methods
                                // are excluded. A remaining virtual method is treated as covered
                                // once HasSecurityAction finds an InheritanceDemand on it.
                                if(!SecurityRuleUtilities.HasSecurityAction(method,
                                    SecurityAction.InheritanceDemand)){
                                    //if we have found no inheritance demands then report
                                    _methodInfo=method;

                                    // Both attribute sets are captured here so that the
                                    // corrections and descriptions can use them later without
                                    // scanning the type again.
                                    _typeAttributes=SecurityRuleUtilities.
                                        GetSecurityAttributes(type,
                                        SecurityAction.LinkDemand);

                                    _methodAttributes=SecurityRuleUtilities.
                                        GetSecurityAttributes(method,
                                        SecurityAction.LinkDemand);

                                    // The method, not the type, is shown as the location of the
                                    // violation.
                                    SetDisplayedElement(_methodInfo);

                                    return true;
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Applies the same inheritance demands as link demand to the type.
        /// </summary>
        /// <param name="elementInfo"></param>
        /// <returns></returns>
        private bool Correct_0(IElementInfo elementInfo){
            // Adds one attribute for each stored type link demand, with the same name and the
            // rewritten arguments at the same index. An empty attribute array gives null
            // arguments, so nothing is added, yet the method still returns true. It returns false
            // only when the element is not a type or no type attributes are stored.
            ITypeMembersInfo type=elementInfo as ITypeMembersInfo;

            if(type!=null && _typeAttributes!=null){
                string[] arguments=GetAttributeArguments(_typeAttributes);

                if(arguments != null){
                    for(int i=0, loopTo=_typeAttributes.Length; i < loopTo; i++){
                        IAttributeInfo attribute=_typeAttributes[i];

                        type.AddAttribute(attribute.Name, arguments[i]);
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Applies the same inheritance demands as link demand to the method.
        /// </summary>
        /// <param name="elementInfo"></param>
        /// <returns></returns>
        private bool Correct_1(IElementInfo elementInfo){
            // Adds the attributes to the stored method rather than to the element passed in, so
            // the parameter is not used here. The arguments still come from the type's link
            // demands.
            if(_methodInfo!=null && _typeAttributes!=null){
                string[] arguments=GetAttributeArguments(_typeAttributes);

                if(arguments != null){
                    for(int i=0, loopTo=_typeAttributes.Length; i < loopTo; i++){
                        IAttributeInfo attribute=_typeAttributes[i];

                        _methodInfo.AddAttribute(attribute.Name, arguments[i]);
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Applies the same inheritance demands as link demand to the type.
        /// </summary>
        /// <param name="elementInfo"></param>
        /// <returns></returns>
        private bool Correct_2(IElementInfo elementInfo){
            // Works like Correct_0, but the source is the method's LinkDemand attributes, so a
            // method-level demand becomes an inheritance demand on the type.
            ITypeMembersInfo type=elementInfo as ITypeMembersInfo;

            if(type!=null && _methodAttributes!=null){
                string[] arguments=GetAttributeArguments(_methodAttributes);

                if(arguments != null){
                    for(int i=0, loopTo=_methodAttributes.Length; i < loopTo; i++){
                        IAttributeInfo attribute=_methodAttributes[i];

                        type.AddAttribute(attribute.Name, arguments[i]);
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Applies the same inheritance demands as link demand to the method.
        /// </summary>
        /// <param name="elementInfo"></param>
        /// <returns></returns>
        private bool Correct_3(IElementInfo elementInfo){
            // The method's own LinkDemand attributes are added to that same method in
            // inheritance-demand form. It returns false if Check has not stored a method and its
            // attributes.
            if(_methodInfo!=null && _methodAttributes!=null){
                string[] arguments=GetAttributeArguments(_methodAttributes);

                if(arguments != null){
                    for(int i=0, loopTo=_methodAttributes.Length; i < loopTo; i++){
                        IAttributeInfo attribute=_methodAttributes[i];

                        _methodInfo.AddAttribute(attribute.Name, arguments[i]);
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        public TypeLinkDemandsRequireInheritanceDemands(){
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
                return "SE00012";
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
            get{
                if(Element!=null){
                    ITypeInfo type=Element as ITypeInfo;

                    if(type!=null && _methodInfo!=null){
                        // The format arguments are the type's display name, then the method's
                        // display name.
                        return GetSecurityRulesViolationDescription(new object[]{
                                                                                   type.
                                                                                   DisplayName,
                                                                                   _methodInfo.
                                                                                   DisplayName
                                                                               });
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
                    ITypeInfo type=Element as ITypeInfo;

                    if(type!=null && _methodInfo!=null){
                        // Fix description 0 is chosen when the method has its own link demands,
                        // matching the four-option case of AutoCorrectionOptions. Description 1 is
                        // used otherwise.
                        if(_methodAttributes != null && _methodAttributes.Length > 0){
                            return GetSecurityRulesFixDescription(0, type.DisplayName,
                                _methodInfo.DisplayName);
                        }else{
                            return GetSecurityRulesFixDescription(1, type.DisplayName,
                                _methodInfo.DisplayName);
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
            // Indices 0 to 3 map to Correct_0 to Correct_3. Any other index returns false after
            // the base call.
            base.Correct(correctionOptionIndex);

            switch(correctionOptionIndex){
                case 0:
                    return Correct_0(Element);

                case 1:
                    return Correct_1(Element);

                case 2:
                    return Correct_2(Element);

                case 3:
                    return Correct_3(Element);
            }


            return false;
        }

        /// <summary>
        /// Gets the arguments attributes in as string array.
        /// </summary>
        /// <param name="attributes"></param>
        /// <returns></returns>
        private static string[] GetAttributeArguments(IAttributeInfo[] attributes){
            // Returns null for an empty array, and the callers then add nothing. A null array
            // would throw at Length, which is why every caller checks the array first. Each result
            // entry lines up by index with its attribute.
            string[] arguments=null;
            int len=attributes.Length;

            if(len > 0){
                arguments=new string[len];

                for(int i=0; i < len; i++){
                    IAttributeInfo attributeInfo=attributes[i];

                    string text=attributeInfo.GetArgumentsText();

                    if(text != null && text.Length > 0){
                        // This is a plain, case-sensitive text substitution. For example,
                        // "SecurityAction.LinkDemand, Unrestricted = true" becomes
                        // "SecurityAction.InheritanceDemand, Unrestricted = true". Null text,
                        // empty text, or text without that substring is stored unchanged.
                        text=text.Replace(".LinkDemand", ".InheritanceDemand");
                    }

                    arguments[i]=text;
                }
            }

            return arguments;
        }
    }
}
