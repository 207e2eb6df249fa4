using TalreLio.LorvoLor;
using System;
using System.Diagnostics;

namespace TalreLio.GhostDoc
{
  /// <summary>
  /// Writes the engine's log entries to the trace listeners.
  /// </summary>
  public static class Logging
  {
    public static void WriteError(string message, Exception ex)
    {
      Write(LoggingEntryType.Error, message + (ex == null ? string.Empty : " " + ex));
    }

    public static void WriteError(string format, params object[] args)
    {
      Write(LoggingEntryType.Error, args == null || args.Length == 0 ? format : string.Format(format, args));
    }

    public static void WriteWarning(string message)
    {
      Write(LoggingEntryType.Warning, message);
    }

    public static void WriteInformation(string message)
    {
      Write(LoggingEntryType.Information, message);
    }

    private static void Write(LoggingEntryType entryType, string message)
    {
      Trace.WriteLine(message, entryType.ToString());
    }
  }
}
