using System;
using System.Collections.Specialized;
using System.Globalization;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Utils;

namespace TalreLio.CodeItRight.Rules.Design
{
    /// <summary>
    /// The rule detects enumerations with underlying types other than <see cref="System.Int32"/>.
    /// </summary>
	[Serializable]
	[FxCopMapping("Microsoft.Design", new[]{"CA1028:EnumStorageShouldBeInt32"})] 
	[Category("TalreLio.Design")]
	[ModificationDate("05/10/2007")]
	public class EnumStorageShouldBeInt32: TalreLioDesignRuleBase
	{
        private const string TITLE = "Enum underlying type should be System.Int32 or one of the CLS-compliant integral types.";
		private const SeverityLevel SEVERITY = RuleFactory.DEFAULT_RULE_SEVERITY;
		private const RuleScopes SCOPES = RuleScopes.Default;
		private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Enumeration;
		private const string CorrectOptionPattern = "Change the enumeration member type to {0}";

		private StringCollection _userCorrectOptions = new StringCollection(); 

		/// <summary>
		/// Gets or sets if rule can be corrected.
		/// </summary>
		/// <value>
		///     <para>Readable and writable.</para>
		///     <para>If <see langword="true"/>, the rule can be corrected.</para>
		/// </value>
		/// <remarks>
		/// 	<para>
		///         This is only an advisory to the rule engine. If it decides to
		///         correct the element and it has a <see langword="true"/> value
		///         for this property, it <b>must</b> be able to Correct the element.
		///     </para>
		/// </remarks>
		public override bool CanCorrect
		{
			get { return this._canCorrect;}
			set
			{
                // If element contains init expressions then CanCorrect should always be false
                if (this.Element != null)
                {
                    // A null or non-enum element counts as having no init expressions, so the
                    // assignment below still goes through.
                    IEnumInfo enumElement = this.Element as IEnumInfo;
                    // When any member has an explicit initializer the setter returns silently, so
                    // CanCorrect keeps its earlier value instead of taking the requested one.
                    if (ContainsEnumMemberInitExpressions(enumElement))
                        return;
                }
                this._canCorrect = value; 
			}
		}

		/// <summary>
		/// Gets a list of user defined options that the rule will use to correct a fault.
		/// </summary>
		/// <remarks>
		/// 	<para>It is guaranteed that <c>AutoCorrections</c> will be called before an element is corrected.</para>
		/// </remarks>
		public override string[] AutoCorrectionOptions
		{
			get
			{
                if (this.Element != null)
                {
                    IEnumInfo enumElement = this.Element as IEnumInfo;

                    // If element contains init expressions then rule cannot be corrected
                    if (ContainsEnumMemberInitExpressions(enumElement))
                    {
                        // Clearing _canCorrect here means reading the options is also enough to
                        // disable correction for such an enum.
                        this._canCorrect = false;
                        // This single placeholder entry is still index 0, so the caller sees one
                        // option even though correction is disabled.
                        return new[] { "see description..." };
                    }

                    // The options are only as current as the last Check or SetUserOptions call,
                    // because Check refills the list on each call.
                    if (this._userCorrectOptions.Count > 0)
                    {
                        int numberOfOptions = this._userCorrectOptions.Count;
                        string[] options = new string[numberOfOptions];
                        for (int i = 0; i < numberOfOptions; i++)
                        {
                            // Invariant culture keeps the option text independent of the machine
                            // locale, for example "Change the enumeration member type to
                            // System.Int32".
                            options[i] = string.Format(CultureInfo.InvariantCulture,
                                                       CorrectOptionPattern,
                                                       this._userCorrectOptions[i]);
                        }
                        return options;
                    }
                }

				// An empty array is returned rather than null when there is no element or nothing
				// was collected.
				return new string[0];
			}
		}

		/// <summary>
		/// Determines whether the specified element is in-fault.
		/// </summary>
        /// <returns>
        /// 	<see langword="true"/> if the violation is detected.
        /// </returns>
		public override bool Check(IElementInfo element)
		{
            IEnumInfo enumInfo = element as IEnumInfo;
            if (enumInfo != null)
            {
                // Only the first member is inspected, because every member of an enum shares the
                // underlying type, so an enum with no members is never reported.
                IMemberInfo[] memberInfos = enumInfo.GetMembers();
                if (memberInfos != null && memberInfos.Length > 0)
                {
                    IEnumMemberInfo enumMemberInfo = memberInfos[0] as IEnumMemberInfo;
                    if (enumMemberInfo != null)
                    {
                        IReturnTypeInfo returnTypeInfo = enumMemberInfo.ReturnType;
                        if (returnTypeInfo != null)
                        {
                            // System.Int32 and any unlisted name fall through to the default case
                            // and are not reported.
                            string type = returnTypeInfo.FullyQualifiedName;
                            this._userCorrectOptions.Clear();
                            switch (type)
                            {
                                // The options are listed in a fixed order (int, long, short, byte)
                                // that matches the cases of Correct_0, so a shorter list only
                                // drops the trailing types.
                                case "System.SByte":
                                    this._userCorrectOptions.Add(typeof(int).FullName);
                                    this._userCorrectOptions.Add(typeof(long).FullName);
                                    this._userCorrectOptions.Add(typeof(short).FullName);
                                    this._userCorrectOptions.Add(typeof(byte).FullName);
                                    return true;

                                // Byte is not offered for System.Byte, so there are three options
                                // and index 3 is never shown.
                                case "System.Byte":
                                    this._userCorrectOptions.Add(typeof(int).FullName);
                                    this._userCorrectOptions.Add(typeof(long).FullName);
                                    this._userCorrectOptions.Add(typeof(short).FullName);
                                    return true;

                                case "System.Int16":
                                case "System.UInt16":
                                case "System.UInt32":
                                case "System.UInt64":
                                    // These types only get int and long, so indexes 0 and 1 are
                                    // the only ones the options list shows.
                                    this._userCorrectOptions.Add(typeof(int).FullName);
                                    this._userCorrectOptions.Add(typeof(long).FullName);
                                    return true;

                                case "System.Int64":
                                    // Int64 only gets int, leaving a single option.
                                    this._userCorrectOptions.Add(typeof(int).FullName);
                                    return true;

                                default:
                                    break;
                            }
                        }
                    }
                }
            }
		    return false;
		}

