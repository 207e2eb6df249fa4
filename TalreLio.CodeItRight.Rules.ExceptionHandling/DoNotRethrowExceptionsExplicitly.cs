using System;
using System.Globalization;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Utils;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;

namespace TalreLio.CodeItRight.Rules.ExceptionHandling
{
    #region Rule

    /// <summary>
    /// Rule:
    /// Do not re-throw exceptions explicitly.
    /// </summary>
    [FxCopMapping("Microsoft.Usage", "CA2200:RethrowToPreserveStackDetails")]
    [Category("TalreLio.ExceptionHandling;TalreLio.Usage")]
    [ModificationDate("11/28/2011")]   
    [Serializable]
    public class DoNotRethrowExceptionsExplicitly : TalreLioExceptionHandlingRuleBase
    {
        #region -Constants-

        private const string TITLE = "Do not re-throw exceptions explicitly";
        private const SeverityLevel SEVERITY = SeverityLevel.Information;
        private const RuleScopes SCOPES = UsageScopes;
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Statement;  

        #endregion -Constants-

        #region -Properties-
        
        #region -Overridden Properties-

        /// <summary>
        /// Gets the rule correction options.
        /// </summary>
        /// <value>The rule correction options.</value>
        public override string[] AutoCorrectionOptions
        {
            get
            {
                if (Element is IStatementInfo)
                {
                    return new string[] { "Re-throw the exception without specifying the exception explicitly" };
                }
                else
                {
                    return new string[] { };
                }
            }
        }

        #endregion -Overridden Properties-

        #endregion -Properties-

        #region -Methods-
        #region -Overridden Methods-
        /// <summary>
        /// Checks the specified element against the rule.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>
        /// 	<c>true</c> if the element violates the rule,
        /// otherwise <c>false</c>.
        /// </returns>
        /// <example>
        /// The following code demonstrates the implementation of this method:<BR />
        /// <BR />
        /// <code>
        /// public override bool Check(IElementInfo element)
        /// {
        ///     if (element is IPropertyInfo)
        ///     {
        ///         IPropertyInfo property = (IPropertyInfo)element;
        ///         if (property.ReturnType.Info.DisplayName == property.DeclaringUnit.DisplayName &amp;&amp;
        ///             property.Visibility == MemberVisibility.Public)
        ///         {
        ///             property.Name = property.DeclaringType.Name;
        ///             base.Element = property;
        ///             return true;
        ///         }
        ///     }
        ///     return false;
        /// }
        /// </code>
        /// </example>
        /// <exception cref="ArgumentNullException">
        /// Thrown when the <paramref name="element"/> is null.
        /// </exception>
        public override bool Check(IElementInfo element)
        {
            IStatement statement = null;
            // Get the IStatement to check:

            IStatementElementInfo statementElementInfoToCheck = element as IStatementElementInfo;
            if (statementElementInfoToCheck != null)
            {
                statement = statementElementInfoToCheck.Statement;
            }
            else
            {
                IStatementInfo statementInfoToCheck = element as IStatementInfo;
                if (statementInfoToCheck != null)
                {
                    statement = CodeElementFactory.GetStatement(statementInfoToCheck);
                }
            }
            
            IStatement catchStatement;
            
            // Only a throw nested at some depth under a catch statement counts; catchStatement
            // stays null for a throw outside any catch.
            if (statement == null ||
                statement.StatementType != StatementType.Throw ||
                !IsInsideCatchStatement(statement, out catchStatement))
			{
				return false; // Rule is not met
            }
			
			// Null when the catch declares no variable or its routine is not an IRoutine; the name
			// filter further down then rejects the throw.
			string variableName = GetCatchVariableName(catchStatement);
            
			ExpressionCollection expressions = statement.Expressions;
			// A bare "throw;" carries no expression, so only a throw with exactly one expression
			// is a candidate.
			if (expressions == null ||
				expressions.Count != 1)//Rethrow exception == one expression item
			{
				return false; // no explicit exceptions defined
			}
			IExpression expression = expressions[0];

			
			IExpression simpleNameExpression = null;
			// Only a plain identifier is examined, so "throw new X(ex)" and "throw
			// ex.InnerException" are never reported.
			if (UsageRuleUtilities.IsSimpleNameExpression(expression, out simpleNameExpression))
			{
				// Means a rethrow statement has only one identifier

				// Get the project case sensitiveness
				bool caseSensitive = true;
				IMember member = statement.Member;
				if (member != null &&
					member.Unit != null &&
					member.Unit.Project != null)
				{
					caseSensitive = member.Unit.Project.CaseSensitive;
				}
				// Any throw of a name other than the catch variable, for example a local exception
				// built earlier, is left alone.
				if (variableName == null ||
					(simpleNameExpression != null &&
					simpleNameExpression.Identifiers != null &&
					simpleNameExpression.Identifiers.Count == 1 &&
					simpleNameExpression.Identifiers[0] != null &&
					String.Compare(simpleNameExpression.Identifiers[0].Name,
								   variableName,
								   caseSensitive ? StringComparison.InvariantCulture : StringComparison.InvariantCultureIgnoreCase) != 0))
				{
					// Means that rethrow catch variable is not the same as catch variable	
					return false;
				}

				// Element is set before the round-trip check, so it still holds this statement
				// when Check returns false below.
				this.Element = CodeElementInfoFactory.GetStatementInfo(statement);

				// Because sometimes it's impossible to make correction of a statement
				// for example, if the statement's FileName is empty,
				// then check whether it's possible to make a correction of this element
				// the correction of other rules is made in the same manner
				IStatement statementCorrection = null;
				// Any failure while resolving the statement back counts as "cannot correct", so
				// the violation is dropped rather than reported.
				try
				{
					statementCorrection =
						CodeElementFactory.GetStatement((IStatementInfo)this.Element);
				}
				catch (Exception)
				{
				}

				// Reference equality: the statement info must resolve back to this same statement
				// object, or the correction would edit a different one.
				if (statementCorrection == null ||
					statementCorrection != statement)
				{
					// This element shouldn't be an object of this rule
					// because we fail to correct it, so return false
					return false;
				}

				return true; // Rule is met
			}

            return false;
        }
		
