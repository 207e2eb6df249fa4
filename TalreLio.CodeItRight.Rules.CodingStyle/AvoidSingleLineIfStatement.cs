using System;
using System.IO;

using CodeObjectEnums = TalreLio.CodeObjectModel.Reflection;

using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeItRight.Sdk.Utils;

using TalreLio.Core.ExceptionHandling;

namespace TalreLio.CodeItRight.Rules.CodingStyle
{
    /// <summary>
	/// This rule makes sure that there is no single line if statement.
	/// </summary>
	[CategoryAttribute ("TalreLio.CodingStyle")]
    [ModificationDate("12/16/2009")]
    [global::System.Serializable]
	public class AvoidSingleLineIfStatement : TalreLioCodingStyleRuleBase
	{
		#region Constants

		private const string TITLE = "Avoid single line If statement";
		private const SeverityLevel SEVERITY = SeverityLevel.Low;
		private const RuleScopes SCOPES = RuleScopes.CSharp | RuleScopes.VisualBasic;
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.IElementInfo;

		#endregion

        #region Properties

		/// <summary>
		/// An option is offered only once Check has set Element to a statement; Correct relies on
		/// the index 0 matching this single entry.
		/// </summary>
		public override string[] AutoCorrectionOptions
		{
			get
			{
				IStatementInfo statementInfo = Element as IStatementInfo;

				if (statementInfo != null)
				{
					return new string[] { "Split \"If\" block into a multiline statement" };
				}
				
				return new string[0];
			}
		}

        #endregion

        #region methods

