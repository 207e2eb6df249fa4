#region Using directives

using System.Windows.Forms;
using EnvDTE80;
using TalreLio.Core.Utils;
using TalreLio.CodeObjectModel.Reflection;
using IService = TalreLio.CodeObjectModel.Reflection.IService;

#endregion

namespace TalreLio.Core.Services
{
    /// <summary>
    /// Ask, Show a message box service.
    /// </summary>
    /// <sortOrder>5</sortOrder>
    /// <nameOrder>5</nameOrder>
    public class MessageService : AbstractService, IMessageService
    {
        #region Fields and constructors

        /// <summary>
        /// Contains the wrapper respective instance.
        /// </summary>
        private WinWrapper applicationInformation;

        /// <summary>
        /// Contains the constructor of MessageService class.
        /// </summary>
        /// <param name="appObject">
        ///     Use to access the VS.net IDE.
        /// </param>
        public MessageService(DTE2 appObject)
        {
            // create new instance from WinWrapper
            applicationInformation = new WinWrapper();

            // set application object
            applicationInformation.applicationObject = appObject;
        }

        #endregion [ Fields and constructors ]

        #region Properties

        /// <summary>
        /// Represents the information for MessageService.
        /// </summary>
        protected WinWrapper Wrapper
        {
            // The IDE object is fetched lazily because the constructor may receive null; once a
            // non-null value is stored, it is never looked up again.
            get
            {
                // if information is null then get the information ...
                if (applicationInformation.applicationObject == null)
                {
                    // get an ambience addin service
                    var contentService =
                        (IAmbienceAddInService)ServiceManager.Services.GetService(
                            typeof (IAmbienceAddInService));

                    // if contentService has value then set the information ...
                    if (contentService != null)
                        applicationInformation.applicationObject = contentService.ApplicationObject;
                }

                // return information
                return applicationInformation;
            }
        }

        #endregion [ Properties ]

        #region Methods

        #region AskQuestion methods

        /// <summary>
        /// Ask a question.
        /// </summary>
        /// <param name="question">
        ///     Contains the question.
        /// </param>
        /// <param name="caption">
        ///     Contains the caption.
        /// </param>
        /// <returns><see langword="true" /> when answer is yes,
        /// otherwhise <see langword="false" />.</returns>
        public bool AskQuestion(string question, string caption)
        {
            // set dialog result to answer of message box ...
            var dr = MessageBox.Show(
                Wrapper, question, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);

            // return result of dialog ...
            return dr == DialogResult.Yes;
        }

        /// <summary>
        /// Ask a question.
        /// </summary>
        /// <param name="owner">
        ///     Contains the message box owner.
        /// </param>
        /// <param name="question">
        ///     Contains the question.
        /// </param>
        /// <param name="caption">
        ///     Contains the caption.
        /// </param>
        /// <returns><see langword="true" /> when answer is yes,
        /// otherwhise <see langword="false" />.</returns>
        /// <remarks><see cref="MessageService.AskQuestion(string, string)"/> method execute when
        /// <paramref name="owner"/> is <see langword="null" />.</remarks>
        public bool AskQuestion(IWin32Window owner, string question, string caption)
        {
            // when owner is null then invoke AskQuestion method ...
            if (owner == null)
                return AskQuestion(question, caption);

            // set dialog result to answer of message box ...
            var dr = MessageBox.Show(
                Wrapper, question, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);

            // return result of dialog ...
            return dr == DialogResult.Yes;
        }

        /// <summary>
        /// Unlike the three-argument overload, this one ignores owner, including null, and always
        /// parents the box to Wrapper. Only Yes counts as true, so OK or Retry answers return
        /// false.
        /// </summary>
        public bool AskQuestion(IWin32Window owner, string question, string caption,
                                MessageBoxButtons buttons)
        {
            // set dialog result to answer of message box ...
            var dr = MessageBox.Show(
                Wrapper, question, caption, buttons, MessageBoxIcon.Question);

            // return result of dialog ...
            return dr == DialogResult.Yes;
        }

        #endregion

        /// <summary>
        /// Error message box.
        /// </summary>
        /// <param name="owner">
        ///     Contains the message box owner.
        /// </param>
        /// <param name="message">
        ///     Contains the message.
        /// </param>
        /// <param name="caption">
        ///     Contains the caption.
        /// </param>
        public void ShowError(IWin32Window owner, string message, string caption)
        {
            // show message ...
            var dr = MessageBox.Show(owner, message, caption, MessageBoxButtons.OK,
                                     MessageBoxIcon.Hand);
        }

