using System;
using System.ComponentModel;
using System.Reflection;

namespace App.Singletons
{
    /// <summary>
    /// A framework call the update service proxy makes through this holder.
    /// </summary>
    internal static class AsyncCompletionCheck
    {
        /// <summary>
        /// What AsyncCompletedEventArgs.RaiseExceptionIfNecessary does, before a result is read:
        /// the call's error is rethrown wrapped, a cancelled call throws.
        /// </summary>
        internal static void RaiseExceptionIfNecessary(AsyncCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                throw new TargetInvocationException(e.Error);
            }

            if (e.Cancelled)
            {
                throw new InvalidOperationException("Operation cancelled.");
            }
        }
    }
}
