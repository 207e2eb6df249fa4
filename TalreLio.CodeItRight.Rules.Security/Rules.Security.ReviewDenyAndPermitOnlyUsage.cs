/*
 * Flags any method for which HasSecurityAction reports the Deny or PermitOnly security action, and
 * offers to comment out the matching attributes when they can be found. Check picks the case and
 * records it in three instance fields: the chosen correction option, the attributes found, and
 * whether they sit on the declaring type or on the method. AutoCorrectionOptions,
 * CorrectDescription and Correct read those fields afterwards, so Check must run on the current
 * element before any of them is used. Only correction index 0 does any work; it calls Comment on
 * each stored attribute.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Security.Permissions;

using TalreLio.CodeItRight.Sdk.Core;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Utils;

namespace TalreLio.CodeItRight.Rules.Security
{
    /// <summary>
    /// Rule SE00016 targets methods at error severity and can run at any scope from project down to
    /// a single method.
    /// </summary>
    [Serializable]
    [ModificationDate("09/30/2008")]
    [CategoryAttribute("TalreLio.Security")]
    [FxCopMapping("Microsoft.Security", new string[] { "CA2107:ReviewDenyAndPermitOnlyUsage" })]
    public class ReviewDenyAndPermitOnlyUsage : TalreLioSecurityRuleBase
    {
		private const string TITLE = "Review deny and permit only usage";
		private const SeverityLevel SEVERITY = SeverityLevel.Error;
		private const RuleScopes SCOPES = RuleScopes.Project | RuleScopes.Assembly |
                                          RuleScopes.Namespace | RuleScopes.Module |
                                          RuleScopes.Type | RuleScopes.Method;
		private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Method;
 
        // The correction case Check chose, read by AutoCorrectionOptions and CorrectDescription;
        // until Check assigns it, it holds the enum's zero value, RemoveSecurityAttributes.
        private CorrectOptions _options;
        // Either "type" or "method", naming where the stored attributes were found; it fills the
        // last placeholder in the option text and the fix description.
        private string _codeElementName;
        // The Deny/PermitOnly attributes that Correct_0 will comment out; Check assigns it only
        // when a lookup returns a non-empty set.
        private IAttributeInfo[] _attributes;

        // RemoveSecurityAttributes means the attributes were located and can be handled
        // automatically; ReviewDenyPermitOnlyUse means the action was detected but no attributes
        // were returned, so only a manual review is offered.
        private enum CorrectOptions
        {
            RemoveSecurityAttributes,
            ReviewDenyPermitOnlyUse
        }

        // Returns at most one option string. With RemoveSecurityAttributes and both fields set, it
        // also marks the rule correctable; for example, method Foo with the attributes on its type
        // gives "Remove '<attribute text>' attribute(s) from the 'Foo' type". The format string
        // uses {1} before {0}, so the argument order matters.
        public override string[] AutoCorrectionOptions                {
                                                                          get
                                                                          {
                                                                              if (Element != null)
                                                                              {
                                                                                  IMethodInfo methodInfo = Element as IMethodInfo;
                                                                                  
                                                                                  if (methodInfo != null)
                                                                                  {
                                                                                      CorrectOptions options = this._options;
                                                                                  
                                                                                      switch (options)
                                                                                      {
                                                                                          case CorrectOptions.RemoveSecurityAttributes:
                                                                                              // Without stored attributes, fall through to the
                                                                                              // empty array rather than offer an option that
                                                                                              // Correct_0 could not carry out.
                                                                                              if (this._attributes != null &&
                                                                                                  this._codeElementName != null)
                                                                                              {
                                                                                                _canCorrect = true;
                                                                                                  return
                                                                                                      new string[]
                                                                                                          {
                                                                                                          string.Format(CultureInfo.InvariantCulture, 
                                                                                                              "Remove '{1}' attribute(s) from the '{0}' {2}",
                                                                                                              methodInfo.DisplayName,
                                                                                                              SecurityRuleUtilities.GetAttributesText(this._attributes),
                                                                                                              this._codeElementName)
                                                                                                          };
                                                                                              }
                                                                                              break;

                                                                                          // Nothing is removed automatically here: the option
                                                                                          // only points to the description, and correction is
                                                                                          // switched off.
                                                                                          case CorrectOptions.ReviewDenyPermitOnlyUse:
                                                                                          {
                                                                                              _canCorrect = false;
                                                                                              return new string[] { "see description..." };
                                                                                          }
                                                                                      }
                                                                                  }
                                                                              }

                                                                              return new string[0];
                                                                          }
                                                                      }

        // Returns true for a method with the Deny/PermitOnly action even when neither attribute
        // lookup finds anything; the fields set here decide how the violation is presented and
        // corrected.
        public override bool Check(IElementInfo element)
      	{
            IMethodInfo methodInfo = element as IMethodInfo;
            
            if (methodInfo != null)
			{
                if (SecurityRuleUtilities.HasSecurityAction(methodInfo, SecurityAction.Deny, 
                                                            SecurityAction.PermitOnly))
                {
                    // Start from the manual-review case; it is replaced only if one of the lookups
                    // below returns attributes.
                    this._options = CorrectOptions.ReviewDenyPermitOnlyUse;
                    CanCorrect = false;

                    // Attributes on the declaring type (methodInfo.Parent) are searched before the
                    // method's own. If both carry the actions, only the type's attributes are
                    // stored and offered for removal.
                    IAttributeInfo[] actionAttributes =
                        SecurityRuleUtilities.GetSecurityActionAttributes(methodInfo.Parent, 
                                                                          SecurityAction.Deny, 
                                                                          SecurityAction.PermitOnly);

                    if (actionAttributes != null &&
                        actionAttributes.Length > 0)
                    {
                        this._codeElementName = "type";
                        this._options = CorrectOptions.RemoveSecurityAttributes;
                        this._attributes = actionAttributes;
                        CanCorrect = true;
                    }
                    else
                    {
                        actionAttributes = 
                            SecurityRuleUtilities.GetSecurityActionAttributes(methodInfo, SecurityAction.Deny,
                                                                                         SecurityAction.PermitOnly);
                        
                        if (actionAttributes != null &&
                            actionAttributes.Length > 0)
                        {
                            this._codeElementName = "method";
                            this._options = CorrectOptions.RemoveSecurityAttributes;
                            this._attributes = actionAttributes;
                            CanCorrect = true;
                        }
                    }

          			// Reported as a violation whether or not a removable attribute was found.
          			return true;
				}
      		}
      	
      		return false;
      	}

      	// Calls Comment on every stored attribute, whether it came from the type or the method.
      	// Returns false if the element is not a method or Check stored no attributes.
      	private bool Correct_0(IElementInfo elementInfo)
      	{
            IMethodInfo methodInfo = elementInfo as IMethodInfo;
            
            if (methodInfo != null && this._attributes != null)
			{
                for (int i = 0; i < this._attributes.Length; i++)
                {
                    this._attributes[i].Comment();
                }

                return true;
      		}
		  	
      		return false;
      	}
      	
      	// Targets comes from the AvailableTargets override, so the rule applies only to methods.
      	public ReviewDenyAndPermitOnlyUsage()
      	{
      		Title = TITLE;
      		Severity = SEVERITY;
		  	Targets = AvailableTargets;
		  	Scopes = SCOPES;
      	}
      	
        public override string ID
        {
        	get { return "SE00016"; }
        }
        public override RuleTargets AvailableTargets
        {
        	get { return AVAILABLE_TARGETS; }
        }
        // Passes the member's display name to the shared violation text; returns empty when there
        // is no member element.
        public override string ViolationDescription
        {
            get
            {
                if (Element != null)
                {
                    IMemberInfo memberInfo = Element as IMemberInfo;
                    
                    if (memberInfo != null)
                    {
                        return GetSecurityRulesViolationDescription(memberInfo.DisplayName);
                    }
                }

                return string.Empty;
            }
        }

        // Chooses fix description 0 (method name, attribute text and "type"/"method") or 1 (method
        // name only) to match the case Check recorded, in step with AutoCorrectionOptions.
        public override string CorrectDescription
        {
            get
            {
                if (Element != null)
                {
                    IMethodInfo methodInfo = Element as IMethodInfo;

                    if (methodInfo != null)
                    {                       
                        switch (this._options)
                        {
                            case CorrectOptions.RemoveSecurityAttributes:
                                if (this._attributes != null &&
                                    this._codeElementName != null)
                                {
                                    return
                                        GetSecurityRulesFixDescription(0,
                                        methodInfo.DisplayName, SecurityRuleUtilities.GetAttributesText(this._attributes),
                                                                       this._codeElementName);
                                }
                                break;

                            case CorrectOptions.ReviewDenyPermitOnlyUse:
                            {
                                return
                                    GetSecurityRulesFixDescription(1, methodInfo.DisplayName);
                            }
                        }
                    }
                }

                return string.Empty;
            }
        }

      	// The base is called first; any index other than 0 returns false and changes nothing.
      	public override bool Correct(int correctionOptionIndex)
      	{
      		base.Correct(correctionOptionIndex);
		  	
      		switch (correctionOptionIndex)
      		{
      			case 0:
                    return Correct_0(Element);
      		}
		  	
      		return false;
      	}
    }
}
