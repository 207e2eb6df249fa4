using System;
using System.Globalization;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Rules.Usage
{
	//! Implementation of TalreLio Provide 'default:' for each 'switch' statement Rule.
	/**
	*	Human readable description: 
	*		Provide 'default:' for each 'switch' statement
	*/
	
	[Serializable]	// rule may be inherited by configurable rule

	//! Additional attributes:
	[CategoryAttribute("TalreLio.Usage")]
	[ModificationDateAttribute("03/25/2013")]

	public class ProvideDefaultForEachSwitchStatement : TalreLioUsageRuleBase
	{
		#region Constants
		//! const declaration
		private const	string				TITLE					=	@"Provide 'default:' for each 'switch' statement";
		//!< Title of the rule
		private const	SeverityLevel		SEVERITY				=	SeverityLevel.Suggestion;
		//!< Severity of the rule
		private const RuleScopes			SCOPES					=	RuleScopes.TalreLioEditionOnly;
		//!< Supported scopes of the rule
		private const RuleTargets			AVAILABLE_TARGETS		=	RuleTargets.RuleElementTypeMethod;
		//!< Rule targets
		#endregion Constants

		private IStatementInfo _switchStatementInfo	=	null;

		#region Auto Correction

		/// <summary>
		/// Gets the correction options.
		/// </summary>
		public override string[] AutoCorrectionOptions
		{
			get
			{
				if(Element != null)
				{
					IMethodInfo methodInfo			=	Element as IMethodInfo;
					if(methodInfo != null)
					{
						ProjectInfoLanguage language		=	ProjectInfoLanguage.CSharp;
						if(methodInfo.ProjectFile != null && methodInfo.ProjectFile.Project != null)
						{
							language						=	methodInfo.ProjectFile.Project.Language;
						}

						return new string[] {string.Format(CultureInfo.InvariantCulture, "Add \"{0}\" to the \"{1}\" statement", GetDefaultStatementText(language), GetSwitchStatementText(language))};
					}
				}
				return new string[]{};
			}
		}

		#endregion

		#region Checker

		/// <summary>
		/// Determines whether the specified element is matching.
		/// </summary>
		/// <param name="element">The element.</param>
		/// <returns>
		/// 	<c>true</c> if the specified element is matching; otherwise, <c>false</c>.
		/// </returns>
		public override bool Check(IElementInfo element)
		{
			// This uses a cast rather than ToMethodInfo, so only elements that are themselves
			// IMethodInfo are checked.
			IMethodInfo methodInfo				=	element as IMethodInfo;
			if(methodInfo != null)
			{
				IMethod method					=	CodeElementFactory.GetMethod(methodInfo);
				if(method != null && method.Block != null)
				{
					ProjectInfoLanguage language		=	GetLanguage(methodInfo);

					//We'll start with the code blocks below a method declaration
					StatementCollection statements		=	method.Block.Statements;

					// Only the first matching switch in the method is reported, in source order,
					// with depth-first search into nested blocks.
					IStatement statement				=	SerachForSwitchWithoutDefault(statements, language);
					if(statement != null)
					{
						// Correct_0 later uses this stored statement, so a correction applies to
						// whatever the most recent Check on this instance found.
						_switchStatementInfo			=	CodeElementInfoFactory.GetStatementInfo(statement);
						// The display is moved from the method to the offending block so the user
						// sees the statement itself.
						SetDisplayedElement(_switchStatementInfo);
						return true;
					}
				}
			}
			return false;
		}
		#endregion Checker

		#region Corrector

		/// <summary>
		/// Corrects the specified element.
		/// </summary>
		/// <param name="elementInfo">The element info.</param>
		/// <returns></returns>
		private bool Correct_0(IElementInfo elementInfo)
		{
			if (elementInfo == null)
			{
				throw new CirCorrectException("Internal error - The element not specified.");
			}

			IMethodInfo methodInfo				=	elementInfo as IMethodInfo;
			
			// If Check has not found a statement yet, nothing is inserted and the result is false.
			if (methodInfo != null && _switchStatementInfo != null)
			{
				ProjectInfoLanguage language		=	ProjectInfoLanguage.CSharp;
				if(methodInfo.ProjectFile != null && methodInfo.ProjectFile.Project != null)
				{
					language						=	methodInfo.ProjectFile.Project.Language;
				}

				// For languages other than C# and VB the text is empty, so the correction returns
				// false instead of inserting nothing.
				string codeToInsert					=	GetCodeToInsert(language);

				if(!string.IsNullOrEmpty(codeToInsert))
				{
					// The text goes at the end of the block, after the last case. In C# it ends
					// with break; so that the new section cannot fall through.
					methodInfo.InsertCodeBlockAtEnd(codeToInsert, _switchStatementInfo);
					return true;
				}
			}
			return false;
		}
		#endregion Corrector

		//! public constructor
		public ProvideDefaultForEachSwitchStatement()
		{
			Title										=	TITLE;				// required
			Severity									=	SEVERITY;			// required
			Targets										=	AvailableTargets;   // at least one target
			Scopes										=	SCOPES;				// as above
		}


		//! Establishes the checkID for a derived rule.
		/**
		* @brief Returns the ID of the current rule.
		*
		* @return ID of the current rule.
		*/
		public override string ID
		{
			get
			{	
				return "US00026";				
			}
		}

		public override RuleTargets AvailableTargets
		{
			get
			{
				return AVAILABLE_TARGETS;				
			}
		}

		public override string ViolationDescription
		{
			get
			{
				if ( Element != null )
				{
					IMethodInfo methodInfo					=	Element as IMethodInfo;
						
					if ( methodInfo != null )
					{
						ProjectInfoLanguage language		=	ProjectInfoLanguage.CSharp;
						if(methodInfo.ProjectFile != null && methodInfo.ProjectFile.Project != null)
						{
							language						=	methodInfo.ProjectFile.Project.Language;
						}

						return GetUsageRulesViolationDescription(methodInfo.DisplayName, GetDefaultStatementText(language), GetSwitchStatementText(language));
					}
				}
				return string.Empty;
			}
		}

		public override string CorrectDescription
		{
			get
			{
				if ( Element != null )
				{
					IMethodInfo methodInfo					=	Element as IMethodInfo;
						
					if ( methodInfo != null )
					{
						ProjectInfoLanguage language		=	ProjectInfoLanguage.CSharp;
						if(methodInfo.ProjectFile != null && methodInfo.ProjectFile.Project != null)
						{
							language						=	methodInfo.ProjectFile.Project.Language;
						}

						return GetUsageRulesFixDescription(GetDefaultStatementText(language), GetSwitchStatementText(language));
					}
				}
				return string.Empty;
			}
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

		#region Private Functions

		/// <summary>
		/// To retrieve the default text to insert
		/// </summary>
		/// <param name="language">language.</param>
		/// <returns></returns>
		private string GetCodeToInsert(ProjectInfoLanguage language)
		{
			// Other languages get an empty string, and the callers treat that as "cannot fix".
			string result								=	string.Empty;

			switch(language)
			{
				case ProjectInfoLanguage.CSharp:
					result								=	GetDefaultStatementText(language) + System.Environment.NewLine + @"// do the default action" + System.Environment.NewLine + @"break;";
					break;
				case ProjectInfoLanguage.VisualBasic:
					result								=	GetDefaultStatementText(language) + System.Environment.NewLine + @"' do the default action";
					break;
			}

			return result;
		}

		/// <summary>
		/// To retrieve the text to search for
		/// </summary>
		/// <param name="language">The language.</param>
		/// <returns></returns>
		private string GetSwitchStatementText(ProjectInfoLanguage language)
		{
			// This returns an empty string for unsupported languages, which leaves the option and
			// description text with an empty keyword.
			string result								=	string.Empty;

			switch(language)
			{
				case ProjectInfoLanguage.CSharp:
					result								=	@"switch";
					break;
				case ProjectInfoLanguage.VisualBasic:
					result								=	@"Select";
					break;
			}

			return result;
		}
		/// <summary>
		/// To retrieve the default text
		/// </summary>
		/// <param name="language">The language.</param>
		/// <returns></returns>
		private string GetDefaultStatementText(ProjectInfoLanguage language)
		{
			string result								=	string.Empty;

			switch(language)
			{
				case ProjectInfoLanguage.CSharp:
					result								=	@"default:";
					break;
				case ProjectInfoLanguage.VisualBasic:
					result								=	@"Case Else";
					break;
			}

			return result;
		}
		
		/// <summary>
		/// Serachs for switch without default.
		/// </summary>
		/// <param name="statements">The statements.</param>
		/// <param name="language">The language.</param>
		/// <returns></returns>
		private IStatement SerachForSwitchWithoutDefault(StatementCollection statements, ProjectInfoLanguage language)
		{
			int startingIndex					=	statements.Count;
			// The loop uses the count taken before iterating; the collection is not changed during
			// the search.
			for(int i = 0; i < startingIndex; i ++)
			{
				IStatement statement			=	statements[i];

				//Only interested in switch statements
				if(statement.StatementType == StatementType.Switch && statement.Statements != null && statement.Statements.Count > 0)
				{
					bool defaultBlockFound		=	false; 

					//For C#, we should assume that the first nested block we'll find should be the SWITCH block
					if(statement.Statements[0].StatementType == StatementType.SwitchBlock && language == ProjectInfoLanguage.CSharp)
					{
						// In C# the case sections hang under the switch block. In VB
						// they hang under the switch statement itself, which is why the
						// two calls pass different collections.
						defaultBlockFound		=	FindDefaultBlock(statement.Statements[0].Statements, language);

					}
					//For VB, we should assume that the first nested block we'll find should be the SELECT block
					else if (statement.Statements[0].StatementType == StatementType.Case && language == ProjectInfoLanguage.VisualBasic)
					{
						defaultBlockFound		=	FindDefaultBlock(statement.Statements, language);
					}

					//If we can't find inside the switch block a default, then this will visualize and select the block.
					if(!defaultBlockFound)
					{
						return statement;
					}
				}

				// Recursion also covers blocks that passed, so nested switches inside cases are
				// reached. A statement whose Statements is null is skipped here.
				IStatement inLoopStatement		=	statement.Statements != null ? SerachForSwitchWithoutDefault(statement.Statements, language) : null;
				if(inLoopStatement != null)
				{
					return inLoopStatement;
				}
			}
			return null;
		}
		/// <summary>
		/// Finds the default block.
		/// </summary>
		/// <param name="switchBlock">The switch block.</param>
		/// <param name="language">The language.</param>
		/// <returns></returns>
		private bool FindDefaultBlock(StatementCollection switchBlock, ProjectInfoLanguage language)
		{
			int startingIndex					=	switchBlock.Count;

			//We need to check from bottom-top
			for(int i = startingIndex - 1; i >= 0; i --)
			{
				IStatement statement			=	switchBlock[i];

				if(statement.Statements != null)
				{
					//For VB, we should check CASE ELSE
					if(language == ProjectInfoLanguage.VisualBasic && statement.StatementType == StatementType.Case && statement.Expressions.Count == 0)
					{
						return true;
					}
					//For C#, we should check default - a SwitchLabel without expression
					else if(language == ProjectInfoLanguage.CSharp &&
						statement.Statements != null &&
						statement.Statements.Count > 0 &&
						statement.Statements[0].StatementType == StatementType.SwitchLabel &&
						statement.Statements[0].Expressions.Count == 0)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Helper to retrive the correct parser language
		/// Due to different version check and configurable rules, can't do inheritance
		/// </summary>
		/// <returns></returns>
		private ProjectInfoLanguage GetLanguage(IMethodInfo methodInfo)
		{
			// The language falls back to C# when the method has no project file or project, the
			// same default the properties use.
			ProjectInfoLanguage language		=	ProjectInfoLanguage.CSharp;
			if(methodInfo.ProjectFile != null && methodInfo.ProjectFile.Project != null)
			{
				language						=	methodInfo.ProjectFile.Project.Language;
			}
			return language;
		}
		#endregion
	}
}
