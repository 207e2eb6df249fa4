using System;
using System.Windows.Forms;
using EnvDTE80;
using Microsoft.VisualStudio.OLE.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;

namespace DocComments
{
    /// <summary>
    /// Base of the package's menu commands: the command id the package dispatches on, the status
    /// it reports and the work it does (VsPackage QueryStatus/Exec through CommentRuleService).
    /// </summary>
    internal abstract class CommandHandler : IDisposable
    {
        protected uint commandId;

        private bool disposed;

        public uint CommandId
        {
            get { return commandId; }
            set { commandId = value; }
        }

        /// <summary>
        /// The IDE's automation object, from the add-in service; null while it is not registered.
        /// </summary>
        protected internal DTE2 GetDte()
        {
            IAmbienceAddInService addInService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
            return addInService != null ? addInService.ApplicationObject : null;
        }

        /// <summary>
        /// The owner of the command's dialogs: the IDE's main window.
        /// </summary>
        protected internal WinWrapper GetOwnerWindow()
        {
            var owner = new WinWrapper();
            owner.applicationObject = GetDte();
            return owner;
        }

        public virtual OLECMDF CommandFlags()
        {
            return 0;
        }

        /// <summary>
        /// Called on every status query before CommandFlags; the commands keep their menu text.
        /// </summary>
        public virtual void Update(IntPtr commandText)
        {
        }

        public abstract void Execute(IntPtr variantIn, IntPtr variantOut);

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            disposed = true;
        }
    }
}
