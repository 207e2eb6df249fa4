/*
 * Destinations for log output; Console has value zero, the default.
 */
using TalreLio.LorvoLor;
using System;

namespace TalreLio.GhostDoc
{
  public enum LoggingTarget
  {
    Console,
    EventLog,
    File,
    DebugView
  }
}
