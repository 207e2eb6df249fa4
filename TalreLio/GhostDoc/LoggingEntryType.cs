/*
 * Severity of a log entry; Error has value zero, the default.
 */
using TalreLio.LorvoLor;
namespace TalreLio.GhostDoc
{
  public enum LoggingEntryType
  {
    Error,
    Information,
    Warning
  }
}
