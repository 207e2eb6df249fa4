/*
 * Delegate type for a log callback taking the source type, level and message.
 */
using System;

namespace DocumentationMaintenance
{
	internal delegate void LogHandler2(
		Type component,
		global::TalreLio.GhostDoc.MessageLevel level,
		string message
	);
}
