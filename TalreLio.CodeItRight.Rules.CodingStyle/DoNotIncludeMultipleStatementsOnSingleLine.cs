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
	/// This rules makes sure that there are no multiple statements on a single line.
	/// Example:
	/// 
	/// int i = 4; i = i + 2;
	/// </summary>
	[CategoryAttribute ("TalreLio.CodingStyle")]
	[ModificationDate("12/16/2009")]
	[global::System.Serializable]
	public class DoNotIncludeMultipleStatementsOnSingleLine : TalreLioCodingStyleRuleBase
	{
		#region Constants

		private const string TITLE = "Do not include multiple statements on a single line";
		private const SeverityLevel SEVERITY = SeverityLevel.Low;
		private const RuleScopes SCOPES = RuleScopes.CSharp | RuleScopes.VisualBasic;
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.IElementInfo;

		#endregion

        #region Properties

		public override string[] AutoCorrectionOptions
		{
			get
			{
				IStatementInfo statementInfo = Element as IStatementInfo;

				if (statementInfo != null)
				{
					return new string[] { "Split statements into multiple lines" };
				}
				
				return new string[0];
			}
		}

        #endregion

        #region methods

        /// <summary>
        /// Except for the search, this check is the same as in the single-line-if rule, including
        /// the anonymous-method and ASP.NET exclusions and the round-trip test on Element.
        /// </summary>
        public override bool Check(IElementInfo element)
		{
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
					// anonymous methods can handle multiple statements properly
					if (method is CodeObjectEnums.IAnonymousMethod)
					{
						return false;
					}

					statement = SearchForTwoStatementsOnSingleLine(statement);

					if (statement != null)
					{
						// check for embedded code
						if (IsAspNetEmbeddedCode(CodeElementInfoFactory.GetMethodInfo(method)))
						{
							return false;
						}

						Element = CodeElementInfoFactory.GetStatementInfo(statement);

						CodeObjectEnums.IStatement statement2 = null;

						try
						{
							statement2 = CodeElementFactory.GetStatement(Element as IStatementInfo);
						}
						catch(Exception){}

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
		/// Moves the statement onto a new line.
		/// </summary>
		/// <param name="elementInfo">The element to be corrected.</param>
		/// <returns>True if the statement was corrected, false otherwise.</returns>
		private bool Correct_0(IElementInfo elementInfo)
		{
			IStatementInfo statementInfo = Element as IStatementInfo;

			if (statementInfo != null)
			{
				IMethodInfo methodInfo = statementInfo.Member as IMethodInfo;
				CodeObjectEnums.IStatement statement = null;

				try
				{
					statement = CodeElementFactory.GetStatement(statementInfo);
				}
				catch (Exception ex)
				{
					UnhandledExceptionManager.LogExceptionHandler("DoNotIncludeMultipleStatementsOnSingleLine: ", ex);
				}

				if (statement == null)
				{
					throw new CirCorrectException("Internal error - The statement not found.");
				}

				statement = SearchForTwoStatementsOnSingleLine(statement);

				if (statement != null && methodInfo != null)
				{
					string newLine = Environment.NewLine;
					CodeObjectEnums.IRegion region = statement.Region;

					// Only a newline is inserted before the statement, so the statement starts its
					// own line at column 1, with any indentation left to the editor.
					methodInfo.InsertCodeBlockAt(newLine, region.StartLine, region.StartColumn);
					return true;
				}
			}

			return false;
		}

		public override bool Correct(int correctionOptionIndex)
		{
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

				if (ReservedKeywords.IsAspExtension(fileExtension) && methodInfo.IsConstructor)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Searches the statement passed in for two statements on a single line.
		/// </summary>
		/// <param name="statement">The statement to search in.</param>
		/// <returns>The two statements on a single line if found, null otherwise.</returns>
		private static CodeObjectEnums.IStatement SearchForTwoStatementsOnSingleLine(CodeObjectEnums.IStatement statement)
		{
			CodeObjectEnums.StatementCollection statements = GetStatements(statement);

			if (statements != null)
			{
				// Index 0 has no previous sibling to share a line with, so the first statement is
				// never reported.
				int index = statements.IndexOf(statement);

				if (index > 0)
				{
					bool check = true;

					// yield return, yield break
					// return
					// a case statement followed by a break statement usually
					// else rules
					// "CS00002": An empty block.
					if (statement.StatementType == CodeObjectEnums.StatementType.Yield ||
						statement.StatementType == CodeObjectEnums.StatementType.Return ||
						statement.StatementType == CodeObjectEnums.StatementType.Break ||
						(statement.Parent != null && statement.Parent.StatementType == CodeObjectEnums.StatementType.Else)||
						(statement.StatementType == CodeObjectEnums.StatementType.Scope && statement.Region != null
							&& statement.Region.StartLine == statement.Region.EndLine && (statement.Region.EndColumn - statement.Region.StartColumn) == 1))
					{
						check = false;
					}

					// find one issue per line
					if (check && statement.Region != null && statements[index - 1].Region != null &&
						statement.Region.StartLine == statements[index - 1].Region.EndLine)
					{
						return statement;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// This method gets the statement collection of the specified statement.
		/// </summary>
		/// <param name="statement">The specified statement.</param>
		/// <returns>The statement collection of the specified statement, if any.</returns>
		private static CodeObjectEnums.StatementCollection GetStatements(CodeObjectEnums.IStatement statement)
		{
			// Statements at the top of a method have no parent, so their siblings come from the
			// method block.
			if (statement.Parent != null)
			{
				return statement.Parent.Statements;
			}
			else
			{
				CodeObjectEnums.IMethod method = statement.Member as CodeObjectEnums.IMethod;

				if (method != null && method.Block != null)
				{
					return method.Block.Statements;
				}
			}

			return null;
		}

		public DoNotIncludeMultipleStatementsOnSingleLine()
		{
			Title = TITLE;
			Severity = SEVERITY;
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
				return "CS00001";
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
