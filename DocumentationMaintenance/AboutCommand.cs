namespace DocumentationMaintenance
{
    using System;
    using System.Windows.Forms;
    using Microsoft.VisualStudio.OLE.Interop;
    using TalreLio.Core.ExceptionHandling;

    /// <summary>
    /// Implementation of the about command.
    /// </summary>
    internal class AboutCommand : AddinAbstractCommand
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AboutCommand"/> class.
        /// </summary>
        public AboutCommand()
        {
            this.commandId = 8209;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the status of command registered.
        /// </summary>
        public override OLECMDF CommandFlags()
        {
            {
                // Always enabled, because the about box needs no open document.
                return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED;
            }
        }

        /// <summary>
        /// Overrides the execute function
        /// </summary>
        /// <param name="pvaIn">The input arguments.</param>
        /// <param name="pvaOut">The command output.</param>
        public override void HandleCommand(IntPtr pvaIn, IntPtr pvaOut)
        {
            // Exceptions from creating or showing the form are logged and not rethrown, so they
            // never leave the command handler.
            try
            {
                AboutForm form = new AboutForm();
                using (form)
                {
                    DialogResult result = form.ShowDialog(this.GetWinWrapper());
                }
            }
            catch (Exception exception)
            {
                UnhandledExceptionManager.LogExceptionHandler("AboutCommandImplementation -> Execute exception", exception);
            }
        }

        #endregion
    }
}
