/*
 * Serializable exception with a fixed message asking a running thread to stop.
 */
using System;

namespace TalreLio.Core.Threading
{
    [Serializable]
    public sealed class StopRequestException : ApplicationException
    {
        public StopRequestException() :
            base("Stop running thread.")
        {
        }
    }
}
