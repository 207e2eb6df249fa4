/*
 * Reports a disposable, non-static class whose finalizer breaks the dispose pattern, and can
 * rewrite it. Check finds one of two cases and stores it in _options. The first case is a class
 * that inherits IDisposable from a base with its own finalizer; the second is an unsealed class
 * whose finalizer is incorrect although a Dispose(bool) exists. AutoCorrectionOptions,
 * ViolationDescription, CorrectDescription and Correct_0 all read that stored case, so Check must
 * run on the element before any of them. Correct with index 0 either comments out the finalizer,
 * first adding Dispose(bool) if the type lacks it, or comments out the finalizer body and appends
 * a language-specific snippet.
 */
using System;
using System.Resources;
using TalreLio.CodeItRight.Rules.Design.Utils;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Utils;
using Environment=System.Environment;

namespace TalreLio.CodeItRight.Rules.Design
{
    /// <summary>
    /// The rule detects types that do not comply with implementing the Finalizer methods.
    /// </summary>
	[Serializable]
	[FxCopMapping("Microsoft.Design" , new[]{"CA1063:ImplementIDisposableCorrectly"})]
	[Category("TalreLio.Design")]
    [ModificationDate("03/13/2008")]
	public class ImplementFinalizerCorrectly: TalreLioDesignRuleBase
	{
		private const string TITLE = "Implement Finalizer Correctly";
		private const SeverityLevel SEVERITY = RuleFactory.DEFAULT_RULE_SEVERITY;
		private const RuleScopes SCOPES = RuleScopes.Default;
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Class; 

        // Assigned only by Check when it reports a violation and otherwise keeps its last value,
        // so it is RemoveFinalizerFromType (0) on a new instance before any Check.
        private CorrectOptions _options;

