using System;
using Microsoft.VisualStudio.OLE.Interop;

namespace Singletons
{
    /// <summary>
    /// Base of the package's menu commands: each command sets its id, reports its state through
    /// GetStatus and runs through Execute; pCmdText is the host's text buffer for commands that
    /// change their menu text.
    /// </summary>
    internal class CommandStatusHandler : IDisposable
    {
        protected uint CommandId;

        protected IntPtr pCmdText;

        public uint GetCommandId()
        {
            return this.CommandId;
        }

        /// <summary>
        /// No flags: a command overrides this to show or enable itself.
        /// </summary>
        public virtual OLECMDF GetStatus()
        {
            return 0;
        }

        public virtual void Execute(IntPtr pvaIn, IntPtr pvaOut)
        {
        }

        /// <summary>
        /// The base holds nothing that needs releasing.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
