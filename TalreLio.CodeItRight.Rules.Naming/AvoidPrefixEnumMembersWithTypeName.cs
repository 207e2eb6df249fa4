/*
 * Reports enum members whose names repeat their enum's name, and proposes each name with that
 * prefix stripped. Check accepts an enum, whose members it tests one at a time through a recursive
 * call, or a single member. The first offending member becomes Element. ViolationDescription,
 * CorrectDescription and AutoCorrectionOptions all read that Element. The last two call
 * GetCorrect0Name, which can clear _canCorrect as a side effect. Check must therefore run first;
 * until then the description properties return empty strings and AutoCorrectionOptions returns an
 * empty array.
 */
using System;
using System.Globalization;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Utils;

namespace TalreLio.CodeItRight.Rules.Naming {
    /// <summary>
    /// Rule to check that names of enum members don't start with enum name
    /// </summary>
    [Category("TalreLio.Naming"),
    ModificationDate("12/30/2008"),
    Serializable(),
    FxCopMapping("Microsoft.Naming", new string[] {"CA1712:DoNotPrefixEnumValuesWithTypeName"})]
    public class AvoidPrefixEnumMembersWithTypeName : TalreLioNamingRuleBase {
        #region Constants

        // rule informations
        private const string TITLE = "Avoid prefix enum values with type name";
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

        /// <summary>
        /// Gets the perform correction options.
        /// </summary>
        public override string[] AutoCorrectionOptions {
            get {
                // With no reported member there is nothing to rename, so no options are offered.
                if (this.Element != null) {
                    string name = GetCorrect0Name();
                    // An empty proposal means nothing was left after the prefix, as for member
                    // Color in enum Color, and the user list is left as it is.
                    if (name.Length > 0) {
                        // The proposal always takes slot 0, so repeated reads overwrite the
                        // earlier entry instead of adding another.
                        if (this._userCorrectOptions.Count > 0) {
                            this._userCorrectOptions[0] = name;
                        }
                        else {
                            this._userCorrectOptions.Add(name);
                        }
                    }

                    return base.AutoCorrectionOptions;
                }
                else {
                    // correction not possible
                    return new string[0];
                }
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
            // A member is reported when its name equals the enum's name ignoring case, or starts
            // with the enum's name followed by an uppercase letter.
            // The rule targets the enum: its members are checked, and the first one reported
            // becomes the rule's element.
            IEnumInfo enumInfo = element as IEnumInfo;
            if (enumInfo != null) {
                // A null member list is treated as empty, so an enum without members is never
                // reported.
                foreach (IMemberInfo member in enumInfo.GetMembers() ?? new IMemberInfo[0]) {
                    // ToEnumMemberInfo filters out anything that is not an enum member before the
                    // recursive Check, which then takes the member branch below.
                    if (member.ToEnumMemberInfo() != null && Check(member)) {
                        this.Element = member;
                        return true;
                    }
                }
                return false;
            }
            if (element != null) {
                IEnumMemberInfo ei;
                ei = element.ToEnumMemberInfo();
                // Member branch; it is also reached through the recursive call from the enum loop.
                if (ei != null) {
                    string name = ei.Name;
                    if (name != null) {
                        // Names on the exclusion list are never reported.
                        if (IsExcludedWord(element, name)) {
                            return false;
                        }
                    }

                    // does the enum value start with the enum name?
                    string typeName = ei.Parent.Name;
                    if (typeName != null) {
                        if (name != null) {
                            // Exact match ignoring case: in enum Color, members Color and COLOR
                            // are both reported. The length test skips the comparison for names
                            // that cannot be equal.
                            if (name.Length == typeName.Length) {
                                if (string.Compare(typeName, name, true, CultureInfo.InvariantCulture) == 0) {
                                    return true;
                                }
                            }
                        }
                    }

                    // StartsWith here is case-sensitive: in enum Color, ColorRed is reported
                    // because R is uppercase, Colorful is not because of f, and colorRed is not
                    // because the prefix differs in case.
                    if (name.StartsWith(typeName)) {
                        int idx = typeName.Length;
                        // The character right after the prefix must exist and be uppercase.
                        if (idx < name.Length) {
                            if (char.IsUpper(name[idx])) {
                                return true;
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
        public AvoidPrefixEnumMembersWithTypeName() {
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
                return "NA00004";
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
                    IEnumMemberInfo ei = this.Element.ToEnumMemberInfo();
                    if (ei != null) {
                        // The message is filled with the member's name and the fully qualified
                        // name of its enum.
                        object[] values = new object[] {
                            this.ItemName,
                            ei.Parent.FullyQualifiedName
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
                    IEnumMemberInfo ei = this.Element.ToEnumMemberInfo();
                    if (ei != null) {
                        string name = ei.Name;
                        // A member equal to its enum's name, ignoring case, has nothing left after
                        // stripping, so the second fix text, which takes only the item name, is
                        // used.
                        if (name != null && ei.Parent.Name != null) {
                            if (name.Length == ei.Parent.Name.Length) {
                                if (string.Compare(name, ei.Parent.Name, true, CultureInfo.InvariantCulture) == 0) {
                                    return GetNamingRulesFixDescription(1, this.ItemName);
                                }
                            }
                        }

                        // Otherwise the first fix text gets the current name and the proposal;
                        // computing the proposal here can clear _canCorrect.
                        object[] values = new object[] {
                            this.ItemName,
                            GetCorrect0Name(),
                        };

                        return GetNamingRulesFixDescription(0, values);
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
        private string GetCorrect0Name() {
            // Starts empty and stays empty unless the member name begins with the enum name in
            // exact case and is longer than it. For example, ColorRed in enum Color gives Red.
            string name = string.Empty;
            // Element is read without a null check; both callers test it before calling.
            IEnumMemberInfo ei = this.Element.ToEnumMemberInfo();
            if (ei != null) {
                string name2 = ei.Name;
                string name3 = ei.Parent.Name;
                int idx = name3.Length;
                if (name2.StartsWith(name3)) {
                    if (name2.Length > idx) {
                        // remove the prefix
                        name = name2.Substring(idx);
                    }
                }
            }

            // If FixForUniqueName returns something other than the stripped name, automatic
            // correction is switched off. This happens only while _canCorrectWasChanged is false.
            string result = NamingRuleUtilities.FixForUniqueName(name, this.Element);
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