        /// <summary>
        /// Gets a list of user defined options that the rule will use to correct a fault.
        /// </summary>
        /// <remarks>
        /// 	<para>
        ///         It is guaranteed that <c>AutoCorrections</c> will be called 
        ///         before an element is corrected.
        ///     </para>
        /// </remarks>
        /// <value>The auto correction options.</value>
        public override string[] AutoCorrectionOptions
		{
			get
			{
                if (this.Element != null)
                {
                    // Every case returns a one-element array, so 0 is the only index that Correct
                    // acts on.
                    switch (this._options)
                    {
                        case CorrectOptions.RemoveFinalizerFromType:
                            return new[] { "Comment out destructor (finalizer) of the type, override \"Dispose(bool disposing)\" method, and put the finalization snippet in the code path where \"disposing\" is False" };

                        case CorrectOptions.ModifyFinalizerCallDispose:
                            return new[] { "Modify destructor so that it calls \"Dispose(false)\" and then returns" };

                        case CorrectOptions.ModifyFinalizerCallDisposeAndBaseFinalize:
                            return new[] { "Modify finalizer so that it calls \"Dispose(False)\", calls base finalizer and then returns" };
                    }
                }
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
            IClassInfo classInfo = element as IClassInfo;
            // Static classes are never reported, and neither is a class that is not assignable to
            // System.IDisposable.
            if (classInfo != null && !classInfo.IsStatic) {
                
                if (!classInfo.IsAssignableFrom("System.IDisposable"))
                {
                    return false;
                }

                // Read once here; it picks both the base-finalizer lookup in the first case and
                // the correction option in the second.
                ProjectInfoLanguage language = classInfo.Project.Language;

                IMethodInfo finalizer = UsageRuleUtilities.GetFinalizer(classInfo);
                // A class without a finalizer has nothing to check, whatever its Dispose methods
                // look like.
                if (finalizer == null)
                {
                    return false;
                }

                // Check entire inheritance hierarchy is IDisposable, and type should not implement IDisposable
                if (!classInfo.IsImplementsInterface("System.IDisposable") && UsageRuleUtilities.CanOverrideDisposeBool(classInfo))
                {
                    // This first case needs the class to get IDisposable from its hierarchy rather
                    // than declaring it, and to be able to override Dispose(bool). C# looks for a
                    // base destructor and VB looks for a base Finalize method. Any other language
                    // skips to the second check.
                    if (language.Equals(ProjectInfoLanguage.CSharp))
                    {
                        // Get finalizer of base class
                        IMethodInfo baseFinalizer = UsageRuleUtilities.GetBaseClassDestructor(classInfo);
                        // The base finalizer must belong to a type that is itself disposable. The
                        // displayed element is this class's own finalizer rather than the class.
                        if (baseFinalizer != null && baseFinalizer.Parent.IsAssignableFrom("System.IDisposable"))
                        {
                            this._options = CorrectOptions.RemoveFinalizerFromType;
                            this.SetDisplayedElement(finalizer);
                            return true;
                        }
                    }
                    else if (language.Equals(ProjectInfoLanguage.VBNet))
                    {
                        // Get finalizer of base class
                        IMethodInfo baseFinalizer = UsageRuleUtilities.GetBaseClassFinalizeMethod(classInfo);
                        if (baseFinalizer != null && baseFinalizer.Parent.IsAssignableFrom("System.IDisposable"))
                        {
                            this._options = CorrectOptions.RemoveFinalizerFromType;
                            this.SetDisplayedElement(finalizer);
                            return true;
                        }
                    }
                }
                
                // Also reached when the first case does not match. Sealed classes are not reported
                // here, and neither is a finalizer that RuleUtilities already accepts as correct.
                if (!classInfo.IsSealed && !RuleUtilities.HasCorrectFinalizeImplementation(finalizer))
                {
                    IMethodInfo disposeBool = UsageRuleUtilities.FindDisposeBoolMethod(classInfo);
                    // With no Dispose(bool) to call, an incorrect finalizer is not reported.
                    if (disposeBool != null)
                    {
                        if (language.Equals(ProjectInfoLanguage.CSharp))
                        {
                            this._options = CorrectOptions.ModifyFinalizerCallDispose;
                        }
                        else if (language.Equals(ProjectInfoLanguage.VBNet))
                        {
                            // The VB option also calls the base finalizer, as its option text
                            // says.
                            this._options = CorrectOptions.ModifyFinalizerCallDisposeAndBaseFinalize;
                        }

                        this.SetDisplayedElement(finalizer);
                        return true;
                    }
                }
            }
		    return false;
		}

		/// <summary>
		/// Corrects the finalizer implementation of the type.
		/// </summary>
		private bool Correct_0(IClassInfo typeInfo)
		{
            // Correct passes Element cast with as, so an element that is not a class arrives here
            // as null and throws.
            if (typeInfo == null)
            {
                throw new CirCorrectException("Internal error - Type is not specified.");
            }

            if (this._options.Equals(CorrectOptions.RemoveFinalizerFromType))
            {
                IMethodInfo disposeBoolMethodInfo = UsageRuleUtilities.FindDisposeBoolMethod(typeInfo);
                // Before the finalizer is commented out, a Dispose(bool) is generated when none
                // exists. The isSealed flag is passed to the helper, and the new code goes into
                // the type's first project file.
                if (disposeBoolMethodInfo == null)
                {
                    bool isSealed = typeInfo.IsSealed;
                    ProjectInfoLanguage language = typeInfo.Project.Language;

                    string codeToInsert = TypeShouldBeDisposableHelper.GetDisposeBoolMethodCodeToInsert(typeInfo, language, isSealed);
                    if (codeToInsert != null && codeToInsert.Length > 0)
                    {
                        IProjectFileInfo[] projectFileInfos = typeInfo.GetProjectFiles();
                        if (projectFileInfos != null && projectFileInfos.Length > 0)
                        {
                            typeInfo.InsertMember(disposeBoolMethodInfo, projectFileInfos[0], codeToInsert);
                        }
                    }
                }

                // The finalizer is looked up again and commented out as a whole. This path returns
                // true even when no Dispose(bool) code could be generated or inserted.
                IMethodInfo finalizer = UsageRuleUtilities.GetFinalizer(typeInfo);
                if (finalizer != null)
                {
                    finalizer.Comment();
                }

                return true;
            }

            if (this._options.Equals(CorrectOptions.ModifyFinalizerCallDispose)
                || this._options.Equals(CorrectOptions.ModifyFinalizerCallDisposeAndBaseFinalize))
            {
                IMethodInfo finalizer = UsageRuleUtilities.GetFinalizer(typeInfo);
                
                if (finalizer != null)
                {
                    // Only the body is commented out, so the finalizer signature stays and the
                    // snippet below is appended as its new body.
                    finalizer.CommentBody();
                }
                // GetCodeToInsert returns null unless the project language is C# or VB.
                string codeToInsert = GetCodeToInsert(finalizer);
                
                // VB gets an extra trailing newline after the snippet before it is inserted.
                if (
                    finalizer.ProjectFile != null && finalizer.ProjectFile.Project != null &&
                    finalizer.ProjectFile.Project.Language.Equals(ProjectInfoLanguage.VBNet))
                    codeToInsert += Environment.NewLine;
                
                // Nothing is inserted, and false is returned, if there is no snippet or the
                // finalizer has no block.
                if (codeToInsert != null && codeToInsert.Length > 0 && finalizer.Block != null)
                {
                    finalizer.InsertCodeBlockAtEnd(codeToInsert, null);
                    return true;
                }
            }

		    // Also reached when the modify path could not insert its snippet.
		    return false;
		}

	    /// <summary>
		/// ImplementFinalizerCorrectly constructor.
		/// </summary>
		public ImplementFinalizerCorrectly()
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
			get { return "DE00005"; }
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
                    IClassInfo classInfo = this.Element as IClassInfo;
                    if (classInfo != null)
                    {
                        switch (this._options)
                        {
                            case CorrectOptions.RemoveFinalizerFromType:
                                return GetDesignRulesViolationDescription(0, classInfo.FullyQualifiedName);
                            case CorrectOptions.ModifyFinalizerCallDispose:
                                return GetDesignRulesViolationDescription(1, classInfo.FullyQualifiedName);
                            case CorrectOptions.ModifyFinalizerCallDisposeAndBaseFinalize:
                                return GetDesignRulesViolationDescription(2, classInfo.FullyQualifiedName);
                        }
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
                    IClassInfo classInfo = this.Element as IClassInfo;
                    if (classInfo != null)
                    {
                        switch (this._options)
                        {
                            case CorrectOptions.RemoveFinalizerFromType:
                                return GetDesignRulesFixDescription(0, classInfo.FullyQualifiedName);
                            case CorrectOptions.ModifyFinalizerCallDispose:
                                return GetDesignRulesFixDescription(1);
                            case CorrectOptions.ModifyFinalizerCallDisposeAndBaseFinalize:
                                return GetDesignRulesFixDescription(2);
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
			// Only index 0 is valid, matching the single option that AutoCorrectionOptions
			// returns.
			switch (correctionOptionIndex)
			{
                case 0:
                    return Correct_0(this.Element as IClassInfo);
				default:
					return false;
			}
		}

        private string GetCodeToInsert(IMethodInfo finalizerMethodInfo)
        {
            // Looks up the snippet by resource name in this assembly's Strings resources, choosing
            // the name from the project language. Two tabs are prepended to indent it inside the
            // finalizer body.
            ResourceManager manager = new ResourceManager("TalreLio.CodeItRight.Rules.Design.Resources.Strings", this.GetType().Assembly);
            if (finalizerMethodInfo.ProjectFile != null && finalizerMethodInfo.ProjectFile.Project != null)
            {
                if (finalizerMethodInfo.ProjectFile.Project.Language.Equals(ProjectInfoLanguage.CSharp))
                {
                    return "\t\t" + manager.GetString("DisposedBoolMethodCallCSharpString");
                }
                if (finalizerMethodInfo.ProjectFile.Project.Language.Equals(ProjectInfoLanguage.VBNet))
                {
                    return "\t\t" + manager.GetString("FinalizeBodyCallVBString");
                }
            }
            return null;
        }

        // The numeric values 0, 1 and 2 match the indices that ViolationDescription and
        // CorrectDescription pass for each case.
        private enum CorrectOptions
        {
            RemoveFinalizerFromType = 0,
            ModifyFinalizerCallDispose = 1,
            ModifyFinalizerCallDisposeAndBaseFinalize = 2
        }
	}
}
