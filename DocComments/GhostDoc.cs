/*
 * Defines combinable access bit flags and a delegate for logging per-component messages.
 */
using System;

namespace DocComments
{
	[Flags]
	internal enum AccessFlags
	{
		Read = 0x1,

		Write = 0x2,

		Execute = 0x4,

		/// <summary>
		/// Sets both bits, giving 0x6.
		/// </summary>
		WriteExecute =
			Write | Execute,
	}

	internal delegate void LogMessageHandler(Type component,
		TalreLio.GhostDoc.MessageLevel level, string message);
}
