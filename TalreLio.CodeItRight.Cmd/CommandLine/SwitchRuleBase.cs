/*
 * Base for rules that pair a CommandSwitch with a case-insensitive regex that the switch's values
 * must satisfy. A null or empty pattern becomes ".*", which accepts any value.
 */
using System;
using System.Text.RegularExpressions;

namespace CommandLine
{
		internal abstract class SwitchRuleBase
		{
			// Fields
			private CommandSwitch commandSwitch;
			private System.Text.RegularExpressions.Regex valuePattern;
			
			// Methods
			protected SwitchRuleBase () : this (null, string.Empty)
			{
			}
			
			protected SwitchRuleBase (CommandSwitch commandSwitch, string pattern)
			{
				this.commandSwitch = commandSwitch;
				string expression = string.Empty;
				if (pattern == null || pattern.Length == 0) {
					// Subclasses compare the pattern text with this exact string to detect a rule
					// that was given no pattern.
					expression = ".*";
				} else {
					expression = pattern;
				}
				valuePattern = new System.Text.RegularExpressions.Regex (expression, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
			}
			
			[System.Runtime.CompilerServices.SpecialName()]
			public CommandSwitch Switch ()
			{
				return commandSwitch;
			}
			
			[System.Runtime.CompilerServices.SpecialName()]
			public System.Text.RegularExpressions.Regex ValuePattern ()
			{
				return valuePattern;
			}
			
			internal void EnsureCommandSwitch ()
			{
				if (commandSwitch == null) {
					// Derived rules call this first, since the parameterless constructor leaves
					// the switch null.
					throw new InvalidOperationException (string.Format ("{0} is missing a CommandSwitch on the rule.", GetType ().Name));
				}
			}
			
		}

}
