/*
 * Bit flags for property accessors; GetAndSet sets both bits, value 3.
 */
using TalreLio.LorvoLor;
using System;

namespace TalreLio.GhostDoc
{
  [Flags]
  public enum Accessors
  {
    None = 0,
    Get = 1,
    Set = 2,
    GetAndSet = Get | Set
  }
}
