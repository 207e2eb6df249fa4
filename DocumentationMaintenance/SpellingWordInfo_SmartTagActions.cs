/*
 * Two smart-tag actions that add either a file extension or a file to an ignore list. Each one
 * builds its menu text once in the constructor from the path string it receives, and keeps the
 * buffer snapshot that is current at that moment. Invoke moves the caret to the word's start in
 * that snapshot, stops the smart tag timer through a service looked up on each access, and then
 * runs the matching ignore command. The icon is rebuilt from the shell file icon for the same
 * string every time Icon is read.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using System.Windows.Media;
using TalreLio.Core.Services;

namespace DocumentationMaintenance
{
    internal class IgnoreExtensionSmartTagAction : ISmartTagAction
    {
        #region Constructor
        /// <summary>
        /// Filled with Path.GetExtension of the string passed in, so a string ending in notes.txt
        /// is shown as Ignore '.txt' extension.
        /// </summary>
        private const string cDisplayText = "Ignore '{0}' extension";

        public IgnoreExtensionSmartTagAction(ITextView view, ITrackingSpan word, string extension)
        {
            this.view = view;
            this.word = word;
            // The snapshot is fixed here, so Invoke maps the tracking span into this version even
            // if the buffer has been edited since.
            this.snapshot = word.TextBuffer.CurrentSnapshot;
            _DisplayText = string.Format(CultureInfo.CurrentCulture, cDisplayText, Path.GetExtension(extension));
            this.extension = extension;
        }

        #endregion  

        #region Properties
        private ITrackingSpan word;
        private string _DisplayText;
        private ITextSnapshot snapshot;
        private ITextView view;
        private string extension;
        private ISmartTagSource _Source;
        #endregion       

        #region Services
        /// <summary>
        /// Resolved from the service manager on every read rather than cached.
        /// </summary>
        private SmartTagStatusService SmartTagStatus
        {
            get
            {
                return (SmartTagStatusService)ServiceManager.Services.GetService(typeof(SmartTagStatusService));
            }
        }
        #endregion

        #region Members of ISmartTagAction
        public string DisplayText
        {
            get
            {
                return _DisplayText;
            }
        }

        public ImageSource Icon
        {
            get
            {
                // Fetches a large shell icon with a transparent background for the whole stored
                // string, not the extension shown in the text, and converts it on each read.
                return BitmapSourceConverter.ToBitmapSource(ShellIcons.GetFileBitmap(this.extension, ShellIcons.IconSize.Large, false, System.Drawing.Color.Transparent));
            }
        }        

        public bool IsEnabled
        {
            get { return true; }
        }

        public ISmartTagSource Source
        {
            get { return _Source; }
            private set { _Source = value; }
        }

        public ReadOnlyCollection<SmartTagActionSet> ActionSets
        {
            // Returning null means the action offers no nested action sets.
            get { return null; }
        }

        /// <summary>
        /// Invokes the smart tag response.
        /// </summary>
        public void Invoke()
        {
            // The caret is moved to the word's start before the ignore command runs.
            this.view.Caret.MoveTo(word.GetStartPoint(this.snapshot));

            SmartTagStatus.StopTimer();

            AddToIgnoreExtensionsCommand command = new AddToIgnoreExtensionsCommand();
            // Passes the string as it was received, not the Path.GetExtension form shown in
            // DisplayText.
            command.AddExtensionToIgnoreList(this.extension);           
        }
        #endregion Members of ISmartTagAction       
    }

    internal class IgnoreFileSmartTagAction : ISmartTagAction
    {
        #region Constructor
        /// <summary>
        /// Filled with Path.GetFileName of the string passed in, so a path ending in notes.txt is
        /// shown as Ignore 'notes.txt' file.
        /// </summary>
        private const string cDisplayText = "Ignore '{0}' file";

        public IgnoreFileSmartTagAction(ITextView view, ITrackingSpan word, string extension)
        {
            this.view = view;
            this.word = word;
            // As in the extension action, Invoke later maps the span into this snapshot.
            this.snapshot = word.TextBuffer.CurrentSnapshot;
            _DisplayText = string.Format(CultureInfo.CurrentCulture, cDisplayText, Path.GetFileName(extension));
            this.extension = extension;
        }

        #endregion  

        #region Properties
        private ITrackingSpan word;
        private string _DisplayText;
        private ITextSnapshot snapshot;
        private ITextView view;
        private string extension;
        private ISmartTagSource _Source;
        #endregion       

        #region Services
        private SmartTagStatusService SmartTagStatus
        {
            get
            {
                return (SmartTagStatusService)ServiceManager.Services.GetService(typeof(SmartTagStatusService));
            }
        }
        #endregion

        #region Members of ISmartTagAction
        public string DisplayText
        {
            get
            {
                return _DisplayText;
            }
        }

        public ImageSource Icon
        {
            get
            {
                return BitmapSourceConverter.ToBitmapSource(ShellIcons.GetFileBitmap(this.extension, ShellIcons.IconSize.Large, false, System.Drawing.Color.Transparent));
            }
        }        

        public bool IsEnabled
        {
            get { return true; }
        }

        public ISmartTagSource Source
        {
            get { return _Source; }
            private set { _Source = value; }
        }

        public ReadOnlyCollection<SmartTagActionSet> ActionSets
        {
            get { return null; }
        }

        /// <summary>
        /// Invokes the smart tag response.
        /// </summary>
        public void Invoke()
        {
            this.view.Caret.MoveTo(word.GetStartPoint(this.snapshot));

            // Stops the smart tag timer before the file is added to the ignore list.
            SmartTagStatus.StopTimer();

            AddToIgnoreFilesCommand command = new AddToIgnoreFilesCommand();
            // Passes the whole string given to the constructor, not just the file name shown in
            // DisplayText.
            command.AddFileToIgnoreList(this.extension);           
        }
        #endregion Members of ISmartTagAction       
    }
}
