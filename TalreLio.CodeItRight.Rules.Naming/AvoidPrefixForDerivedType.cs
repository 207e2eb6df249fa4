/*
 * Flags constants, events, fields, methods, parameters, properties, return values and variables
 * whose names start with a configured prefix and whose type passes an IsAssignableFrom test
 * against the configured MustImplement value, and proposes the name without the prefix. Check
 * first drops cases that are never reported: excluded words, constructors and destructors,
 * parameters of methods carrying WebMethodAttribute, a property's value variable, and event
 * handlers. It then tests the prefix, and only after that resolves the type. PrefixToCheck,
 * NextCharCapitalizationStyle and MustImplement are configurable settings shared by Check,
 * GetCorrect0Name and the description properties. While PrefixToCheck is null or empty, nothing is
 * reported.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Globalization;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Utils;
using CategoryAttribute = TalreLio.CodeItRight.Sdk.Core.Rules.CategoryAttribute;

namespace TalreLio.CodeItRight.Rules.Naming {
	/// <summary>
	/// Rule to check that names of not class don't start with given prefix
	/// </summary>
	[Category("TalreLio.Naming"),
	ModificationDate("12/30/2008"),
	Serializable()]
	public class AvoidPrefixForDerivedType : TalreLioNamingRuleBase {
		#region Constants

		// rule informations
		private const string TITLE = "Avoid prefix for derived type";
		private const SeverityLevel SEVERITY = SeverityLevel.Warning;
		private const RuleScopes SCOPES =
			RuleScopes.Projects |
			RuleScopes.Solution |
			RuleScopes.Files |
			RuleScopes.Folders |
			RuleScopes.Classes;
		
		// available targets
		private const RuleTargets AVAILABLE_TARGETS =
			RuleTargets.Constant |
			RuleTargets.Event |
			RuleTargets.Field |
			RuleTargets.Method |
			RuleTargets.Parameter |
			RuleTargets.Property |
			RuleTargets.ReturnValue |
			RuleTargets.Variable;

		#endregion

		/// <summary>
		/// Backing field for PrefixToCheck; it is null until configured, and Check reports nothing
		/// while it is null or empty.
		/// </summary>
		private string _prefixToCheck;

        /// <summary>
        /// Gets or sets the prefix to check.
        /// </summary>
        /// <value>The prefix to check.</value>
        [ConfigurableProperty(), Description("Certain prefix to be checked")]
        public string PrefixToCheck {
            get {
                return this._prefixToCheck;
            }
            set {
                this._prefixToCheck = value;
            }
        }
        
        /// <summary>
        /// Sets the case of the first character left after GetCorrect0Name removes the prefix;
        /// styles other than Upper and Lower leave that character unchanged.
        /// </summary>
        private NextCharCapitalizationStyle _nextCharStyle;

        /// <summary>
        /// Gets or sets the next char capitalization.
        /// </summary>
        /// <value>The next char capitalization.</value>
        [ConfigurableProperty(), Description("Capitalization style of the next after prefix char")]
        public NextCharCapitalizationStyle NextCharCapitalizationStyle {
            get {
                return this._nextCharStyle;
            }
            set {
                this._nextCharStyle = value;
            }
        }
        
        /// <summary>
        /// Value passed to ITypeInfo.IsAssignableFrom in Check; it starts as an empty string.
        /// </summary>
        private string _mustImplement = String.Empty;

        /// <summary>
        /// Gets or sets the type to compare to.
        /// </summary>
        /// <value>The type to compare to.</value>
        [ConfigurableProperty(), Description("Type should implement the specified type or interface")]
        public string MustImplement {
            get {
                return this._mustImplement;
            }
            set {
                this._mustImplement = value;
            }
        }

        #region Properties

        /// <summary>
        /// Gets the perform correction options.
        /// </summary>
		public override string[] AutoCorrectionOptions {
			get{
                // There is no Element null check here; GetCorrect0Name starts from an empty name
                // when the element is null.
                string name = GetCorrect0Name(this.Element, PrefixToCheck, this._nextCharStyle);
                // An empty proposal adds nothing; otherwise it replaces or fills slot 0 of the
                // user options, so repeated reads do not pile up entries.
                if (name.Length > 0) {
                    if (this._userCorrectOptions.Count > 0) {
                        this._userCorrectOptions[0] = name;
                    }
                    else {
                        this._userCorrectOptions.Add(name);
                    }
                }

				return base.AutoCorrectionOptions;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Checks the specified element.
		/// </summary>
        /// <param name="element">The element.</param>
        /// <returns>True, if the naming rule was violated</returns>
        public override bool Check(IElementInfo element) {
           if (element != null) {
                ICodeElementInfo ei;
                ei = element.ToCodeElementInfo();
                
                if (ei != null) {
                    string name = ei.DisplayName;
                    if (name != null) {
                        // Names on the exclusion list are never reported.
                        if (IsExcludedWord(element, name)) {
                            return false;
                        }
                    }

                    // ok, get the rid off trivial cases first
                    // constructors and destructors
                    IMethodInfo mi = ei as IMethodInfo;
                    // Constructor and destructor names are fixed by the language, so they are
                    // skipped.
                    if (mi != null) {
                        if (mi.IsConstructor || mi.IsDestructor) {
                            return false;
                        }
                    }

                    // web service methods
                    IParameterInfo pi = ei as IParameterInfo;
                    // Parameters whose parent carries System.Web.Services.WebMethodAttribute are
                    // skipped, because their names appear in the web service's messages.
                    if (pi != null) {
                        if (pi.Parent != null) {
                            if (RuleUtilities.HasAttribute(pi.Parent, "System.Web.Services.WebMethodAttribute", true)) {
                                return false;
                            }
                        }
                    }

                    // the value keyword of a property
                    IVariableInfo vi = ei as IVariableInfo;
                    // Only the implicit value variable of a property accessor is skipped; a
                    // variable named value anywhere else is still checked.
                    if (vi != null) {
                        if (vi.Name != null) {
                            if (vi.Name == "value") {
                                ILocalVariableInfo lvi = vi;
                                if (lvi.Parent is IPropertyBaseInfo) {
                                    return false;
                                }
                            }
                        }
                    }

                    // get rid of event handler methods
                    if (RuleUtilities.IsEventHandler(ei)) {
                        return false;
                    }                    
                    
                    // now check the prefix
                    bool check = false;

                    // prefix should always be there
                    if (PrefixToCheck != null) {
                        if (PrefixToCheck.Length > 0) {
                            // prefix
                            check = NamingRuleUtilities.HasPrefix(name, PrefixToCheck);
                            
                            if (check == true) {
                                // check if an underscore or uppercase follows
                                StringBuilder sb = new StringBuilder(name);
                                // The name counts as prefixed when the prefix itself ends in an
                                // underscore, or the next character is an underscore or uppercase.
                                // With prefix str, strName and str_name match but string does not,
                                // because of i. With prefix m_, m_count matches through the first
                                // test.
                                if (sb[PrefixToCheck.Length - 1] == '_' || sb[PrefixToCheck.Length] == '_' || Char.IsUpper(sb[PrefixToCheck.Length])) {
                                    check = true;
                                }
                                else {
                                    check = false;
                                }
                            }
                        }
                    }

                    // only if the name satisfies the prefix
                    // this is because of performance reasons
                    if (check == true) {
                        IReturnTypeInfo retType = null;
                        
                        // The type comes from a member's ReturnType; for a parameter or local
                        // variable that has a parent, its own ReturnType is used. A later
                        // assignment overrides an earlier one when an element matches more than
                        // one interface.
                        IMemberInfo memberInfo = ei as IMemberInfo;
                        if (memberInfo != null) {
                            retType = memberInfo.ReturnType;
                        }

                        pi = ei as IParameterInfo;
                        if (pi != null) {
                            if (pi.Parent != null) {
                                retType = pi.ReturnType;   
                            }
                        }

                        ILocalVariableInfo lvi = ei as ILocalVariableInfo;
                        if (lvi != null) {
                            if (lvi.Parent != null) {
                                retType = lvi.ReturnType;
                            }
                        }

                        if (retType != null) {
                            // GetType here is the SDK's and yields an ITypeInfo. The rule fires
                            // when IsAssignableFrom accepts MustImplement; an element whose type
                            // cannot be resolved is never reported.
                            ITypeInfo ti = retType.GetType();
                            if (ti != null) {
                                if (ti.IsAssignableFrom(this._mustImplement)) {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            
           return false;
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Constructor
		/// </summary>
		public AvoidPrefixForDerivedType() {
			// Targets starts as everything AvailableTargets allows.
			this.Title = TITLE; ;
			this.Severity = SEVERITY;
			this.Targets = this.AvailableTargets;
			this.Scopes = SCOPES;
		}

		#endregion

		#region Properties overrides

		/// <summary>
		/// Gets the ID.
		/// </summary>
		public override string ID {
			get {
				return "NA00024";
			}
		}

		/// <summary>
		/// Gets the available targets.
		/// </summary>
		public override RuleTargets AvailableTargets {
			get {
				return AVAILABLE_TARGETS;
			}
		}

		/// <summary>
		/// Gets the violation description.
		/// </summary>
		public override string ViolationDescription {
			get {
				if (this.Element != null) {
					ICodeElementInfo ei = this.Element.ToCodeElementInfo();
					if (ei != null) {
						// The violation text gets the element's name, the prefix and
						// MustImplement, in that order.
						object[] values = new object[] {
							this.ItemName,
                            this._prefixToCheck,
                            this._mustImplement
						};
						
						return GetNamingRulesViolationDescription(values);
					}
				}

				return string.Empty;
			}
		}

		/// <summary>
		/// Gets the correct description.
		/// </summary>
		public override string CorrectDescription {
			get {
				if (this.Element != null) {
					ICodeElementInfo ei = this.Element.ToCodeElementInfo();
					if (ei != null) {
						// The fix text gets the current name and the proposal; computing the
						// proposal here can clear _canCorrect.
						object[] values = new object[] {
							this.ItemName, GetCorrect0Name(this.Element, PrefixToCheck, this._nextCharStyle)
						};
						
						return GetNamingRulesFixDescription(values);
					}
				}

				return string.Empty;
			}
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Gets new naming.
		/// </summary>
		private string GetCorrect0Name(IElementInfo element, string prefixToCheck, NextCharCapitalizationStyle nextCharStyle) {
			// Builds the proposal by cutting PrefixToCheck.Length characters off the display name,
			// without checking again that the prefix is there. With prefix str, style Lower turns
			// strName into name, and style Upper turns strname into Name.
			string name = string.Empty;
			
			if (element != null) {
				ICodeElementInfo ei = element.ToCodeElementInfo();
				if (ei != null) {
					string currentName = ei.DisplayName;

					if (prefixToCheck != null) {
						if (prefixToCheck.Length > 0) {
							StringBuilder sb = new StringBuilder(currentName);

							// remove the prefix
							if (prefixToCheck.Length < currentName.Length) {
								sb.Remove(0, prefixToCheck.Length);

								// A leading underscore is kept as it is: prefix str turns str_name
								// into _name whatever the style.
								if (sb[0] != '_') {
									if (nextCharStyle == NextCharCapitalizationStyle.Upper) {
										sb[0] = char.ToUpper(sb[0], CultureInfo.InvariantCulture);
									}
									else if (nextCharStyle == NextCharCapitalizationStyle.Lower) {
										sb[0] = char.ToLower(sb[0], CultureInfo.InvariantCulture);
									}
								}

								name = sb.ToString();	
							}
						}
					}
				}
			}

			// If FixForUniqueName changes the proposal, automatic correction is switched off,
			// unless _canCorrect was set explicitly, which _canCorrectWasChanged records.
			string result = NamingRuleUtilities.FixForUniqueName(name, element);
            if (!this._canCorrectWasChanged) {
                if (result != name) {
                    this._canCorrect = false;
                }
            }

            return result;
		}

		#endregion
	}
}
