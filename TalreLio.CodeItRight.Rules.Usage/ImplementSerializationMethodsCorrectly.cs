/*
 * Implements a method-level usage rule for methods marked with OnSerializing, OnSerialized,
 * OnDeserializing or OnDeserialized. Check flags such a method when it is not private, does not
 * have exactly one parameter, or has a single parameter that is not a StreamingContext. The tests
 * run in that order, and the first one that fails decides the result. AutoCorrectionOptions,
 * ViolationDescription and CorrectDescription rerun the same three tests on the current Element,
 * without the attribute test, and use the failing test's position (0, 1 or 2) to pick their text.
 * Correct hands option 0 to Correct_0, which makes the method private and then repairs its
 * parameter list.
 */
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeItRight.Sdk.Rules;
using TalreLio.CodeItRight.Sdk.Utils;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Rules.Usage
{
    /// <summary>
    /// Implement serialization methods correctly.
    /// </summary>
	[System.Serializable]
	[Category("TalreLio.Usage")]
    [FxCopMapping("Microsoft.Usage",
        new string[] { "CA2238:ImplementSerializationMethodsCorrectly" })]
	[ModificationDate("10/29/2010")]
	public class ImplementSerializationMethodsCorrectly : TalreLioUsageRuleBase
	{
        #region Constants

        /// <summary>
        /// Rule title.
        /// </summary>
        private const string TITLE = "Implement serialization methods correctly";

        /// <summary>
        /// Severity level.
        /// </summary>
        private const SeverityLevel SEVERITY = SeverityLevel.Warning;

        /// <summary>
        /// Available scopes values.
        /// </summary>
        private const RuleScopes SCOPES = RuleScopes.Method;

        /// <summary>
        /// Available targets.
        /// </summary>
        private const RuleTargets AVAILABLE_TARGETS =
            RuleTargets.Method;

        #endregion

        #region Override AutoCorrection properties

        /// <summary>
        /// Gets array of correct option strings when auto-correction
        /// is available.
        /// </summary>
        public override string[] AutoCorrectionOptions
        {
            // Gives at most one option, worded for the first test that fails, so the option list
            // never has more than one entry.
            get
            {
                if (this.Element != null)
                {
                    IMethodInfo mi = this.Element.ToMethodInfo();
                    if (mi != null && mi.ProjectFile != null)
                    {
                        // Accessibility is tested first, so a public method with a bad parameter
                        // list is offered only the private-modifier option.
                        if (!mi.IsPrivate)
                        {
                            return new string[]
                            {
                                "Mark method as \"" + AmbienceProxy.ConvertModifiers(mi.ProjectFile,
                                    MemberInfoModifiers.Private).Trim() + "\""
                            };
                        }
                        else
                        {
                            IParameterInfo[] pis = mi.GetParameters();
                            // When pis is null, both parameter tests are skipped; a length of 0 or
                            // 2 or more gives the parameter-list option.
                            if (pis != null && pis.Length != 1)
                            {
                                return new string[]
                                {
                                    "Change method parameter list"
                                };
                            }

                            // Reached only with exactly one parameter or with pis null, and the
                            // null case fails the first operand, so pis[0] always exists here.
                            if (pis != null && !UsageRuleUtilities.IsReturnTypeEqualsSpecifiedType(
                                pis[0].ReturnType, "System.Runtime.Serialization.StreamingContext", mi.CaseSensitive))
                            {
                                return new string[]
                                {
                                    "Change method parameter return type on \"" +
                                        "System.Runtime.Serialization.StreamingContext\""
                                };
                            }
                        }
                    }
                }

                // An empty array means there is no element, no method info or project file, or no
                // failing test.
                return new string[] { };
            }
        }

        #endregion

        #region Check methods

        /// <summary>
        /// Checks the specified code element.
        /// </summary>
		/// <param name="element">The element to check.</param>
        /// <returns>
        /// True if violation detected, otherwise false.
        /// </returns>
        public override bool Check(IElementInfo element)
        {
            #region ImplementSerializationMethodsCorrectly

            if (element != null)
            {
                IMethodInfo mi = element.ToMethodInfo();

                // Only methods that carry one of the four serialization callback attributes are
                // examined; every other element passes.
                if (mi != null && IsSerializationMethod(mi))
                {
                    if (!mi.IsPrivate)
                    {
                        return true;
                    }
                    else
                    {
                        IParameterInfo[] pis = mi.GetParameters();
                        // For example, a private method taking (StreamingContext c, int x) has two
                        // parameters, so it is flagged here.
                        if (pis != null && pis.Length != 1)
                        {
                            return true;
                        }

                        // For example, a private method taking (object o) has one parameter that
                        // is not StreamingContext, so it is flagged.
                        if (pis != null && !UsageRuleUtilities.IsReturnTypeEqualsSpecifiedType(
                            pis[0].ReturnType, "System.Runtime.Serialization.StreamingContext", mi.CaseSensitive))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;

            #endregion
        }

        #endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the
        /// <see cref="ImplementSerializationMethodsCorrectly"/> class.
		/// </summary>
		public ImplementSerializationMethodsCorrectly()
		{
			// Targets is copied from AvailableTargets, which always returns the Method constant.
			this.Title = TITLE;
            this.Severity = SEVERITY;
            this.Targets = AvailableTargets;
            this.Scopes = SCOPES;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the unique ID.
		/// </summary>
		/// <value>The unique ID.</value>
		public override string ID
		{
			// A fixed identifier for this rule.
			get { return "US00010"; }
		}

        /// <summary>
        /// Gets available targets when rule can have multiple targets.
        /// Initially set to Targets value. Do not set Targets property
        /// when rule can have multiple targets - set this property.
        /// </summary>
        public override RuleTargets AvailableTargets
        {
            get
            {
                return AVAILABLE_TARGETS;
            }
        }

        /// <summary>
        /// Gets the violation description.
        /// </summary>
        /// <value>The violation description.</value>
        public override string ViolationDescription
        {
            get
            {
                #region ImplementSerializationMethodsCorrectly

                if (this.Element != null)
                {
                    IMethodInfo mi = this.Element.ToMethodInfo();

                    if (mi != null && mi.ProjectFile != null)
                    {
                        // Message 0 takes the parent's full name, then the method name, then the
                        // private keyword text.
                        if (!mi.IsPrivate)
                        {
                            return GetUsageRulesViolationDescription(
                                0, mi.Parent.FullyQualifiedName,
                                mi.Name, AmbienceProxy.ConvertModifiers(
                                    mi.ProjectFile, MemberInfoModifiers.Private).Trim());
                        }
                        else
                        {
                            IParameterInfo[] pis = mi.GetParameters();

                            // Messages 1 and 2 take the method name first and the parent's full
                            // name second, the reverse of message 0.
                            if (pis != null && pis.Length != 1)
                            {
                                return GetUsageRulesViolationDescription(
                                    1, mi.Name, mi.Parent.FullyQualifiedName);
                            }

                            if (pis != null && !UsageRuleUtilities.IsReturnTypeEqualsSpecifiedType(
                                pis[0].ReturnType, "System.Runtime.Serialization.StreamingContext", mi.CaseSensitive))
                            {
                                return GetUsageRulesViolationDescription(
                                    2, mi.Name, mi.Parent.FullyQualifiedName);
                            }
                        }
                    }
                }

                // Empty when there is no element, no method info or project file, or no failing
                // test.
                return string.Empty;

                #endregion
            }
        }

        /// <summary>
        /// Gets the correct description.
        /// </summary>
        /// <value>The correct description.</value>
        public override string CorrectDescription
        {
            get
            {
                #region ImplementSerializationMethodsCorrectly

                if (this.Element != null)
                {
                    IMethodInfo mi = this.Element.ToMethodInfo();

                    if (mi != null && mi.ProjectFile != null)
                    {
                        if (!mi.IsPrivate)
                        {
                            // The fix text indexes 0, 1 and 2 match the violation indexes, but
                            // only index 0 receives the modifier text.
                            return GetUsageRulesFixDescription(
                                0, mi.Name, AmbienceProxy.ConvertModifiers(
                                    mi.ProjectFile, MemberInfoModifiers.Private).Trim());
                        }
                        else
                        {
                            IParameterInfo[] pis = mi.GetParameters();

                            if (pis != null && pis.Length != 1)
                            {
                                return GetUsageRulesFixDescription(
                                    1, mi.Name);
                            }

                            if (pis != null && !UsageRuleUtilities.IsReturnTypeEqualsSpecifiedType(
                                pis[0].ReturnType, "System.Runtime.Serialization.StreamingContext", mi.CaseSensitive))
                            {
                                // GetParameters is called again here only to get the first
                                // parameter's name for the fix text.
                                return GetUsageRulesFixDescription(
                                    2, mi.Name, mi.GetParameters()[0].Name);
                            }
                        }
                    }
                }

                return string.Empty;

                #endregion
            }
        }

        #endregion

        #region Methods

        #region Correct methods

        /// <summary>
        /// Corrects the element using specified correction option index.
        /// </summary>
        /// <param name="correctionOptionIndex">Index of the correction option.
        /// </param>
        /// <returns>
        /// True if correction was performed, false otherwise.
        /// </returns>
        public override bool Correct(int correctionOptionIndex)
        {
            #region ImplementSerializationMethodsCorrectly

            // The base class runs first, before any change is made.
            base.Correct(correctionOptionIndex);

            // Only index 0 is handled, and it is the only index AutoCorrectionOptions can offer.
            // Any other index returns false.
            switch (correctionOptionIndex)
            {
                case 0:
                {
                    return Correct_0(this.Element.ToMethodInfo());
                }
            }

            return false;

            #endregion
        }

        #region Correct_0 methods

        /// <summary>
        /// [Correct_0] Corrects the specified element.
        /// </summary>
        /// <param name="methodInfo">The method info.</param>
        /// <returns>
        /// True if correction was performed, false otherwise.
        /// </returns>
        private static bool Correct_0(IMethodInfo methodInfo)
        {
            #region ImplementSerializationMethodsCorrectly

            if (methodInfo != null)
            {
                // Unlike the checks, this does not stop after fixing accessibility. It goes on to
                // the parameters, so one call can repair both problems.
                if (!methodInfo.IsPrivate)
                {
                    MemberInfoModifiers modifiers =
                        methodInfo.Modifiers;

                    // Works on the local copy passed by ref and sets Private as the accessibility.
                    // The method is updated once, at SetModifier.
                    RuleUtilities.SetAccessibilityModifiers(
                        ref modifiers, MemberInfoModifiers.Private);

                    // The flag is cleared only when it is set, because XOR would otherwise add it.
                    if ((modifiers & MemberInfoModifiers.Virtual) ==
                        MemberInfoModifiers.Virtual)
                    {
                        modifiers ^= MemberInfoModifiers.Virtual;
                    }

                    methodInfo.SetModifier(modifiers);
                }

                IParameterInfo[] pis = methodInfo.GetParameters();

                if (pis != null)
                {
                    // With a wrong parameter count, the method looks for an existing usable
                    // StreamingContext parameter to keep.
                    if (pis.Length != 1)
                    {
                        // A null project name is passed when the parent or its project is missing.
                        string projectName = methodInfo.Parent != null &&
                            methodInfo.Parent.Project != null ?
                            methodInfo.Parent.Project.Name : null;

                        int index = GetStreamingContextParameterInfoIndex(
                            projectName, pis);

                        // With no usable parameter, the whole list is replaced. For example, (int
                        // a, string b) becomes (StreamingContext context).
                        if (index == -1)
                        {
                            IParameter parameter = RuleUtilities.CreateParameter(
                                methodInfo, ParameterModifier.None, "context", "StreamingContext",
                                new int[0], 0);

                            ParameterCollection pc = new ParameterCollection(1);
                            pc.Add(parameter);

                            // The namespace using is added so that the short type name
                            // "StreamingContext" in the new parameter resolves.
                            SaveCommandUtilities.InsertUsings(
                                "System.Runtime.Serialization", methodInfo.Parent,
                                methodInfo.ProjectFile);

                            methodInfo.ChangeParametersList(pc);
                        }
                        else
                        {
                            int len = pis.Length;
                            // Removes from the end so that removals do not shift lower positions.
                            // For example, with three parameters and index 1, it removes 2 and
                            // then 0, leaving the kept one alone.
                            for (int i = len - 1; i >= 0; i--)
                            {
                                if (i != index)
                                {
                                    methodInfo.RemoveParameterAt(i);
                                }
                            }
                        }
                        // GetParameters still holds the old list, and the one parameter left
                        // is a StreamingContext, so there is no type to fix.
                        return true;
                    }

                    // There is exactly one parameter here. Only its type is changed, and its name
                    // is kept.
                    IReturnTypeInfo rti = pis[0].ReturnType;

                    if (!UsageRuleUtilities.IsReturnTypeEqualsSpecifiedType(
                        rti, "System.Runtime.Serialization.StreamingContext",
                        methodInfo.CaseSensitive))
                    {
                        SaveCommandUtilities.InsertUsings(
                            "System.Runtime.Serialization", methodInfo.Parent,
                            methodInfo.ProjectFile);

                        // Rewrites the type text of the single parameter to the short name, after
                        // the using has been inserted.
                        rti.Rename(pis[0], "StreamingContext");
                    }
                }
            }

            // Returns true once it is reached, whether or not anything was changed.
            return true;

            #endregion
        }

        #endregion

        #endregion

        #region Other private methods

        #region IsSerializationMethod methods

        /// <summary>
        /// [IsSerializationMethod] Determines whether the specified method
        /// is serialization method.
        /// </summary>
        /// <param name="methodInfo">The method info.</param>
        /// <returns>
        /// <c>true</c> if the specified method is serialization method;
        /// otherwise, <c>false</c>.
        /// </returns>
        private static bool IsSerializationMethod(IMethodInfo methodInfo)
        {
            // The project is needed for case sensitivity. Without a project file and project, the
            // method is not treated as a serialization callback, so Check reports no violation.
            if (methodInfo != null && methodInfo.ProjectFile != null &&
                methodInfo.ProjectFile.Project != null)
            {
                bool cs = methodInfo.ProjectFile.Project.CaseSensitive;

                // Any one of the four attributes is enough. The names are matched by full name,
                // using the project's case sensitivity.
                if (
                    RuleUtilities.HasAttribute(methodInfo,
                    "System.Runtime.Serialization.OnSerializingAttribute", cs) ||
                    RuleUtilities.HasAttribute(methodInfo,
                    "System.Runtime.Serialization.OnSerializedAttribute", cs) ||
                    RuleUtilities.HasAttribute(methodInfo,
                    "System.Runtime.Serialization.OnDeserializingAttribute", cs) ||
                    RuleUtilities.HasAttribute(methodInfo,
                    "System.Runtime.Serialization.OnDeserializedAttribute", cs))
                {
                    return true;
                }
            }

            return false;
        }

        #endregion

        #region GetStreamingContextParameterInfoIndex methods

        /// <summary>
        /// [GetStreamingContextParameterInfoIndex] Gets the StreamingContext
        /// parameter info index.
        /// </summary>
        /// <param name="projectName">Name of the project.</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns>StreamingContext parameter info index.</returns>
        private static int GetStreamingContextParameterInfoIndex(string projectName,
            IParameterInfo[] parameters)
        {
            // Looks up the StreamingContext type by full name in the named project, to compare
            // each parameter against.
            ITypeInfo ti = RuleUtilities.GetTypeInfoByFullName(projectName,
                "System.Runtime.Serialization.StreamingContext");

            int count = parameters.Length;

            // Scans from the start, and the first matching parameter wins.
            for (int i = 0; i < count; i++)
            {
                IParameterInfo pi = parameters[i];

                // Besides the type comparison, a parameter counts only when it is passed plainly:
                // not optional, ref, params or out.
                if ((pi.ReturnType.GetType()).Equals(ti) && !pi.IsOptional &&
                    !pi.IsRef && !pi.IsParams && !pi.IsOut)
                {
                    return i;
                }
            }

            // -1 tells Correct_0 that no parameter can be kept, so it builds a new one.
            return -1;
        }

        #endregion

        #endregion

        #endregion
	}
}