        public override bool Check(IElementInfo element)
		{
			// The statement can come from either of two wrappers; any other element kind leaves it
			// null and the check fails.
			CodeObjectEnums.IStatement statement = null;

			IStatementElementInfo statementElementInfo = element as IStatementElementInfo;

			if (statementElementInfo != null)
			{
				statement = statementElementInfo.Statement;
			}
			else
			{
				IStatementInfo statementInfo = element as IStatementInfo;

				if (statementInfo != null)
				{
					statement = CodeElementFactory.GetStatement(statementInfo);
				}
			}

			if (statement != null)
			{
				CodeObjectEnums.IMethod method = statement.Member as CodeObjectEnums.IMethod;

				if (method != null)
				{
					// anonymous methods can handle single line if
					if (method is CodeObjectEnums.IAnonymousMethod)
					{
						return false;
					}

					// From here on the statement is the found if/else, or null when the shape does
					// not match.
					statement = SearchForSingleLineIfStatement(statement);

					if (statement != null)
					{
						// check for embedded code
						if (IsAspNetEmbeddedCode(CodeElementInfoFactory.GetMethodInfo(method)))
						{
							return false;
						}

						// Element is replaced with the offending statement so that Correct and the
						// description properties later work on it instead of the element passed
						// in.
						Element = CodeElementInfoFactory.GetStatementInfo(statement);

						CodeObjectEnums.IStatement statement2 = null;

						try
						{
							statement2 = CodeElementFactory.GetStatement(Element as IStatementInfo);
						}
						catch(Exception){}

						// The statement is resolved again from the new Element, and a violation
						// counts only if this resolves to the same statement object, so Correct_0
						// can locate it later.
						if (statement2 == null || (statement2 != statement))
						{
							return false;
						}

						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Splits the single line if statement into a multiline statement.
		/// </summary>
		/// <param name="elementInfo">The element to be corrected.</param>
		/// <returns>True if the statement was corrected, false otherwise.</returns>
		private bool Correct_0(IElementInfo elementInfo)
		{
			IStatementInfo statementInfo = Element as IStatementInfo;

			if (statementInfo != null)
			{
				CodeObjectEnums.IStatement statement = null;

				try
				{
					statement = CodeElementFactory.GetStatement(statementInfo);
				}
				catch (Exception ex)
				{
					UnhandledExceptionManager.LogExceptionHandler("AvoidSingleLineIfStatement: ", ex);
				}

				if (statement == null)
				{
					// Correction cannot go on without the statement, so a lookup failure is logged
					// and then reported as a correction error.
					throw new CirCorrectException("Internal error - The statement not found.");
				}

				statement = SearchForSingleLineIfStatement(statement);

				if (statement != null)
				{
					// This assumes the member is a method, which Check made sure of before setting
					// Element.
					IMethodInfo methodInfo = statementInfo.Member as IMethodInfo;
					// C# is the default when the project or its language is unknown.
					ProjectInfoLanguage language = ProjectInfoLanguage.CSharp;

					if (methodInfo.ProjectFile != null && methodInfo.ProjectFile.Project != null)
					{
						language = methodInfo.ProjectFile.Project.Language;
					}

					// Languages other than C# and Visual Basic get neither braces nor End If, only
					// the leading newline.
					string blockEnd = string.Empty;

					if (language == ProjectInfoLanguage.CSharp)
					{
						// C# wraps the inner statements in braces on their own lines; Visual Basic
						// closes with End If instead.
						blockEnd = blockEnd + Environment.NewLine + "}" + Environment.NewLine;
					}
					else if (language == ProjectInfoLanguage.VisualBasic)
					{
						blockEnd = blockEnd + Environment.NewLine + "End If";
					}

					string blockStart = Environment.NewLine;

					if (language == ProjectInfoLanguage.CSharp)
					{
						blockStart = blockStart + "{" + Environment.NewLine;
					}

					CodeObjectEnums.IRegion region = GetIfBlockRegion(statement);

					if (region != null)
					{
						string blockText = GetIfBlockText(statement, region);

						if (blockText != null)
						{
							// Only the region of the inner statements is replaced; the condition
							// stays put and the block text is moved to new lines after it.
							methodInfo.ReplaceCodeBlock(region, blockStart + blockText + blockEnd);
							return true;
						}
					}
				}
			}

			return false;
		}

		public override bool Correct(int correctionOptionIndex)
		{
			// The base class is called first for any option index, even one that is rejected
			// below.
			base.Correct(correctionOptionIndex);

			switch(correctionOptionIndex)
			{
				case 0:
					return Correct_0(Element);
				default:
					return false;
			}
		}

		/// <summary>
		/// Determines whether the method passed in is ASP.NET embedded code.
		/// </summary>
		/// <param name="methodInfo">The method to be checked.</param>
		/// <returns>True if the method is ASP.NET embedded code, false otherwise.</returns>
		private static bool IsAspNetEmbeddedCode(IMethodInfo methodInfo)
		{
			if (methodInfo != null && methodInfo.ProjectFile != null)
			{
				string fileExtension = Path.GetExtension(methodInfo.ProjectFile.FullName);

				// Only constructors in files with an ASP extension count as embedded code, so
				// other methods in such files are still checked.
				if (ReservedKeywords.IsAspExtension(fileExtension) && methodInfo.IsConstructor)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Searches the statement passed in for a single line if statement.
		/// </summary>
		/// <param name="statement">The statement to search in.</param>
		/// <returns>The single line if statement if found, null otherwise.</returns>
		protected static CodeObjectEnums.IStatement SearchForSingleLineIfStatement(CodeObjectEnums.IStatement statement)
		{
			// The Statements[0] access below relies on this check having found exactly one inner
			// statement.
			if (IsSingleLineIfStatement(statement))
			{
				CodeObjectEnums.IRegion conditionRegion = null;

				if (statement.Region != null)
				{
					conditionRegion = statement.Region.Clone();

					// Bug##8300: in case of IElse block, clone region (it contains the } as in "} else") and
					// change region index to cover only the else statement, since bock can be "} else if"
					if (statement.StatementType == CodeObjectEnums.StatementType.Else
						&& conditionRegion.EndColumn == 1)
					{
						// An else region that ends at column 1 has run onto the next line, so its
						// end line is moved back one to keep only the "} else" line.
						conditionRegion.EndLine -= 1;
					}
				}

				CodeObjectEnums.IStatement innerStatement = statement.Statements[0];

				// With a single condition expression, the end of the condition is used instead of
				// the whole statement region, so an if whose body starts on the condition's line
				// is matched.
				if (statement.Expressions != null && statement.Expressions.Count == 1)
				{
					conditionRegion = statement.Expressions[0].Region;
				}

				// A single-line if means the condition ends on the same line where the inner
				// statement starts.
				if (conditionRegion != null && innerStatement.Region != null &&
					conditionRegion.EndLine == innerStatement.Region.StartLine)
				{
					return statement;
				}
			}
			
			return null;
		}

		/// <summary>
		/// This method gets the text string of the specified if-block, if there is one.
		/// </summary>
		/// <param name="statement">The specified statement whose if-block should be got.</param>
		/// <param name="region">The region of the if block</param>
		/// <returns>The text string of the specified if-block.</returns>
		protected static string GetIfBlockText(CodeObjectEnums.IStatement statement, CodeObjectEnums.IRegion region)
		{
			if (region != null && statement.Member != null)
			{
				string cachedText = FileUtilityServiceProxy.GetProjectFileRegionContent(statement.Member.ProjectFile, region);

				if (cachedText != null)
				{
					return cachedText;
				}
			}

			return null;
		}

		/// <summary>
		/// This method gets the region of the if-block of the specified statement.
		/// </summary>
		/// <param name="statement">The specified statement whose if-block should be got.</param>
		/// <returns>The region covering the inner statements of the if-block of the specified statement.</returns>
		protected static CodeObjectEnums.IRegion GetIfBlockRegion(CodeObjectEnums.IStatement statement)
		{
			// The region runs from the start of the first inner statement to the end of the last
			// one.
			if (statement != null && statement.Statements != null && statement.Statements.Count > 0)
			{
				CodeObjectEnums.IRegion region = null;

				if (statement.Statements[0].Region != null)
				{
					region = statement.Statements[0].Region.Clone();
				}

				if (statement.Statements[statement.Statements.Count - 1].Region != null)
				{
					// The end is taken from the last inner statement, e.g. statements on lines 5
					// and 7 give a region from 5 to 7.
					region.EndLine = statement.Statements[statement.Statements.Count - 1].Region.EndLine;
					region.EndColumn = statement.Statements[statement.Statements.Count - 1].Region.EndColumn;
					region.EndOffset = statement.Statements[statement.Statements.Count - 1].Region.EndOffset;
				}

				return region;
			}

			return null;
		}

		/// <summary>
		/// This method tests whether the specified statement is a single line if statement.
		/// </summary>
		/// <param name="statement">The specified statement to be tested.</param>
		/// <returns>
		/// True if the specified statement is a single line if statement,
		/// false otherwise.
		/// </returns>
		protected static bool IsSingleLineIfStatement(CodeObjectEnums.IStatement statement)
		{
			// An else with exactly one inner statement always counts, even when the else and its
			// body sit on different lines; SearchForSingleLineIfStatement then checks the lines.
			if (statement.StatementType == CodeObjectEnums.StatementType.Else && statement.Statements != null && statement.Statements.Count == 1)
			{
				return true;
			}
			else if (statement.StatementType == CodeObjectEnums.StatementType.IfThen && statement.Statements != null && statement.Statements.Count == 1)
			{
				// An if whose only child is a non-empty braced scope is already a block and is not
				// reported.
				if (statement.Statements[0].StatementType == CodeObjectEnums.StatementType.Scope &&
					statement.Statements[0].Statements != null && statement.Statements[0].Statements.Count > 0)
				{
					return false;
				}
				else
				{
					return true;
				}
			}

			return false;
		}

		public AvoidSingleLineIfStatement()
		{
			Title = TITLE;
			Severity = SEVERITY;
			// Targets is read through the virtual property, so an override in a subclass takes
			// effect here.
			Targets = AvailableTargets;
			Scopes = SCOPES;
		}

		#endregion

        #region Rule

		/// <summary>
		/// Rule ID
		/// <seealso cref="TalreLio.CodeItRight.Sdk.Rules.IRule.ID"/>
		/// </summary>
		public override string ID
		{
			get 
			{
				return "CS00002";
			}
		}

		/// <summary>
		/// This method gets the available rule targets enumeration value.
		/// </summary>
		public override RuleTargets AvailableTargets
		{
			get
			{
				return AVAILABLE_TARGETS;
			}
		}

		/// <summary>
		/// This method gets the violation description string for current rule.
		/// </summary>
		public override string ViolationDescription
		{
			get 
			{
				IStatementInfo statementInfo = Element as IStatementInfo;

				if (statementInfo != null)
				{
					IMethodInfo methodInfo = statementInfo.Member as IMethodInfo;

					if (methodInfo != null)
					{
						return GetCodingStyleRulesViolationDescription(methodInfo.DisplayName);
					}
				}

				return string.Empty;
			}
		}

        public override string CorrectDescription
        {
			get
			{
				IStatementInfo statementInfo = Element as IStatementInfo;

				if (statementInfo != null)
				{
					return GetCodingStyleRulesFixDescription();
				}

				return string.Empty;
            }
		}


        #endregion Rule
	}
}
