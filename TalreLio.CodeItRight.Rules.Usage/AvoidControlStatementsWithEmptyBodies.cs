using System;
using System.Linq;
using System.IO;
using System.Globalization;

using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Utils;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Rules.Usage
{
	/// <description>
	/// An empty body 'If', 'Switch', 'While', 'For' or 'Do' statement is confusing to a reader 
	/// and most likely dead code.Strongly consider rewriting as the inverse expression 
	/// or removing the statement.
	/// </description>
	/// <example>
	/// If there are empty expressions/statements: 
	/// If (a <> b)
	/// {
	/// }
	/// Else
	/// {
	/// 	C();
	/// }
	/// </example>
	/// <fix>
	/// On dialog 'Required Actions' press 'Comment out' button or right click
	/// the According to an option in the context menu code block, and comment it.
	/// </fix>
	[Serializable]
	[ModificationDate("03/29/2013")]
	[Category("TalreLio.Usage")]
	public class AvoidControlStatementsWithEmptyBodies : TalreLioUsageRuleBase
	{
		#region Rule Fields

		private const string TITLE = "Avoid control statements with empty bodies";
		private const SeverityLevel SEVERITY = SeverityLevel.Warning;
		private const RuleScopes SCOPES = RuleScopes.Method
										 | RuleScopes.Accessor
										 | RuleScopes.Lambda
										 | RuleScopes.AnonymousMethod
										 | RuleScopes.AnonymousDelegateMethod
										 | RuleScopes.AnonymousBlockMethod;

		private const RuleTargets AVAILABLE_TARGETS = RuleTargets.MethodDeclaration;

		#endregion

		#region Private Members

		/// <summary>
		/// Set by whichever processor ran last; the option text and descriptions read it, so they
		/// reflect the most recent Check, not a fixed value.
		/// </summary>
		private string _statementTypeName;

		/// <summary>
		/// Remembers the flagged statement between Check and Correct_0; Correct_0 comments out this
		/// statement, not the method.
		/// </summary>
		private IStatementInfo _statementInfo;

		private delegate IStatement IsEmptyProcessorDelegate(IStatement currentStatement);

		#endregion

		#region IRule Members

		public override string[] AutoCorrectionOptions
		{
			get
			{
				if (Element != null)
				{
					IMethodInfo method = Element as IMethodInfo;
					if (method != null)
					{
						// Uses the statement name captured by the last Check, so reading this
						// before any Check gives an empty name in the text.
						return new string[] { String.Format(CultureInfo.InvariantCulture, "Comment out \"{0}\" empty statement", _statementTypeName) };
					}
				}

				return new string[0];
			}
		}

		/// <summary>
		/// Check for violation to rule
		/// </summary>
		/// <param name="element">Element to check for rule violation</param>
		/// <returns>true if the rule is violated; otherwise false</returns>
		public override bool Check(IElementInfo element)
		{
			IMethodInfo methodInfo = element as IMethodInfo;

			if (methodInfo != null)
			{
				if (methodInfo.Block != null)
				{
					IProjectFileInfo projectFile = methodInfo.ProjectFile;
					if (projectFile != null)
					{
						// ASP.NET and XAML files are skipped because their method bodies live in
						// markup, which this rule does not edit.
						if (ReservedKeywords.IsAspExtension(Path.GetExtension(projectFile.FullName)))
						{
							return false;
						}

						if (ReservedKeywords.IsXamlExtension(Path.GetExtension(projectFile.FullName)))
						{
							return false;
						}
					}

					IMethod method = CodeElementFactory.GetMethod(methodInfo);
					if (method != null)
					{
						ProjectInfoLanguage language = GetLanguage(methodInfo);
						// Only top-level statements of the method body are scanned; a control
						// statement nested inside another is never reached.
						StatementCollection statements = method.Block.Statements;
						if (statements != null)
						{
							int count = statements.Count;
							for (int i = 0; i < count; i++)
							{
								IStatement statement = statements[i];
								if (IsControlStatement(statement))
								{
									// Stops at the first empty statement found, so a method with
									// several empty statements is reported once per check.
									IStatement ret = IsEmptyOrEmbeddedOnly(statement, language);
									if (ret != null)
									{
										_statementInfo = CodeElementInfoFactory.GetStatementInfo(ret);
										SetDisplayedElement(_statementInfo);
										return true;
									}
								}
							}
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Correct the violation to rule
		/// </summary>
		/// <param name="elementInfo">Element info for </param>
		/// <returns>true if the correction was successful otherwise false</returns>
		private bool Correct_0(IElementInfo elementInfo)
		{
			if (elementInfo == null)
			{
				// A null element means the framework called Correct without a checked element,
				// which is treated as an internal error.
				throw new CirCorrectException("Internal error - The element not specified.");
			}

			IMethodInfo methodInfo = elementInfo as IMethodInfo;
			if (methodInfo != null)
			{
				// Null when Check has not flagged anything on this instance, in which case nothing
				// is commented and false is returned.
				if (_statementInfo != null)
				{
					// comment out statement
					_statementInfo.Comment();

					// workaround for Code model reload after context menu operation
					SetDisplayedElement(methodInfo);

					return true;
				}
			}

			return false;
		}

		#endregion

		#region Rule Members

		/// <summary>
		/// Creates a new rule instance
		/// </summary>
		public AvoidControlStatementsWithEmptyBodies()
		{
			Title = TITLE;
			Severity = SEVERITY;
			Targets = AvailableTargets;
			Scopes = SCOPES;
		}

		/// <summary>
		/// Unique rule identifier. Recommend GUID.
		/// </summary>
		public override string ID
		{
			get { return "US00025"; }
		}

		public override RuleTargets AvailableTargets
		{
			get { return AVAILABLE_TARGETS; }
		}

		/// <summary>
		/// Gets the violation description.
		/// </summary>
		/// <value>The violation description.</value>
		public override string ViolationDescription
		{
			get
			{
				if (Element != null)
				{
					IMethodInfo method = Element as IMethodInfo;
					if (method != null)
					{
						return GetUsageRulesViolationDescription(method.DisplayName, _statementTypeName);
					}
				}

				return String.Empty;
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
				if (Element != null)
				{
					IMethodInfo method = Element as IMethodInfo;
					if (method != null)
					{
						return GetUsageRulesFixDescription(_statementTypeName);
					}
				}

				return String.Empty;
			}
		}

		/// <summary>
		/// Corrects the violation
		/// </summary>
		/// <returns></returns>
		public override bool Correct(int correctionOptionIndex)
		{
			// The base call runs first so its bookkeeping happens before the statement text is
			// altered.
			base.Correct(correctionOptionIndex);

			switch (correctionOptionIndex)
			{
				case 0:
					return Correct_0(Element);
				default:
					break;
			}

			return false;
		}

		#endregion

		#region Private Methods

		private bool IsControlStatement(IStatement statementInfo)
		{
			// Else is not listed; an empty else is reached only through its parent If in
			// IfElseProcessor.
			StatementType[] codeStatementTypes = new StatementType[]
													{
														StatementType.If, 
														StatementType.Switch, 
														StatementType.While, 
														StatementType.Do, 
														StatementType.For, 
													};

			foreach (StatementType codeStatementType in codeStatementTypes)
			{
				if (statementInfo.StatementType == codeStatementType)
				{
					return true;
				}
			}

			return false;
		}

		private IStatement IsEmptyOrEmbeddedOnly(IStatement statement, ProjectInfoLanguage language)
		{
			switch (statement.StatementType)
			{
				case StatementType.If:
					return IfElseProcessor(statement);
				case StatementType.Switch:
					return SwitchProcessor(statement, language);
				case StatementType.While:
					return WhileProcessor(statement);
				case StatementType.For:
					return ForProcessor(statement, language);
				case StatementType.Do:
					return DoProcessor(statement);
				default:
					break;
			}

			return null;
		}

		private bool IsEmpty(IStatement statement)
		{
			if (statement == null)
			{
				return true;
			}

			// A block with no statements counts as empty, for example "{ }".
			if (statement.StatementType == StatementType.Block && statement.Statements.Count == 0)
			{
				return true;
			}

			// A single nested empty block also counts as empty, so "{ { } }" is flagged just like
			// "{ }"; recursion handles any depth.
			if (statement.Statements.Count == 1 &&
				statement.Statements[0].StatementType == StatementType.Block &&
				IsEmpty(statement.Statements[0]))
			{
				return true;
			}

			return false;
		}

		private IStatement IfElseProcessor(IStatement statement)
		{
			if (statement.Statements != null)
			{
				// An If with an Else carries exactly two children: the then-part at index 0 and
				// the Else at index 1.
				bool isIfElse = statement.Statements.Count == 2 && statement.Statements[1].StatementType == StatementType.Else;
				// If the else-part holds statements and the then-part is not empty, the whole If
				// is left alone.
				if (isIfElse && statement.Statements[1].Statements.Count > 0 && !IsEmpty(statement.Statements[0]))
				{
					return null;
				}

				if (IsEmpty(statement.Statements[0]))
				{
					_statementTypeName = "If";
					return statement;
				}
				else if (isIfElse && IsEmpty(statement.Statements[1]))
				{
					_statementTypeName = "Else";
					// Returns the Else node itself, so only the else-part is commented out and the
					// If is left in place.
					return statement.Statements[1];
				}
			}

			return null;
		}

		private IStatement SwitchProcessor(IStatement statement, ProjectInfoLanguage language)
		{
			_statementTypeName = "Switch";

			// VisualBasic implements the Switch statement in the Select statement context from .NET 2.0
			if (language == ProjectInfoLanguage.CS)
			{
				// case element - block statement - switch
				if (statement.Statements.Count == 1 && statement.Statements[0].StatementType == StatementType.Case && IsEmpty(statement.Statements[0]))
				{
					return statement;
				}
			}
			else if (language == ProjectInfoLanguage.VB)
			{
				// In VB an empty Select shows up as a statement with no children at all.
				if (statement.Statements.Count == 0)
				{
					return statement;
				}
			}

			return null;
		}

		private IStatement WhileProcessor(IStatement statement)
		{
			_statementTypeName = "While";
			if (!IsEmpty(statement))
			{
				return null;
			}
			return statement;
		}

		private IStatement ForProcessor(IStatement statement, ProjectInfoLanguage language)
		{
			_statementTypeName = "For";

			// VisualBasic implements the For statement as a block statement 
			if (language == ProjectInfoLanguage.VB &&
						statement.Statements != null &&
						statement.Statements.Count == 1 && statement.Statements[0].StatementType == StatementType.VariableDeclaration)
			{
				return statement;
			}
			else if (!IsEmpty(statement))
			{
				return null;
			}

			return statement;
		}

		private IStatement DoProcessor(IStatement statement)
		{
			_statementTypeName = "Do";
			if (!IsEmpty(statement))
			{
				return null;
			}
			return statement;
		}

		private ProjectInfoLanguage GetLanguage(IMethodInfo methodInfo)
		{
			// Defaults to C# when the project file or project is missing, which sends Switch and
			// For through the C# checks.
			ProjectInfoLanguage language = ProjectInfoLanguage.CS;
			if (methodInfo.ProjectFile != null && methodInfo.ProjectFile.Project != null)
			{
				language = methodInfo.ProjectFile.Project.Language;
			}

			return language;
		}

		#endregion
	}
}