		/// <summary>
		/// Corrects the specified element according rule.
		/// </summary>
		/// <param name="elementInfo">Element to correct.</param>
		/// <returns>true if succeeded;otherwise false.</returns>
		private bool Correct_0(IElementInfo elementInfo)
		{
			// Non-statement elements get no correction options in AutoCorrectionOptions, and
			// Correct_0 returns false for them.
			IStatementInfo statementInfo= elementInfo as IStatementInfo;
			if (statementInfo != null)
			{
				IStatement statement = null;
				// Exception may be thrown
				try
				{
					statement = CodeElementFactory.GetStatement(statementInfo);
				}
				catch (Exception ex)
				{
					// The failure is logged, and the null check below then turns it into a
					// CirCorrectException.
					UnhandledExceptionManager.LogExceptionHandler("DoNotRethrowExceptionsExplicitly: ", ex);
					
				}
				if (statement == null)
				{
					throw new CirCorrectException("Internal error - The statement not found.");
				}
				IMember member = statement.Member;
				// Without an owning member the project language cannot be found, so no replacement
				// text can be chosen.
				if (member != null)//A member not found - Correction not possible
				{
					// The statement info is rebuilt from the resolved statement, so the
					// replacement is made at its current location.
					statementInfo = CodeElementInfoFactory.GetStatementInfo(statement);
					if (statementInfo != null)
					{
						IMemberInfo memberInfo = CodeElementInfoFactory.GetMemberInfo(member);
						String codeToInsert = GetCodeToInsert(memberInfo);
						// An empty string is inserted for a project that is neither C# nor Visual
						// Basic, yet true is still returned.
						statementInfo.ReplaceCodeBlock(codeToInsert);
						return true;
					}					
				}
			}
			return false;
		}
        #endregion -Overridden Methods-
        #endregion -Methods-

        #region -Constructors-
        /// <summary>Initializes a new instance of the <see cref="DoNotRethrowExceptionsExplicitly"/> class.</summary>
		public DoNotRethrowExceptionsExplicitly()
        {
			this.Title = TITLE;
			this.Severity = SEVERITY; 
            this.Targets = this.AvailableTargets;
            this.Scopes = SCOPES;
		}

		#endregion -Constructors-

		#region -Rule Components-

		/// <summary>
		/// The rule ID.
		/// </summary>
		public override string ID
		{
			get
			{
                return "EX00004";
			}
        }

        /// <summary>
        /// Gets the availability target list.
        /// </summary>
        /// <value>The available targets.</value>
        public override RuleTargets AvailableTargets
        {
            get
            {
                return AVAILABLE_TARGETS;
            }
        }

