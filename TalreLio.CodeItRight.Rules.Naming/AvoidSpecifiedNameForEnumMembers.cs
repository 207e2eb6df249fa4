/*
 * Reports an element whose name contains a configured word, compared ignoring case, and proposes
 * the name with that word removed; enums are the only available target. Check reads only
 * NameToAvoid. AutoCorrectionOptions and CorrectDescription each build their own proposal from
 * Element by deleting every exact-case occurrence of NameToAvoid. Only AutoCorrectionOptions
 * passes its proposal through FixForUniqueName and may clear _canCorrect. While NameToAvoid is
 * empty, its starting value, nothing is reported.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Utils;
using CategoryAttribute = TalreLio.CodeItRight.Sdk.Core.Rules.CategoryAttribute;

namespace TalreLio.CodeItRight.Rules.Naming {
    /// <summary>
    /// Rule to check that names for enum members don't contain given name
    /// </summary>
    [Category("TalreLio.Naming"),
    ModificationDate("12/30/2008"),
    Serializable(),
    FxCopMapping("Microsoft.Naming", new string[] {"CA1700:DoNotNameEnumValuesReserved"})]
    public class AvoidSpecifiedNameForEnumMembers : TalreLioNamingRuleBase {
        #region Constants

        // rule informations
        private const string TITLE = "Avoid name enum members with specified name";
        private const SeverityLevel SEVERITY = SeverityLevel.Warning;
        private const RuleScopes SCOPES =
            RuleScopes.Projects |
            RuleScopes.Solution |
            RuleScopes.Files |
            RuleScopes.Folders |
            RuleScopes.Classes;
 
        // available targets
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Enum;

        #endregion

        #region Properties

        // Empty by default, which makes Check report nothing until a word is configured.
        private string _nameToAvoid = string.Empty;

        /// <summary>
        /// Gets or sets the name to avoid.
        /// </summary>
        /// <value>The name to avoid.</value>
        [ConfigurableProperty(), Description("Name to be avoid in enum members")]
        public string NameToAvoid {
            get {
                return this._nameToAvoid;
            }
            set {
                this._nameToAvoid = value;
            }
        }

        /// <summary>
        /// Gets the perform correction options.
        /// </summary>
        public override string[] AutoCorrectionOptions {
            get {
                // Proposals are computed only while the user list is empty, so an entry already
                // present is kept on later reads.
                int count = this._userCorrectOptions.Count;
                if (count == 0) {
                    if (this.Element != null) {
                        ICodeElementInfo ei = this.Element.ToCodeElementInfo();
                        if (ei != null) {
                            // String.Replace is case-sensitive. With NameToAvoid Reserved,
                            // ReservedValue becomes Value, but reservedValue stays unchanged even
                            // though Check reports it. A name that is only the avoided word
                            // becomes empty and yields no option.
                            string name = ei.Name.Replace(NameToAvoid, string.Empty);
                            if (name.Length > 0) {
                                // If FixForUniqueName changes the proposal, automatic correction
                                // is turned off, unless _canCorrect was set explicitly, which
                                // _canCorrectWasChanged records.
                                string result = NamingRuleUtilities.FixForUniqueName(name, this.Element);

                                if (!this._canCorrectWasChanged) {
                                    if (result != name) {
                                        this._canCorrect = false;
                                    }
                                }

                                if (this._userCorrectOptions.Count > 0) {
                                    this._userCorrectOptions[0] = result;
                                }
                                else {
                                    this._userCorrectOptions.Add(result);
                                }
                            }
                        }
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
                ICodeElementInfo ei = element.ToCodeElementInfo();
                if (ei != null) {
                    string name = ei.Name;
                    if (name != null) {
                        // Names on the exclusion list are never reported.
                        if (IsExcludedWord(element, name)) {
                            return false;
                        }
                    }

                    // now check the name to avoid
                    if (!string.IsNullOrEmpty(NameToAvoid) && ei.Name.ToLower(CultureInfo.InvariantCulture).IndexOf(NameToAvoid.ToLower(CultureInfo.InvariantCulture)) >= 0) {
                        return true;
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
        public AvoidSpecifiedNameForEnumMembers() {
            // Targets starts as everything AvailableTargets allows, which is only enums.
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
                return "NA00005";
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
                        // The violation text gets the element's name and the avoided word.
                        object[] values = new object[] {
                            this.ItemName,
                            this._nameToAvoid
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
                        string name = ei.Name;
                        if (name != null && NameToAvoid != null) {
                            // A name equal to NameToAvoid, ignoring case, would be empty after
                            // removal, so the second fix text, which takes only the item name, is
                            // used.
                            if (name.Length == NameToAvoid.Length) {
                                if (string.Compare(name, NameToAvoid, true, CultureInfo.InvariantCulture) == 0) {
                                    return GetNamingRulesFixDescription(1, this.ItemName);
                                }
                            }
                        }

                        // Otherwise the proposal is ItemName with exact-case occurrences removed.
                        // It skips the uniqueness step that AutoCorrectionOptions applies, so the
                        // two proposals can differ.
                        object[] values = new object[] {
                            this.ItemName,
                            this.ItemName.Replace(NameToAvoid, string.Empty)
                        };

                        return GetNamingRulesFixDescription(0, values);
                    }
                }

                return string.Empty;
            }
        }

        #endregion
    }
}
