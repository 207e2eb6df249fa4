/*
 * Describes one command-line switch by a long name and a short name, and matches raw argument text
 * against either of them without regard to case. The constructor strips one leading '/' or '-' and
 * lowercases with the invariant culture. FindMatching returns the first switch in an array that
 * matches.
 */
using System;
using System.Globalization;

namespace CommandLine
{
		internal sealed class CommandSwitch
		{
			// Fields
			private string name;
			private string shortName;
			private string description;
			
			// Methods
			public CommandSwitch (string name, string shortName, string description)
			{
				// The name must be non-empty because its first character is read directly; for
				// example "/Out" is stored as "out".
				if (name[0] == '/' || name[0] == '-') {
					this.name = name.Substring (1).ToLower (CultureInfo.InvariantCulture);
				} else {
					this.name = name.ToLower (CultureInfo.InvariantCulture);
				}
				if (shortName[0] == '/' || shortName[0] == '-') {
					this.shortName = shortName.Substring (1).ToLower (CultureInfo.InvariantCulture);
				} else {
					this.shortName = shortName.ToLower (CultureInfo.InvariantCulture);
				}
				this.description = description == null ? string.Empty : description;
			}
			
			[System.Runtime.CompilerServices.SpecialName()]
			public string Name ()
			{
				return name;
			}
			
			[System.Runtime.CompilerServices.SpecialName()]
			public string ShortName ()
			{
				return shortName;
			}
			
			[System.Runtime.CompilerServices.SpecialName()]
			public string Description ()
			{
				return description;
			}
			
			public bool Matches (string text)
			{
				// Only one prefix character is removed, so "--out" is compared as "-out" and
				// matches neither name; empty text fails on the index read.
				if (text[0] == '/' || text[0] == '-') {
					text = text.Substring (1);
				}
				if (string.Compare (name, text, true, CultureInfo.InvariantCulture) == 0) {
					return true;
				}
				return string.Compare (shortName, text, true, CultureInfo.InvariantCulture) == 0;
			}
			
			public static CommandSwitch FindMatching (string text, CommandSwitch[] switches)
			{
				// Array order decides ties: the earliest switch whose long or short name matches
				// is returned, and null is returned when none do.
				for (int count = switches.Length, index = 0; index < count; index++) {
					CommandSwitch candidate = switches[index];
					if (candidate.Matches (text)) {
						return candidate;
					}
				}
				return null;
			}
			
		}

}
