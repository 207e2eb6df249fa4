/*
 * Flags an async method when a return that contains an await comes before any standalone await
 * statement, reading the body statement by statement in order. Check gets the method body through
 * CodeElementFactory and passes each top-level statement to CheckStatementForAwaitReturn. That
 * method recurses into nested statements and uses SearchForAwait to look inside a return's
 * expressions. The awaitFound output lets the first await seen end the whole scan. Correction is
 * never performed.
 */
using System;
using System.Globalization;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeObjectModel;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Rules.Async
{
	[CategoryAttribute("TalreLio.Async;TalreLio.Performance")]
	[ModificationDateAttribute("02/13/2013")]
	[Serializable]
    public class TransformSimpleAsyncMethodToNonAsync : TalreLioAsyncRuleBase
	{
		private const string TITLE = "Transform simple async method to non-async";
		private const SeverityLevel SEVERITY = SeverityLevel.Warning;
		private const RuleScopes SCOPES = (RuleScopes.Commands | RuleScopes.IDE2012_2013_2015 | RuleScopes.IDE2010 |
			  RuleScopes.Premium | RuleScopes.Professional | RuleScopes.Enterprise | RuleScopes.EnterprisePlus);
		private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Method;

		public override string[] AutoCorrectionOptions
		{
			get
			{
				return this.Element is IMethodInfo ? new string[] { string.Format(CultureInfo.InvariantCulture, "Return <expr> and make {0} method non-async", ((IMethodInfo)this.Element).DisplayName) } : new string[0];
			}
		}

		public override bool SkipOnCheckAll
		{
			get
			{
				return true;
			}
		}

		public override bool CanCorrect
		{
			get
			{
				return false;
			}
			set
			{
				_canCorrect = value;
			}
		}

		public override bool Check(IElementInfo element)
		{
			#region Version check
			// Only the four listed version strings enable the rule; with any other value the
			// method is never flagged.
			if(Core.Constants.Version != "11.0"
				&& Core.Constants.Version != "12.0"
				&& Core.Constants.Version != "14.0"
				&& Core.Constants.Version != "15.0")
				return false;
			#endregion

			var method = element as IMethodInfo;

			if (method != null && method.IsAsync)
			{
				var mthd = CodeElementFactory.GetMethod(method);
				
				// With no code model for the method there is nothing to inspect, so there is no
				// violation.
				if (mthd == null)
					return false;

				if (mthd.Block != null && mthd.Block.Statements != null)
				{
					int stmtCount = mthd.Block.Statements.Count;
					bool awaitFound = false;

					// If "return await LoadAsync();" is the first statement, the loop stops with a
					// violation; for "await SaveAsync(); return await LoadAsync();" the first
					// statement sets awaitFound and the method is not flagged.
					for (int j = 0; j < stmtCount; j++)
					{
						var result = this.CheckStatementForAwaitReturn(mthd.Block.Statements[j], out awaitFound);

						if (result)
						{
							this._canCorrect = false;
						    return true;
						}
						
						if (awaitFound)
							return false;
					}
				}
			}

			return false;
		}

		public TransformSimpleAsyncMethodToNonAsync() : base()
		{
			this.Title = TransformSimpleAsyncMethodToNonAsync.TITLE;
			this.Severity = TransformSimpleAsyncMethodToNonAsync.SEVERITY;
			this.Targets = this.AvailableTargets;
			this.Scopes = TransformSimpleAsyncMethodToNonAsync.SCOPES;
		}

		public override string ID {
			get { return "AS00008"; }
		}

		public override RuleTargets AvailableTargets {
			get { return TransformSimpleAsyncMethodToNonAsync.AVAILABLE_TARGETS; }
		}

		public override string ViolationDescription
		{
			get
			{
				return this.Element is IMethodInfo ? this.GetAsyncRulesViolationDescription(((IMethodInfo)this.Element).Name) : string.Empty;
			}
		}
		
		public override string CorrectDescription
		{
			get
			{
				return this.Element is IMethodInfo ? this.GetAsyncRulesFixDescription(((IMethodInfo)this.Element).DisplayName) : string.Empty;
			}
		}

		public override bool Correct(int correctionOptionIndex)
        {
            return false;
        }

		/// <summary>
		/// Depth-first search: an await statement ends the search negatively; a return containing
		/// an await is a hit. Other statements recurse into their children, stopping at the first
		/// child in which an await is found.
		/// </summary>
		private bool CheckStatementForAwaitReturn(IStatement statement, out bool awaitFound)
		{
			// Cleared first so that a statement with neither an await nor a return reports
			// neither.
			awaitFound = false;
			
			if (statement.StatementType == StatementType.Await)
			{
				awaitFound = true;
				return false;
			}
			else if (statement.StatementType == StatementType.Return)
			{
				// A return without an await is not a hit and leaves awaitFound false, so the
				// caller's scan continues past it.
				awaitFound = this.SearchForAwait(statement.Expressions);
				return awaitFound;
			}
			else
			{
				// Any other statement type is treated as a container; one with no child statements
				// gives no hit and no await.
				int count = statement.Statements.Count;

				for (int i = 0; i < count; i++)
				{
					if (this.CheckStatementForAwaitReturn(statement.Statements[i], out awaitFound))
						return true;

					if (awaitFound)
						return false;
				}
			}

			return false;
		}

		private bool SearchForAwait(ExpressionCollection expressions)
		{
			for (int i = expressions.Count, j = 0; j < i; j++)
			{
				var uExpr = expressions[j];
				
				// Each expression is tested with FindByType and then its inner expressions are
				// searched recursively, so an await at any depth counts; the first one found ends
				// the search.
				if (uExpr.FindByType(ExpressionType.Await) != null)
					return true;
				
				if (this.SearchForAwait(uExpr.InnerExpressions))
					return true;
			}
			
			return false;
		}
	}
}
