/*
 * Runs StyleCop on one project file and turns the reported violations into rules for a line range.
 * Run passes the file text, file name and project name to the violation source, then converts the
 * violations through a converter resolved from a new RuleAdapterRegistry. Cleanup lets the source
 * run Execute afterwards.
 */
namespace TalreLio.CodeItRight.Plugins.StyleCop
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using System.Linq;
	using System.Text;

	using App.Support;

	using TalreLio.CodeItRight.Plugins.StyleCop.Adapters;
	using TalreLio.CodeItRight.Sdk.Core.Collections;
	using TalreLio.CodeItRight.Sdk.Core.Reflection;
	using TalreLio.CodeItRight.Sdk.Core.Rules;
	using TalreLio.CodeObjectModel.Reflection;
	using TalreLio.Core.ExceptionHandling;
	using TalreLio.Core.Services;

	public sealed class Analyzer : IPluginAnalyzer
	{
		private readonly IViolationSource _styleCopManager;
		private readonly IDisplayItem _settingsReader;
		private DispatcherBase _reflection;

		/// <summary>
		/// One buffer is shared by every Analyzer. Run fills it through GetText and reads it back
		/// as a string before analysis.
		/// </summary>
		private static readonly StringBuilder _stringBuilder = new StringBuilder(1024 * 1024);

		private static readonly RulesCollection _emptyRules = new RulesCollection();

		/// <summary>
		/// The public constructor builds the settings reader and hands it to the violation
		/// provider. The dispatcher stays null until Run assigns one.
		/// </summary>
		public Analyzer()
		{
			_settingsReader = new StyleCopSettings();
			_styleCopManager = new StyleCopViolationProvider(_settingsReader);
		}

		internal Analyzer(IViolationSource styleCopManager, DispatcherBase reflection, IDisplayItem settingsReader)
		{
			_styleCopManager = styleCopManager;
			_reflection = reflection;
			_settingsReader = settingsReader;
		}

		public bool IsValid
		{
			get { return _styleCopManager.IsEnabled; }
		}

		public RulesCollection Run(IProjectFile projectFile, int startLine, int endLine)
		{
			projectFile.GetText(_stringBuilder);

			// prepare parameters for analyzer.
		    var fileName = projectFile.FullName;
			// A file outside any project yields an empty project name.
			var projectName = projectFile.Project == null ? string.Empty : projectFile.Project.FileName;
			var errors = _styleCopManager.GetViolations(_stringBuilder.ToString(), fileName, projectName);

			// This replaces any dispatcher given to the internal constructor, so every Run
			// resolves through a new registry.
			_reflection = new RuleAdapterRegistry();

			IConverter<List<ViolationEventArgsAdapter>, RulesCollection> converter = _reflection.ResolveRule<List<ViolationEventArgsAdapter>, RulesCollection>(projectFile);
			// Both casts require the resolved converter to be a ViolationRuleMapper and the
			// violations to be a List<ViolationEventArgsAdapter>; otherwise InvalidCastException
			// is thrown.
			var result = ((ViolationRuleMapper)converter).Convert((List<ViolationEventArgsAdapter>)errors, startLine, endLine);

			// A null conversion result becomes the single shared empty collection, so callers may
			// receive the same instance.
			return result ?? _emptyRules;
		}

		public void Cleanup()
		{
			if (_styleCopManager != null)
			{
				_styleCopManager.Execute();
			}
		}

		private void PrintRules(RulesCollection currentRules)
		{
			LogHandler.Print("--- Rules ---");
			for (var i = 0; i < currentRules.Count; i++)
			{
				var rule = currentRules[i];
				LogHandler.Print(string.Join(":", new[] { rule.LineNumber, rule.Title, rule.ID }));
			}
		}

		private void PrintViolations(System.Collections.Generic.IEnumerable<ViolationEventArgsAdapter> violations)
		{
			var list = violations.ToArray();
			LogHandler.Print("--- Violations ---");
			foreach (var violation in violations)
			{
				LogHandler.Print(string.Join(":", new[] { violation.LineNumber.ToString(), violation.Message, violation.RuleId }));
			}
		}
	}
}