	    /// <summary>
		/// EnumStorageShouldBeInt32 constructor.
		/// </summary>
		public EnumStorageShouldBeInt32()
		{
            base.Title = TITLE;
            base.Severity = SEVERITY;
            base.Targets = AvailableTargets;
            base.Scopes = SCOPES;
        }
		
		/// <summary>
        /// Gets a globally unique identification string for the rule.
		/// </summary>
		public override string ID
		{
			get { return "DE00004"; }
		}

		/// <summary>
		/// Gets available rule targets.
		/// </summary>
		public override RuleTargets AvailableTargets
		{
			get { return AVAILABLE_TARGETS; }
		}

		/// <summary>
        /// Gets textual description of the violation.
		/// </summary>
		public override string ViolationDescription
		{
            get
            {
                if (this.Element != null)
                {
                    IEnumInfo enumInfo = this.Element.ToEnumInfo();
                    if (enumInfo != null)
                    {
                        return GetDesignRulesViolationDescription(enumInfo.FullyQualifiedName);
                    }
                }
                return string.Empty;
            }
		}

		/// <summary>
        /// Gets textual description of the corrections that are about to be applied.
        /// </summary>
        public override string CorrectDescription
		{
            get
            {
                if (this.Element != null)
                {
                    IEnumInfo enumInfo = this.Element.ToEnumInfo();
                    if (enumInfo != null)
                    {
                        // Enum contains element initialization expressions
                        if (ContainsEnumMemberInitExpressions(enumInfo))
                        {
                            return GetDesignRulesFixDescription(4);
                        }

                        // The fix text is chosen by option count, which identifies the source type
                        // group: 4 is SByte, 3 is Byte, 2 is the 16-bit, unsigned 32-bit and
                        // unsigned 64-bit group, and 1 is Int64.
                        switch (this._userCorrectOptions.Count)
                        {
                            case 1:
                                return GetDesignRulesFixDescription(3);

                            case 2:
                                return GetDesignRulesFixDescription(2);

                            case 3:
                                return GetDesignRulesFixDescription(1);

                            case 4:
                                return GetDesignRulesFixDescription(0);
                        }
                    }
                }
                return string.Empty;
            }
		}

		/// <summary>
		/// Corrects the element with a specified correction type.
		/// </summary>
		/// <param name="correctionOptionIndex">
		///		Index of the correction type specified with <see cref="TalreLioDesignRuleBase.AutoCorrectionOptions"/> array.
		/// </param>
		/// <returns>
		///		<see langword="true"/> if element has been corrected
		/// </returns>
		public override bool Correct(int correctionOptionIndex)
		{
			base.Correct(correctionOptionIndex);
			// Indexes 0 to 3 go to Correct_0, which maps them to int, long, short and byte, the
			// same order Check fills the options in.
			switch (correctionOptionIndex)
			{
				case 0:
				case 1:
				case 2:
				case 3:
					return Correct_0(this.Element.ToEnumInfo(), correctionOptionIndex);

				default:
					return false;
			}
		}

        /// <summary>
        /// Gets the user options.
        /// </summary>
        /// <returns></returns>
        public override StringCollection GetUserOptions()
        {
            return this._userCorrectOptions;
        }

        /// <summary>
        /// Sets the user options.
        /// </summary>
        /// <param name="userOptions">The user options.</param>
        /// <param name="currentIndex">Index of the current.</param>
        /// <param name="canCorrect">User rule properties</param>
        public override void SetUserOptions(StringCollection userOptions, int currentIndex, bool canCorrect)
        {
            // This replaces the list reference instead of copying it, so later Check calls append
            // to the caller's collection.
            this._userCorrectOptions = userOptions;
            this._defaultCorrectionOptionIndex = currentIndex;
            this._canCorrect = canCorrect;
        }

        // A null enum, null members or non-enum members all count as having no initializer.
        private static bool ContainsEnumMemberInitExpressions(IEnumInfo enumInfo)
        {
            if (enumInfo != null)
            {
                IMemberInfo[] memberInfos = enumInfo.GetMembers();
                if (memberInfos != null)
                {
                    for (int i = 0; i < memberInfos.Length; i++)
                    {
                        // Check if at least one member contains member init expression
                        IEnumMemberInfo enumMemberInfo = memberInfos[i] as IEnumMemberInfo;
                        if (enumMemberInfo != null && enumMemberInfo.InitExpression != null)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        private static bool Correct_0(IEnumInfo enumElement, int correctionOptionIndex)
        {
            // Set member type
            switch (correctionOptionIndex)
            {
                case 0:
                    enumElement.SetMemberType(typeof(int));
                    break;

                case 1:
                    enumElement.SetMemberType(typeof(long));
                    break;

                case 2:
                    enumElement.SetMemberType(typeof(short));
                    break;

                case 3:
                    enumElement.SetMemberType(typeof(byte));
                    break;
            }
            // This returns true for any index, including ones outside 0 to 3 where no type is set.
            return true;
        }
	}
}
