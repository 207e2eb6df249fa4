/*
 * Checks parsed arguments against one switch, and the first failed check throws
 * CommandLineException. The switch must be present when it is required, and must have at least one
 * value when a pattern was given. It may hold only a single value unless multiple values are
 * allowed, and every value must match the regex.
 */
using System;
using System.Collections.Specialized;

using TalreLio.CodeItRight.Cmd;

namespace CommandLine
{
		internal sealed class SwitchValidationRule : CommandLine.SwitchRuleBase
		{
			// Fields
			private bool allowMultiple;
			private bool required;
			
			// Methods
			public SwitchValidationRule () : this (null, string.Empty, true, false)
			{
			}
			
			public SwitchValidationRule (CommandLine.CommandSwitch commandSwitch, string pattern, bool required, bool allowMultiple) : base (commandSwitch, pattern)
			{
				this.required = required;
				this.allowMultiple = allowMultiple;
			}
			
			public void Validate (CommandLine.MultiValueHashtable arguments)
			{
				EnsureCommandSwitch ();
				string name = Switch ().Name ();
				// The lookup uses only the switch's lowercased long name, so the table must be
				// keyed by long names.
				if (!arguments.ContainsKey (name)) {
					if (required) {
						throw new CommandLineException (string.Format ("Switch \'{0}\' required but not provided.", name));
					}
				} else {
					System.Collections.Specialized.StringCollection values = arguments.GetValues (name);
					// Comparing the pattern text with ".*" marks the no-pattern case, in which an
					// empty collection is accepted.
					if (ValuePattern ().ToString () != ".*") {
						if (values.Count == 0) {
							throw new CommandLineException (string.Format ("Value(s) required for switch \'{0}\'.", name));
						}
					}
					if (values.Count > 1 && !allowMultiple) {
						throw new CommandLineException (string.Format ("Switch \'{0}\' may not be assigned multiple values.", name));
					}
					for (int count = values.Count, index = 0; index < count; index++) {
						string value = values[index];
						// IsMatch is unanchored unless the pattern anchors itself, so the pattern
						// "\d" accepts "a1".
						if (!ValuePattern ().IsMatch (value)) {
							throw new CommandLineException (string.Format ("Value \'{0}\' for switch \'{1}\' is invalid.", value, name));
						}
					}
				}
			}
			
		}

}
