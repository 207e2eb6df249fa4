/*
 * Shows modal Windows Forms message boxes and turns Yes/No answers into bools, or hands back the
 * raw DialogResult. Calls without an explicit owner use a shared WinWrapper as the parent window,
 * which carries the DTE2 application object. If that object is missing, Wrapper fetches it lazily
 * from the IAmbienceAddInService registered with ServiceManager. The owner-taking AskQuestion and
 * ShowExclamation overloads fall back to their wrapper-owned versions when owner is null.
 * UnloadService clears the wrapper.
 */
namespace TalreLio.Core.Services
{
    using System.Windows.Forms;

    using EnvDTE80;

    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core.Utils;

    /// <summary>
    /// 	<para>Zeigt üblicherweise, meist von Services genutzte Dialogfenster wie MessageBoxen an.</para>
    /// </summary>
    public class MessageService : AbstractService, IMessageService
    {
        /// <summary>
        /// Holds the DTE2 application object that Wrapper supplies as the dialog parent;
        /// UnloadService sets it to null.
        /// </summary>
        private WinWrapper wrapperObject;

        /// <summary>
        /// appObject may be null here; Wrapper then tries to fill it in from the ambience service
        /// on first use.
        /// </summary>
        public MessageService(DTE2 appObject)
        {
            this.wrapperObject = new WinWrapper();
            this.wrapperObject.applicationObject = appObject;
        }

        /// <summary>
        /// Liefert das Parent-Fenster für durch diesen Service angezeigte Dialoge (wie MessageBoxen).
        /// </summary>
        protected WinWrapper Wrapper
        {
            get
            {
                // The lookup repeats on every access while applicationObject stays null, so an
                // ambience service registered later is still picked up. If none is registered, the
                // wrapper is returned with a null applicationObject.
                if (this.wrapperObject.applicationObject == null)
                {
                    IAmbienceAddInService ambService
                        = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                    if (ambService != null)
                    {
                        this.wrapperObject.applicationObject = ambService.ApplicationObject;
                    }
                }

                return this.wrapperObject;
            }
        }

        public bool AskQuestion(string question, string caption)
        {
            // Only Yes gives true; No, or any other result, gives false.
            return
                MessageBox.Show(this.Wrapper, question, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question)
                == DialogResult.Yes;
        }

        public bool AskQuestion(IWin32Window owner, string question, string caption)
        {
            // A null owner is routed to the wrapper-owned overload, so the box still gets the IDE
            // window as parent.
            if (owner == null)
            {
                return this.AskQuestion(question, caption);
            }

            return
                MessageBox.Show(owner, question, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question)
                == DialogResult.Yes;
        }

        public bool AskQuestion(IWin32Window owner, string question, string caption, MessageBoxButtons buttons)
        {
            return
                MessageBox.Show(this.Wrapper, question, caption, buttons, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        public void ShowError(IWin32Window owner, string message, string caption)
        {
            DialogResult result = MessageBox.Show(owner, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public void ShowExclamation(string message, string caption)
        {
            DialogResult result
                = MessageBox.Show(this.Wrapper, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        public void ShowInformation(string message, string caption)
        {
            DialogResult result
                = MessageBox.Show(this.Wrapper, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public void ShowExclamation(IWin32Window owner, string message, string caption)
        {
            if (owner == null)
            {
                // Returning here keeps the owner-based MessageBox.Show below from showing a second
                // dialog.
                this.ShowExclamation(message, caption);
                return;
            }

            DialogResult result
                = MessageBox.Show(owner, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        /// <summary>
        /// Returns the raw DialogResult, so callers passing YesNoCancel can tell Cancel apart from
        /// No.
        /// </summary>
        public DialogResult AskExclamation(string message, string caption, MessageBoxButtons buttons)
        {
            return MessageBox.Show(this.Wrapper, message, caption, buttons, MessageBoxIcon.Exclamation);
        }

        public DialogResult AskWarning(IWin32Window owner, string message, string caption, MessageBoxButtons buttons)
        {
            return MessageBox.Show(this.Wrapper, message, caption, buttons, MessageBoxIcon.Exclamation);
        }

        public override void UnloadService()
        {
            // The null check makes a second unload call do nothing. Clearing applicationObject
            // first drops the wrapper's reference to the DTE object for any subclass that still
            // holds the instance returned by Wrapper.
            if (this.wrapperObject != null)
            {
                this.wrapperObject.applicationObject = null;
                this.wrapperObject = null;
            }
        }
    }
}
