/*
 * Bit flags for read, write and execute options, combinable with bitwise OR.
 */
using System;

namespace DocumentationMaintenance
{
	[Flags]
	internal enum OptionFlags
	{
		Read = 1,
		Write = 2,
		Execute = 4,
		/// <summary>
		/// Combined value: Write | Execute, so 2 + 4 = 6.
		/// </summary>
		WriteExecute = 6
	}
}
