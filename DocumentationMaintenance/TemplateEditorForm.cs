/*
 * A modal dialog for editing a template in a syntax-highlighting editor that offers XML
 * documentation tag completion. The caller passes the current and default text to the constructor,
 * shows the form, then reads IsAccepted and GetTemplateText. The OK and Validate buttons both call
 * ValidateMethod. It hands the trimmed editor text to SpellChecker on a worker thread and waits on
 * the resetEvent field for up to five seconds. An exception recorded by the worker is rethrown on
 * the UI thread and shown through ShowError. The nested completion provider opens a tag list when
 * "<" is typed and appends closing text after ">"; SizeChanged lays out the controls from the
 * form's size.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Lexing;
using ActiproSoftware.UI.WinForms.Controls.SyntaxEditor;
using ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.Highlighting;
using ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.IntelliPrompt;
using ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.IntelliPrompt.Implementation;
using TalreLio.Core.Utils;
using TalreLio.GhostDoc;
using TalreLio.LorvoLor;
using TalreLio.GhostDoc.Platform;
using ActiproSoftware.SyntaxEditor;
using T4Exception = TalreLio.CodeObjectModel.Reflection.T4Exception;
using MessageBoxManager = TalreLio.GhostDoc.Gui.CustomMessageBox;
using SyntaxEditor = ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.SyntaxEditor;

namespace DocumentationMaintenance
{
    /// <summary>
    /// The editor window. The constructor must run before any other member is used, because it
    /// configures the editor language and completion and performs the first layout.
    /// </summary>
    internal class TemplateEditorForm : Form
    {
        /// <summary>
        /// Shown by ValidateButton_Click only when ValidateMethod returns without throwing.
        /// </summary>
        private const string CompilationSuccessMessage = "Template compiled successfully.";

        /// <summary>
        /// Confirmation text for DefaultButton_Click. Only a Yes answer to it replaces the editor
        /// text.
        /// </summary>
        private const string RestoreWarningMessage =
            "You will lose your template changes if you restore default template.\n\nDo you want to proceed?";

        private const string CompilationTimeoutMessage =
            "Timeout occurred while validating the template. Please re-run the validation.";

        /// <summary>
        /// Milliseconds ValidateMethod waits for the compile thread to signal before it abandons
        /// the thread and throws a TimeoutException.
        /// </summary>
        private const int CompilationTimeout = 5000;

        /// <summary>
        /// Text that DefaultButton_Click restores. If it is null or whitespace, the constructor
        /// disables that button and the click handler also leaves the editor alone.
        /// </summary>
        private string defaultText;

        /// <summary>
        /// Set to true only by SaveButton_Click after validation passes. IsAccepted reports it, so
        /// it stays false after Cancel or after closing the window.
        /// </summary>
        private bool isApplied;

        /// <summary>
        /// Stored and returned through EditedRule; no other member of the form reads it.
        /// </summary>
        private Rule rule;

        /// <summary>
        /// Created for each ValidateMethod call and closed and nulled in its finally block.
        /// CompileMethod copies it when its thread starts and signals it on completion.
        /// </summary>
        private AutoResetEvent resetEvent;

        private IContainer components;

        private SyntaxEditor Editor;

        private NavigableSymbolSelector SymbolSelector;

        private Button SaveButton;

        private Button DefaultButton;

        private Button CanclButton;

        private Button ValidateButton;

        private Button FindButton;

        private CheckBox WordWrapCheckBox;

        /// <summary>
        /// The completion provider is registered on the language object assigned just before it, so
        /// the language must be set first. The 800x600 client size replaces the 604x512 chosen in
        /// InitializeComponent.
        /// </summary>
        public TemplateEditorForm(string text, string default_)
        {
            defaultText = default_;
            InitializeComponent();
            Editor.Font = new Font("Consolas", 11F);
            Editor.Document.Language = new T4SyntaxLanguage();
            Editor.Document.Language.RegisterService<ICompletionProvider>(new XmlDocCompletionProvider());
            Editor.Text = text;
            ClientSize = new Size(800, 600);
            // A default made only of spaces, such as "   ", trims to length 0 and also disables
            // Reset to default.
            if (default_ == null || default_.Trim().Length == 0)
            {
                DefaultButton.Enabled = false;
            }
            // Runs the layout once directly, so the editor and buttons fit the new client size
            // before Load fires.
            TemplateEditorForm_SizeChanged(this, EventArgs.Empty);
        }

        public Rule EditedRule
        {
            get
            {
                return rule;
            }
            set
            {
                rule = value;
            }
        }

        public bool IsAccepted()
        {
            return isApplied;
        }

        /// <summary>
        /// Returns the trimmed editor text, or an empty string when the editor has no document.
        /// CompileMethod also calls this from its worker thread.
        /// </summary>
        public string GetTemplateText()
        {
            if (Editor.Document != null)
            {
                return Editor.Text.Trim();
            }
            return string.Empty;
        }

        /// <summary>
        /// A public method that does nothing. The form's Load event is handled by
        /// TemplateEditorForm_Load.
        /// </summary>
        public void OnLoad()
        {
        }

        /// <summary>
        /// If validation fails, the errors are shown and the method returns with DialogResult
        /// unchanged, so the modal dialog stays open. On success, setting OK closes the dialog, and
        /// isApplied records acceptance.
        /// </summary>
        private void SaveButton_Click(object sender, EventArgs e)
        {
            try
            {
                ValidateMethod();
            }
            catch (Exception ex)
            {
                ShowError(ex);
                return;
            }
            DialogResult = DialogResult.OK;
            isApplied = true;
        }

        /// <summary>
        /// The prompt offers Yes, No and Cancel, and only Yes restores the default. No and Cancel
        /// both keep the current edits.
        /// </summary>
        private void DefaultButton_Click(object sender, EventArgs e)
        {
            if (MessageBoxManager.Show(
                this, 
                RestoreWarningMessage,
                GhostDoc.VersionIndependentName, 
                MessageBoxButtons.YesNoCancel, 
                MessageBoxIcon.Question) == DialogResult.Yes)
            {
                if (defaultText != null)
                {
                    if (defaultText.Trim().Length > 0)
                    {
                        Editor.Text = defaultText;
                    }
                }
            }
        }

        /// <summary>
        /// Empty handler. Cancel closes the dialog through the button's DialogResult of Cancel, set
        /// in InitializeComponent, and isApplied stays false.
        /// </summary>
        private void CanclButton_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Focus moves to the editor first, and DoEvents lets the focus change be processed. The
        /// Ctrl+F keystroke sent by SendKeys then reaches the editor and not the button.
        /// </summary>
        private void FindButton_Click(object sender, EventArgs e)
        {
            Editor.Focus();
            Application.DoEvents();
            SendKeys.Send("^f");
        }

        /// <summary>
        /// Runs the same check as OK but only reports the outcome. It never closes the form or sets
        /// isApplied.
        /// </summary>
        private void ValidateButton_Click(object sender, EventArgs e)
        {
            try
            {
                ValidateMethod();
                MessageBoxManager.Show(
                    this, 
                    CompilationSuccessMessage,
                    GhostDoc.VersionIndependentName, 
                    MessageBoxButtons.OK, 
                    MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void ValidateMethod()
        {
            // Shows the wait cursor while the UI thread blocks; the finally block restores it on
            // success, failure and timeout alike.
            Cursor.Current = Cursors.WaitCursor;
            // A fresh event must exist before the thread starts, because CompileMethod reads the
            // field as soon as it begins.
            resetEvent = new AutoResetEvent(false);
            try
            {
                // Carries an exception from the worker thread back to this thread, since the
                // worker's catch block cannot throw across threads.
                ExceptionHolder argument = new ExceptionHolder();
                // Compiling on a separate thread lets the wait below time out instead of blocking
                // the UI indefinitely.
                Thread compilingThread = new Thread(CompileMethod);
                compilingThread.Start(argument);

                // If no signal arrives within CompilationTimeout (5000 ms), the thread is aborted
                // and given up to 1000 ms to finish. A TimeoutException then goes to the caller,
                // and ShowError displays it as a generic exception.
                if (!resetEvent.WaitOne(CompilationTimeout, false))
                {
                    compilingThread.Abort();
                    compilingThread.Join(1000);
                    throw new TimeoutException(CompilationTimeoutMessage);
                }
                // Rethrows the worker's failure, for example a T4Exception from the check, so
                // SaveButton_Click and ValidateButton_Click handle it the same way as a timeout.
                if (argument.GetException() != null)
                {
                    throw argument.GetException();
                }
            }
            finally
            {
                // Closing and nulling the event here means a worker still running after a timeout
                // hits ObjectDisposedException when it calls Set, and CompileMethod swallows that
                // exception.
                Cursor.Current = Cursors.Default;
                if (resetEvent != null)
                {
                    resetEvent.Close();
                    resetEvent = null;
                }
            }
        }

        /// <summary>
        /// Runs on the worker thread started by ValidateMethod. The argument is the
        /// ExceptionHolder; if it is anything else, the cast yields null and the exception is not
        /// recorded.
        /// </summary>
        private void CompileMethod(object objectArgument)
        {
            ExceptionHolder argument = objectArgument as ExceptionHolder;
            // Copies the event at thread start, so the finally block signals the instance that
            // ValidateMethod is waiting on.
            AutoResetEvent signal = resetEvent;
            try
            {
                string text = GetTemplateText();
                // Any exception thrown by the check is caught below and becomes the validation
                // error shown to the user.
                SpellChecker.GetInstance().Check(text);
            }
            catch (Exception exception)
            {
                if (argument != null)
                {
                    argument.SetException(exception);
                }
            }
            finally
            {
                try
                {
                    // Signals completion whether the check passed or failed, and this releases the
                    // WaitOne in ValidateMethod.
                    signal.Set();
                }
                catch (ObjectDisposedException)
                {
                }
            }
        }

        /// <summary>
        /// A T4Exception shows its list of errors. Anything else, including the validation
        /// timeout, shows the exception itself.
        /// </summary>
        private void ShowError(Exception exception)
        {
            T4Exception spellingException = exception as T4Exception;
            if (spellingException != null)
            {
                // Builds the dialog from the exception's error list. The using block disposes the
                // dialog once its modal display closes.
                using (TemplateErrorDialog dialog = new TemplateErrorDialog(spellingException.T4Errors))
                {
                    dialog.ShowDialog(this);
                }
            }
            else
            {
                using (TemplateErrorDialog dialog = new TemplateErrorDialog(exception))
                {
                    dialog.ShowDialog(this);
                }
            }
        }

        /// <summary>
        /// Checked wraps at word boundaries; unchecked turns wrapping off.
        /// </summary>
        private void WordWrapCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            Editor.WordWrapMode =
                !WordWrapCheckBox.Checked ? WordWrapMode.None : WordWrapMode.Word;
        }

        private void Editor_KeyDown(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Only the managed resources held in components are released, and only when disposing is
        /// true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls at fixed design positions. TemplateEditorForm_SizeChanged later
        /// moves and resizes them. The symbol selector shares the editor's location but is hidden,
        /// and Cancel's DialogResult lets it close the dialog without code.
        /// </summary>
        private void InitializeComponent()
        {
            Editor = new SyntaxEditor();
            SymbolSelector = new NavigableSymbolSelector();
            SaveButton = new Button();
            DefaultButton = new Button();
            CanclButton = new Button();
            ValidateButton = new Button();
            FindButton = new Button();
            WordWrapCheckBox = new CheckBox();
            SuspendLayout();

            SymbolSelector.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            SymbolSelector.Location = new Point(10, 9);
            SymbolSelector.Name = "T4SymbolSelector";
            SymbolSelector.Size = new Size(576, 21);
            SymbolSelector.SyntaxEditor = Editor;
            SymbolSelector.TabIndex = 16;
            SymbolSelector.Text = "T4SymbolSelector";
            SymbolSelector.Visible = false;

            Editor.IsLineNumberMarginVisible = true;
            Editor.AreIndentationGuidesVisible = true;
            Editor.Location = new Point(10, 9);
            Editor.Name = "T4SyntaxEditor";
            Editor.Size = new Size(576, 416);
            Editor.IsCurrentLineHighlightingEnabled = true;
            Editor.IsLineNumberMarginVisible = true;
            Editor.IsOutliningMarginVisible = true;
            Editor.IsSelectionMarginVisible = true;
            Editor.CanSplitHorizontally = false;
            Editor.WordWrapMode = WordWrapMode.None;
            Editor.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            Editor.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            Editor.TabIndex = 1;
            Editor.KeyDown += new KeyEventHandler(Editor_KeyDown);

            SaveButton.BackColor = SystemColors.Control;
            SaveButton.Location = new Point(439, 440);
            SaveButton.Name = "SaveButton";
            SaveButton.Size = new Size(72, 25);
            SaveButton.TabIndex = 2;
            SaveButton.Text = "OK";
            SaveButton.Click += new EventHandler(SaveButton_Click);

            DefaultButton.BackColor = SystemColors.Control;
            DefaultButton.Location = new Point(9, 440);
            DefaultButton.Name = "DefaultButton";
            DefaultButton.Size = new Size(115, 25);
            DefaultButton.TabIndex = 4;
            DefaultButton.Text = "&Reset to default";
            DefaultButton.Click += new EventHandler(DefaultButton_Click);

            CanclButton.BackColor = SystemColors.Control;
            CanclButton.DialogResult = DialogResult.Cancel;
            CanclButton.Location = new Point(515, 440);
            CanclButton.Name = "CanclButton";
            CanclButton.Size = new Size(72, 25);
            CanclButton.TabIndex = 3;
            CanclButton.Text = "Cancel";
            CanclButton.Click += new EventHandler(CanclButton_Click);

            FindButton.BackColor = SystemColors.Control;
            FindButton.Location = new Point(274, 440);
            FindButton.Name = "FindButton";
            FindButton.Size = new Size(72, 25);
            FindButton.TabIndex = 5;
            FindButton.Text = "&Find";
            FindButton.Click += new EventHandler(FindButton_Click);

            WordWrapCheckBox.AutoSize = true;
            WordWrapCheckBox.Location = new Point(200, 440);
            WordWrapCheckBox.Name = "WordWrapCheckBox";
            WordWrapCheckBox.Size = new Size(72, 25);
            WordWrapCheckBox.TabIndex = 5;
            WordWrapCheckBox.Text = "&Word Wrap";
            WordWrapCheckBox.CheckedChanged += new EventHandler(WordWrapCheckBox_CheckedChanged);

            ValidateButton.BackColor = SystemColors.Control;
            ValidateButton.Location = new Point(351, 440);
            ValidateButton.Name = "ValidateButton";
            ValidateButton.Size = new Size(72, 25);
            ValidateButton.TabIndex = 5;
            ValidateButton.Text = "&Validate";
            ValidateButton.Click += new EventHandler(ValidateButton_Click);

            AcceptButton = SaveButton;
            AutoScaleBaseSize = new Size(5, 13);
            MaximizeBox = false;
            MinimizeBox = false;
            KeyPreview = true;
            Controls.Add(WordWrapCheckBox);
            Controls.Add(FindButton);
            Controls.Add(ValidateButton);
            Controls.Add(SaveButton);
            Controls.Add(DefaultButton);
            Controls.Add(CanclButton);
            Controls.Add(Editor);
            Controls.Add(SymbolSelector);
            Text = "Edit Rule";
            ShowInTaskbar = false;
            MinimumSize = new Size(500, 350);
            StartPosition = FormStartPosition.CenterParent;
            Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 204);
            Name = "T4DropDownEditor";
            ClientSize = new Size(604, 512);
            SizeChanged += new EventHandler(TemplateEditorForm_SizeChanged);
            Load += new EventHandler(TemplateEditorForm_Load);
            ResumeLayout(false);
        }

        /// <summary>
        /// Lays out the controls again when the form loads, at its final starting size.
        /// </summary>
        private void TemplateEditorForm_Load(object sender, EventArgs e)
        {
            TemplateEditorForm_SizeChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Sizes the editor to the form and anchors the buttons below it, measuring from the outer
        /// Size. Every margin goes through ControlScale.DPI. Assuming DPI(n) returns n, with Size
        /// 800x600, Editor at (10, 9) and 72x25 buttons: the editor is 780 wide (800-10-10) and 531
        /// tall (600-25-35-9). The button row sits at y = 9+531+16 = 556. Cancel is at x = 800-9-72
        /// = 719, OK at 639 and Validate at 549. Find is at 800-431 = 369, and Reset to default
        /// stays at x = 10.
        /// </summary>
        private void TemplateEditorForm_SizeChanged(object sender, EventArgs e)
        {
            Editor.Size = new Size(
                Size.Width - ControlScale.DPI(10) - Editor.Left, 
                Size.Height - CanclButton.Height - ControlScale.DPI(35) - Editor.Top);
            CanclButton.Location = new Point(
                Size.Width - ControlScale.DPI(9) - CanclButton.Width, 
                Editor.Top + Editor.Height + ControlScale.DPI(16));
            SaveButton.Location = new Point(
                Size.Width - ControlScale.DPI(9) - CanclButton.Width - ControlScale.DPI(8) - SaveButton.Width, 
                Editor.Top + Editor.Height + ControlScale.DPI(16));
            ValidateButton.Location = new Point(
                Size.Width - ControlScale.DPI(9) - CanclButton.Width - ControlScale.DPI(8) - SaveButton.Width
                - ControlScale.DPI(18) - ValidateButton.Width, 
                Editor.Top + Editor.Height + ControlScale.DPI(16));
            FindButton.Location = new Point(
                Size.Width - ControlScale.DPI(9) - CanclButton.Width - ControlScale.DPI(8) - SaveButton.Width
                - ControlScale.DPI(8) - ValidateButton.Width - ControlScale.DPI(18) - FindButton.Width
                - ControlScale.DPI(100), 
                Editor.Top + Editor.Height + ControlScale.DPI(16));
            // The check box goes left of Find and 7 units lower than the buttons, using 23 instead
            // of 16. Its x value depends on its auto-sized width.
            WordWrapCheckBox.Location = new Point(
                Size.Width - ControlScale.DPI(9) - CanclButton.Width - ControlScale.DPI(8) - SaveButton.Width
                - ControlScale.DPI(8) - ValidateButton.Width - ControlScale.DPI(18) - FindButton.Width
                - ControlScale.DPI(18) - WordWrapCheckBox.Width - ControlScale.DPI(100), 
                Editor.Top + Editor.Height + ControlScale.DPI(23));
            DefaultButton.Location = new Point(
                ControlScale.DPI(10), 
                Editor.Top + Editor.Height + ControlScale.DPI(16));
        }

        /// <summary>
        /// Completion provider registered on the editor's language in the constructor. It builds
        /// the tag list from CommentTags, and its text-change sink methods forward to protected
        /// virtual handlers.
        /// </summary>
        private class XmlDocCompletionProvider : CompletionProviderBase, IEditorDocumentTextChangeEventSink
        {
            /// <summary>
            /// Each row holds five strings. Index 0 is the tag name, which is both the list text
            /// and the match key after "&gt;". Index 1 is the HTML description, with {0} replaced
            /// by a color. Index 2 is the insertion text, with {0} replaced by "&lt;" or nothing.
            /// Index 3 is empty in every row. Index 4 is the closing text appended after "&gt;" is
            /// typed, and it is empty for tags whose insertion text already closes itself.
            /// </summary>
            private static readonly string[][] CommentTags =
                {
                    new[] { "summary",
                        "<b>summary</b> Element<br/><span style=\"color: {0};\">The tag is used to " +
                        "provide a brief description of the type or member.</span>", "{0}summary", string.Empty, "</summary>" }, 
                    new[] { "remarks",
                        "<b>remarks</b> Element<br/><span style=\"color: {0};\">The tag is used to provide a more " +
                        "detailed information about the type or member.</span>",
                        "{0}remarks", string.Empty, "</remarks>" },
                    new[] { "example",
                        "<b>example</b> Element<br/><span style=\"color: {0};\">The tag is used to " +
                        "define an example for a type or one of its members to show how it is used.</span>", "{0}example", string.Empty, 
                        "</example>" }, 
                    new[] { "returns",
                        "<b>returns</b> Element<br/><span style=\"color: {0};\">The tag is used to describe the " +
                        "return value of a method.</span>", "{0}returns", string.Empty, "</returns>" }, 
                    new[] { "value",
                        "<b>value</b> Element<br/><span style=\"color: {0};\">The tag is used to provide a more " +
                        "detailed description of a property value.</span>", "{0}value", string.Empty, "</value>" },
                    new[] { "exclude",
                        "<b>exclude</b> Element<br/><span style=\"color: {0};\">The tag is used to indicate that a " +
                        "particular type or member should be excluded from the documentation.</span>", 
                        "{0}exclude />", string.Empty, string.Empty },
                    new[] { "para", "<b>para</b> Element<br/><span style=\"color: {0};\">The block is used to " +
                        "start a new paragraph within other tags.</span>", "{0}para", string.Empty, "</para>" }, 
                    new[] { "c",
                        "<b>c</b> Element<br/><span style=\"color: {0};\">The tag is used to indicate that text " +
                        "within a description should be marked as code.</span>", "{0}c", string.Empty, "</c>" },
                    new[] { "see",
                        "<b>see</b> Element<br/><span style=\"color: {0};\">The tag lets you to insert an " +
                        "inline link.</span>", "{0}see cref=\"\"/>", string.Empty, string.Empty },
                    new[] { "seealso", "<b>seealso</b> Element<br/><span style=\"color: {0};\">The " +
                        "tag is used to create a link to another API topic or an external website within the " +
                        "<b>See Also</b> section of a topic.</span>", "{0}seealso cref=\"\"/>", string.Empty, "</seealso>" },
                    new[] { "param",
                        "<b>param</b> Element<br/><span style=\"color: {0};\">The tag is used " +
                        "to describe method parameters.</span>", 
                        "{0}param name=\"\"></param>", string.Empty, string.Empty },
                    new[] { "typeparam",
                        "<b>typeparam</b> Element<br/><span style=\"color: {0};\">The tag " +
                        "is used to describe generic parameters on generic types and methods.</span>", 
                        "{0}typeparam name=\"\"></typeparam>", string.Empty, string.Empty },
                    new[] { "paramref",
                        "<b>paramref</b> Element<br/><span style=\"color: {0};\">The tag is used " +
                        "to indicate that a word in the comments refers to a parameter, typically a method " +
                        "parameter.</span>", "{0}paramref name=\"\" />", 
                        string.Empty, string.Empty },
                    new[] { "typeparamref",
                        "<b>typeparamref</b> Element<br/><span style=\"color: {0};\">The tag " +
                        "is used to indicate that a word in the comments refers to a type parameter on a " +
                        "generic type.</span>", 
                        "{0}typeparamref name=\"\" />", string.Empty, string.Empty },
                    new[] { "exception",
                        "<b>exception</b> Element<br/><span style=\"color: {0};\">The tag " +
                        "is used to list exceptions that can be thrown by a type's member.</span>", 
                        "{0}exception cref=\"\"></exception>", string.Empty, string.Empty },
                    new[] { "permission",
                        "<b>permission</b> Element<br/><span style=\"color: {0};\">The tag " +
                        "is used to list define the permissions required to access a type or member.</span>", 
                        "{0}permission cref=\"\"></permission>", string.Empty, string.Empty },
                    new[] { "code",
                        "<b>code</b> Element<br/><span style=\"color: {0};\">The tag is used " +
                        "to indicate that a multi-line section of text should be formatted as a code block.</span>", 
                        "{0}code language=\"\"></code>", string.Empty, string.Empty },
                    new[] { "list",
                        "<b>list</b> Element<br/><span style=\"color: {0};\">The block describes " +
                        "content that should be displayed as a list or a table.</span>", "{0}list type=\"\"></list>", 
                        string.Empty, string.Empty },
                    new[] { "note",
                        "<b>note</b> Element<br/><span style=\"color: {0};\">The block is " +
                        "used to create a note-like section within a topic to draw attention to some important " +
                        "information.</span>", 
                        "{0}note type=\"\"></note>", string.Empty, string.Empty }
                };

            #region IEditorDocumentTextChangeEventSink Members

            /// <summary>
            /// Forwards to OnDocumentTextChanged, which a derived class can override.
            /// </summary>
            void IEditorDocumentTextChangeEventSink.NotifyDocumentTextChanged(
                SyntaxEditor editor, 
                EditorSnapshotChangedEventArgs e)
            {
                OnDocumentTextChanged(editor, e);
            }

            /// <summary>
            /// Forwards to OnDocumentTextChanging, which does nothing here.
            /// </summary>
            void IEditorDocumentTextChangeEventSink.NotifyDocumentTextChanging(
                SyntaxEditor editor, 
                EditorSnapshotChangingEventArgs e)
            {
                OnDocumentTextChanging(editor, e);
            }

            #endregion

            /// <summary>
            /// Reacts only to typed text equal to "&lt;" or "&gt;". Any other change, including one
            /// whose TypedText is null, returns at once.
            /// </summary>
            protected virtual void OnDocumentTextChanged(SyntaxEditor editor, EditorSnapshotChangedEventArgs e)
            {
                if (editor == null || e == null)
                {
                    return;
                }
                string change = e.TypedText;
                if ("<".Equals(change))
                {
                    // The "<" is already in the document, so the list is opened with insertTags
                    // false and the items do not add a second one. This is skipped when the
                    // language key is CSharp.
                    if (!editor.Document.Language.Key.Equals(SyntaxLanguageKey.CSharp))
                    {
                        ShowCompletionList(editor.ActiveView, false, false);
                    }
                    return;
                }
                if (!">".Equals(change))
                {
                    return;
                }

                // Moves the reader back to the typed ">" and reads the token there. The token text
                // is compared case-insensitively with each tag name.
                ITextSnapshotReader reader = editor.ActiveView.GetReader();
                reader.GoToPreviousCharacter('>');
                IToken token = reader.Token;
                if (token != null)
                {
                    string identifier = null;
                    int i = 0;
                    while (i < CommentTags.Length)
                    {
                        // On a match, i keeps the index of the matching row, and that index later
                        // selects the closing text.
                        if (string.Compare(CommentTags[i][0], reader.TokenText, StringComparison.CurrentCultureIgnoreCase) == 0)
                        {
                            identifier = reader.TokenText;
                            break;
                        }
                        i++;
                    }
                    if (!string.IsNullOrEmpty(identifier))
                    {
                        // Inserts the row's closing text at the end offset of the next token, then
                        // moves the caret to that offset. After typing ">" on a matched tag, the
                        // caret sits between the two tags. A row with empty closing text inserts
                        // nothing but still moves the caret.
                        reader.GoToNextToken();
                        token = reader.ReadToken();
                        int num = token.EndOffset;
                        editor.Document.InsertText(TextChangeTypes.Typing, num, CommentTags[i][4]);
                        editor.ActiveView.Selection.CaretOffset = num;
                    }
                }
            }

            protected virtual void OnDocumentTextChanging(SyntaxEditor editor, EditorSnapshotChangingEventArgs e)
            {
            }

            /// <summary>
            /// Opens the list without adding "&lt;", because insertTags is false.
            /// </summary>
            public override bool RequestSession(IEditorView view, bool canCommitWithoutPopup)
            {
                return ShowCompletionList(view, canCommitWithoutPopup, false);
            }

            /// <summary>
            /// Builds a new session on each call: one comment item plus one item for each of the 19
            /// CommentTags rows. The item count is therefore 20 and the method always opens the
            /// list and returns true. When insertTags is true, "{0}summary" becomes "&lt;summary";
            /// otherwise it becomes "summary". The comment item's insertion text before the caret
            /// is "!-- " and its text after the caret is " --&gt;".
            /// </summary>
            public bool ShowCompletionList(IEditorView view, bool canCommitWithoutPopup, bool insertTags)
            {
                CompletionSession session = new CompletionSession();
                session.Dismissed += OnSessionDismissed;
                session.CanCommitWithoutPopup = canCommitWithoutPopup;
                session.MatchOptions = CompletionMatchOptions.UseAcronyms;
                // Adding "!" and "-" as allowed characters lets "!--" be typed while the list
                // stays open and matching.
                session.AllowedCharacters.Add('!');
                session.AllowedCharacters.Add('-');
                // The description colors come from the background color of the registered Comment
                // style, converted to an HTML color string and placed into each {0}.
                IHighlightingStyleRegistry registry = AmbientHighlightingStyleRegistry.Instance;
                session.Items.Add(new CompletionItem(
                    "!--", new CommonImageSourceProvider(CommonImageKind.XmlComment), 
                    new HtmlContentProvider(string.Concat(
                        "<b>&lt;!-- --&gt;</b> Comment<br/><span style=\"color: ", 
                        registry.GetRegisteredStyle(DefaultHighlightingStyleKeys.Comment).BackColor.GetHtmlRgbaString(),
                        ";\">A comment.</span>")), string.Format("{0}!-- ", insertTags ? "<" : string.Empty), " -->"));
                for (int i = 0; i < CommentTags.Length; i++)
                {
                    session.Items.Add(new CompletionItem(
                        CommentTags[i][0], 
                        new CommonImageSourceProvider(CommonImageKind.XmlTag), 
                        new HtmlContentProvider(
                            string.Format(CommentTags[i][1], registry.GetRegisteredStyle(
                                DefaultHighlightingStyleKeys.Comment).BackColor.GetHtmlRgbaString())), 
                        string.Format(CommentTags[i][2], insertTags ? "<" : string.Empty), CommentTags[i][3]));
                }
                if (session.Items.Count > 0)
                {
                    IEditorViewScroller viewScroller = view.Scroller;
                    viewScroller.ScrollToCaret();
                    session.SortItems();
                    session.Open(view);
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Places the caret inside an inserted attribute value. If the selected item text
            /// contains a double quote after its first character, the caret moves back by the
            /// number of characters after that quote. For the 22-character text param
            /// name=""&gt;&lt;/param&gt;, the first quote is at index 11, so the caret moves back
            /// 22 - 11 - 1 = 10 characters and lands between the two quotes.
            /// </summary>
            private void OnSessionDismissed(object sender, EventArgs e)
            {
                CompletionSession session = sender as CompletionSession;
                if (session != null)
                {
                    string selectedItem = session.GetSelectedItemText();
                    if (!string.IsNullOrEmpty(selectedItem))
                    {
                        if (selectedItem.IndexOf('"') > 0)
                        {
                            session.View.Selection.CaretOffset =
                                session.View.Selection.CaretOffset
                                - (selectedItem.Length - selectedItem.IndexOf('"') - 1);
                        }
                    }
                }
            }
        }
    }
}