        /// <summary>
        /// Warning message box.
        /// </summary>
        /// <param name="message">
        ///     Contains the message.
        /// </param>
        /// <param name="caption">
        ///     Contains the caption.
        /// </param>
        public void ShowExclamation(string message, string caption)
        {
            // show message ...
            var dr = MessageBox.Show(
                Wrapper, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        /// <summary>
        /// Parented to Wrapper, so the box opens over the IDE main window rather than a caller's
        /// form.
        /// </summary>
        public void ShowInformation(string message, string caption)
        {
            // show message ...
            var dr = MessageBox.Show(
                Wrapper, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Warning message box.
        /// </summary>
        /// <param name="owner">
        ///     Contains the message box owner.
        /// </param>
        /// <param name="message">
        ///     Contains the message.
        /// </param>
        /// <param name="caption">
        ///     Contains the caption.
        /// </param>
        /// <remarks><see cref="MessageService.ShowExclamation(string, string)"/> method 
        /// execute when <paramref name="owner"/> is <see langword="null" />.</remarks>
        public void ShowExclamation(IWin32Window owner, string message, string caption)
        {
            // when owner is null then invoke ShowExclamation method ...
            if (owner == null)
            {
                // A null owner falls back to the IDE window through Wrapper, so the box is never
                // left without a parent.
                ShowExclamation(message, caption);

                // return ...
                return;
            }

            // show message ...
            var dr = MessageBox.Show(owner, message, caption, MessageBoxButtons.OK,
                                     MessageBoxIcon.Exclamation);
        }

        /// <summary>
        /// The full DialogResult is returned so callers can tell apart answers such as Cancel and
        /// No.
        /// </summary>
        public DialogResult AskExclamation(string message, string caption, MessageBoxButtons buttons)
        {
            return MessageBox.Show(Wrapper, message, caption, buttons, MessageBoxIcon.Exclamation);
        }

        /// <summary>
        /// The owner argument is not used; the box is always parented to Wrapper and uses the
        /// exclamation icon.
        /// </summary>
        public DialogResult AskWarning(IWin32Window owner, string message, string caption,
                                       MessageBoxButtons buttons)
        {
            return MessageBox.Show(Wrapper, message, caption, buttons,
                                   MessageBoxIcon.Exclamation);
        }

        /// <summary>
        /// A passing warning that needs no answer.
        /// </summary>
        public void ShowGrowlWarning(string message)
        {
            MessageBox.Show(Wrapper, message, Constants.ApplicationShortName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// A passing error that needs no answer.
        /// </summary>
        public void ShowGrowlError(string message)
        {
            MessageBox.Show(Wrapper, message, Constants.ApplicationShortName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// A message box with a "do not show this again" box; showAgain is false when the user
        /// ticked it. A question is answered Yes or No.
        /// </summary>
        public DialogResult ShowCustomMessageBox(string message, MessageBoxIcon icon, int messageHeight, out bool showAgain)
        {
            showAgain = true;
            MessageBoxButtons buttons = icon == MessageBoxIcon.Question ? MessageBoxButtons.YesNo : MessageBoxButtons.OK;
            return ShowCustomMessageBox(message, icon, messageHeight, ref showAgain, buttons);
        }

        /// <summary>
        /// messageHeight is the height in pixels of the message text.
        /// </summary>
        public DialogResult ShowCustomMessageBox(string message, MessageBoxIcon icon, int messageHeight, ref bool showAgain,
                                                 MessageBoxButtons buttons)
        {
            DialogResult[] results;
            switch (buttons)
            {
                case MessageBoxButtons.OKCancel:
                    results = new[] { DialogResult.OK, DialogResult.Cancel };
                    break;
                case MessageBoxButtons.YesNo:
                    results = new[] { DialogResult.Yes, DialogResult.No };
                    break;
                case MessageBoxButtons.YesNoCancel:
                    results = new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel };
                    break;
                case MessageBoxButtons.RetryCancel:
                    results = new[] { DialogResult.Retry, DialogResult.Cancel };
                    break;
                case MessageBoxButtons.AbortRetryIgnore:
                    results = new[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore };
                    break;
                default:
                    results = new[] { DialogResult.OK };
                    break;
            }

            System.Drawing.Icon picture = null;
            switch (icon)
            {
                case MessageBoxIcon.Question:
                    picture = System.Drawing.SystemIcons.Question;
                    break;
                case MessageBoxIcon.Information:
                    picture = System.Drawing.SystemIcons.Information;
                    break;
                case MessageBoxIcon.Warning:
                    picture = System.Drawing.SystemIcons.Warning;
                    break;
                case MessageBoxIcon.Error:
                    picture = System.Drawing.SystemIcons.Error;
                    break;
            }

            using (Form form = new Form())
            {
                form.Text = Constants.ApplicationShortName;
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.StartPosition = FormStartPosition.CenterParent;
                form.MinimizeBox = false;
                form.MaximizeBox = false;
                form.ShowInTaskbar = false;
                form.ClientSize = new System.Drawing.Size(440, messageHeight + 84);
                if (picture != null)
                {
                    form.Controls.Add(new PictureBox { Image = picture.ToBitmap(), Bounds = new System.Drawing.Rectangle(12, 12, 32, 32) });
                }
                form.Controls.Add(new Label { Text = message, Bounds = new System.Drawing.Rectangle(56, 12, 372, messageHeight) });
                CheckBox dontShowAgain = new CheckBox { Text = "Do not show this message again", Checked = !showAgain, AutoSize = true, Location = new System.Drawing.Point(56, messageHeight + 20) };
                form.Controls.Add(dontShowAgain);
                for (int i = 0; i < results.Length; i++)
                {
                    Button button = new Button { Text = results[i].ToString(), DialogResult = results[i], Size = new System.Drawing.Size(80, 26) };
                    button.Location = new System.Drawing.Point(form.ClientSize.Width - (results.Length - i) * 88, messageHeight + 48);
                    form.Controls.Add(button);
                    if (i == 0)
                    {
                        form.AcceptButton = button;
                    }
                }

                DialogResult result = form.ShowDialog(Wrapper);
                showAgain = !dontShowAgain.Checked;
                return result;
            }
        }

        /// <summary>
        /// After this runs, applicationInformation is null, so any later call to Wrapper throws
        /// NullReferenceException; unload only once the boxes are no longer needed.
        /// </summary>
        public override void UnloadService()
        {
            if (applicationInformation != null)
            {
                // The IDE reference is cleared first so nothing held through the wrapper keeps the
                // application object alive.
                applicationInformation.applicationObject = null;
                applicationInformation = null;
            }
        }

        #endregion [ Methods ]
    }
}