	    /// <summary>
        /// Gets the violation description according to the element passed to <see cref="Check"/> method.
        /// </summary>
        /// <example>
        /// <code>
        /// public override string ViolationDescription { get { return " <P>Method " +
        ///    ((IMemberInfo)DeclaringTypeInfoInspector.GetConcreteMemberInfo(Element)).DisplayName + 
        ///    "</SPAN> declares filename that. </P>"; } }
        /// </code>
        /// </example>
        public override string ViolationDescription
        {
			get
			{
                IStatementInfo statementInfo = Element as IStatementInfo;
                if (statementInfo != null)
                {
                    IMemberInfo memberInfo = statementInfo.Member;

                    if (memberInfo != null)
                    {
                        return String.Format(CultureInfo.InvariantCulture, "<P>Method <span class=\"code-fragment\">{0}</span> throws exception that is explicitly specified in the <b>throw</b> statement.</P>", memberInfo.DisplayName);
                    }
                }

                return string.Empty;
			}
        }

        /// <summary>Gets the correct description which explains how any violating element should be fixed. </summary>
        /// <remarks>This property is revalidated for any violating element before every correction, because an auto-correct algorithm may be different for found and detected violations.</remarks>
        public override string CorrectDescription
        {
            get
            {
                IStatementInfo statementInfo = Element as IStatementInfo;
                if (statementInfo != null)
                {
                    return "<P>The rule provides the following auto-correct options:<UL><LI>Re-throw the exception without specifying the exception explicitly.</UL></P>";
                }
                
                return string.Empty;
            }
        }

		/// <summary>
		/// Corrects a violating element based on a specified correction option.
		/// </summary>
		/// <param name="correctionOptionIndex">zero-based index of the correction option to be used for a correction.</param>
		/// <returns><c>true</c> if the element was corrected; otherwise <c>false</c>.</returns>		
		public override bool Correct(int correctionOptionIndex)
		{
			// The base call runs before the option dispatch, even for an index with no matching
			// case.
			base.Correct(correctionOptionIndex);
			
			switch (correctionOptionIndex)
			{
				// Index 0 is the only entry in AutoCorrectionOptions; any other index returns
				// false.
				case 0:
				{
					return this.Correct_0(this.Element);
				}
			}
			return false;
		}

		#endregion -Rule Components-
        #region Private Static
        /// <summary>Gets part of violating code that needs to be inserted instead of one declaring explicit
        /// exception.</summary>
        /// <param name="memberInfo">Member info of the owner of the statement that must be corrected.</param>
        /// <returns>String that must be inserted instead of the violating code.</returns>
		private static String GetCodeToInsert(IMemberInfo memberInfo)
		{
            IProjectFile projectFile = CodeElementFactory.GetProjectFile(memberInfo.ProjectFile);
            if (projectFile != null && projectFile.Project != null)
            {
                // The trailing space in both replacements keeps the next token apart once the code
                // block is replaced.
                ProjectLanguage language =
                    projectFile.Project.Language;
				if (language.Equals(ProjectLanguage.CSharp))
					return "throw; ";
                else if (language.Equals(ProjectLanguage.VisualBasic))
                    return "Throw ";
            }			

			return String.Empty;
		}

        private bool IsInsideCatchStatement(IStatement statement, out IStatement catchStatement)
        {
            catchStatement = null;
            
            // A catch statement is counted as inside itself, but catchStatement stays null in that
            // case.
            if (statement.StatementType == StatementType.Catch)
            {
                return true;
            }

            // The walk goes up to the outermost statement, so the nearest enclosing catch wins
            // when catches are nested.
            IStatement parentStatement = statement.Parent;
            while (parentStatement != null)
            {
                if (parentStatement.StatementType == StatementType.Catch)
                {
                    catchStatement = parentStatement;
                    return true;
                }

                parentStatement = parentStatement.Parent;
            }

            return false;
        }

		private String GetCatchVariableName(IStatement catchStatement)
		{
			if (catchStatement != null)
			{
				// The catch variable is looked up among the routine's variables by matching its
				// owning statement, since the catch statement holds no name itself.
				IRoutine routine = catchStatement.Member as IRoutine;
				if (routine != null)
				{
					VariableCollection variables = routine.Variables;
					if (variables != null)
					{
						for (int i = 0, count = variables.Count; i < count; i++)
						{
							IVariable variable = variables[i];
							if (variable != null)
							{
								// The cast assumes every routine variable is an ILocalVariable; a
								// parameter of another type would make this throw
								// InvalidCastException.
								if (variable.Statement == catchStatement)
								{
									// The first variable bound to this catch is used.
									return (variable).Name;
								}
							}
						}
					}
				}
			}

			return null;
		}
        #endregion Private Static
	}
    #endregion Rule
}
