/*
 * Thrown inside Run to end it early; RunOuter catches it and records Finished.
 */
using System;

namespace TalreLio.Core.Threading
{
  [Serializable]
  public sealed class StopRequestException : ApplicationException
  {
    public StopRequestException() : base("Stop running thread.")
    {
    }
  }
}
