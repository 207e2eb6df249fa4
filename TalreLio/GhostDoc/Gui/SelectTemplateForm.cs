/*
 * A modal dialog that lets the user pick a template library XML file, shows its name, author,
 * company and email in disabled text boxes, and records the chosen path in FileName. Reading and
 * checking go through two static helpers: LoadXmlDocument reads the whole file into an XmlDocument
 * or returns null, and IsValidTemplateFile requires a TemplateLibrary root with a product
 * attribute, six header elements and at least one named Rule. When the second constructor gets a
 * valid library path, it also copies each Rule element's text into the T4Template of the
 * same-named rule that FindRule finds in the RuleConfiguration passed in. The Browse button
 * repeats the header reading for a newly picked file but does not apply rule templates. OK and
 * Reset to Current both close with DialogResult.OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using TalreLio.CodeItRight.Gui;
using System.Xml;
using Infragistics.Win.Misc;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;

namespace TalreLio.GhostDoc.Gui
{
    /// <summary>
    /// Select a template form.
    /// </summary>
    public sealed class SelectTemplateForm : Form
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="SelectTemplateForm"/> class.
        /// </summary>
        /// <param name="configuration">The configuration the sets will be added to.</param>
        public SelectTemplateForm(RuleConfiguration configuration)
        {
            // The configuration is stored before InitializeComponent so that the second
            // constructor, which chains to this one, can search it for rules by name.
            ruleConfiguration = configuration;

            // Builds every control and wires the Browse, OK, Cancel and Reset click handlers; all
            // control fields are null until this has run, so nothing above it may touch them.
            InitializeComponent();

            // The path box starts empty; Browse uses a non-empty value here to choose the file
            // dialog's starting folder.
            outputFileTextBox.TextBox.Text = string.Empty;

            // The four header boxes are disabled so their text can only come from a loaded library
            // file, never from typing.
            libraryNameTextBox.Enabled = false;
            authorTextBox.Enabled = false;
            companyTextBox.Enabled = false;
            emailTextBox.Enabled = false;
            // OK starts disabled and is enabled once a valid library has been read.
            okButton.Enabled = false;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectTemplateForm"/> class.
        /// </summary>
        /// <param name="configuration">The configuration the sets will be added to.</param>
        /// <param name="templateLibraryFilePath">The template library file path.</param>
        public SelectTemplateForm(
            RuleConfiguration configuration, string templateLibraryFilePath) : this(configuration)
        {
            // A null or empty path leaves the dialog in its empty state, with OK disabled and no
            // rule templates changed.
            if (!string.IsNullOrEmpty(templateLibraryFilePath))
            {
                // IsValidTemplateFile loads the file and checks the required elements. An invalid
                // or missing file is ignored here without a message, unlike in Browse, which shows
                // an error.
                if (IsValidTemplateFile(templateLibraryFilePath))
                {
                    // The file is parsed a second time, because the validation call does not hand
                    // back its document.
                    XmlDocument xmlDocument = LoadXmlDocument(templateLibraryFilePath);

                    // Null here means the file could not be read or parsed after passing
                    // validation; the dialog then stays in its empty state.
                    if (xmlDocument != null)
                    {
                        // The path box shows the library whose templates are being applied below.
                        outputFileTextBox.TextBox.Text = templateLibraryFilePath;
                        // InnerText can be read directly from each of these four nodes because the
                        // validation above required each element to exist under a TemplateLibrary
                        // root with a product attribute.
                        libraryNameTextBox.TextBox.Text = xmlDocument.SelectSingleNode("/TemplateLibrary[@product]/Name").InnerText;
                        authorTextBox.TextBox.Text = xmlDocument.SelectSingleNode("/TemplateLibrary[@product]/Author").InnerText;
                        companyTextBox.TextBox.Text = xmlDocument.SelectSingleNode("/TemplateLibrary[@product]/Company").InnerText;
                        emailTextBox.TextBox.Text = xmlDocument.SelectSingleNode("/TemplateLibrary[@product]/Email").InnerText;

                        // A library read this way counts as a selection, so OK is enabled and
                        // FileName matches the path box.
                        okButton.Enabled = true;
                        FileName = templateLibraryFilePath;

                        // This is the same query the validation used. The null and count checks
                        // skip the loop when nothing matches.
                        XmlNodeList nodes = xmlDocument.SelectNodes("/TemplateLibrary[@product]/Rules/Rule[@Name]");
                        if (nodes != null
                            && nodes.Count > 0)
                        {
                            // Loop through all rules
                            foreach (XmlNode node in nodes)
                            {
                                // The cast yields null for any node that is not an element, and
                                // the check below skips such nodes.
                                XmlElement element = node as XmlElement;

                                if (element != null)
                                {
                                    // The [@Name] predicate in the query guarantees that this
                                    // attribute exists on every matched element.
                                    string ruleName = element.Attributes["Name"].Value;

                                    // Try to find the rule
                                    Rule rule = FindRule(
                                        ruleConfiguration, ruleName);

                                    // A rule name with no counterpart in the configuration is
                                    // skipped without notice. If the library lists the same name
                                    // twice, the later element wins because it overwrites the
                                    // earlier one.
                                    if (rule != null)
                                    {
                                        // InnerText joins all text inside the element, CDATA
                                        // included. It is written straight into the rule object
                                        // held by the configuration given to the constructor, so
                                        // the change is made when the dialog is constructed,
                                        // before it is shown.
                                        rule.T4Template = element.InnerText;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region Fields
        /// <summary>
        /// Holds the "{LibraryName}.templates.gdp.xml".
        /// </summary>
        private const string TemplateLibraryFileNameFormat = "{LibraryName}.templates.gdp.xml";

        /// <summary>
        /// Holds the template library path label.
        /// </summary>
        private Label outputFileLabel;

        /// <summary>
        /// Holds the template library path textbox.
        /// </summary>
        private FlatTextBox outputFileTextBox;

        /// <summary>
        /// Holds the browse button.
        /// </summary>
        private UltraButton browseButton;

        /// <summary>
        /// Holds the library name label.
        /// </summary>
        private Label libraryNameLabel;

        /// <summary>
        /// Holds the library name textbox.
        /// </summary>
        private FlatTextBox libraryNameTextBox;

        /// <summary>
        /// Holds the author label.
        /// </summary>
        private Label authorLabel;

        /// <summary>
        /// Holds the author textbox.
        /// </summary>
        private FlatTextBox authorTextBox;

        /// <summary>
        /// Holds the company label.
        /// </summary>
        private Label companyLabel;

        /// <summary>
        /// Holds the company textbox.
        /// </summary>
        private FlatTextBox companyTextBox;

        /// <summary>
        /// Holds the email label.
        /// </summary>
        private Label emailLabel;

        /// <summary>
        /// Holds the email textbox.
        /// </summary>
        private FlatTextBox emailTextBox;

        /// <summary>
        /// Holds the reset button.
        /// </summary>
        private UltraButton resetButton;

        /// <summary>
        /// Holds the OK button.
        /// </summary>
        private UltraButton okButton;

        /// <summary>
        /// Holds the cancel button.
        /// </summary>
        private UltraButton cancelBtn;

        /// <summary>
        /// Holds the error provider.
        /// </summary>
        private ErrorProvider errorProvider;

        /// <summary>
        /// Used for Form design.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// Holds the rule configuration.
        /// </summary>
        private RuleConfiguration ruleConfiguration;

        /// <summary>
        /// Holds the resulting file name.
        /// </summary>
        private string fileName;
        #endregion

        #region Properties
        /// <summary>
        /// The string builder to use.
        /// </summary>
        private static readonly StringBuilder stringBuilder =
            new StringBuilder(1024);

        /// <summary>
        /// Gets or sets the file name.
        /// </summary>
        /// <value>The name of the file.</value>
        public string FileName
        {
            get
            {
                return fileName;
            }
            set
            {
                // Only the constructor and Browse set this, and only for a file that passed
                // validation; an invalid Browse pick leaves the previous value.
                fileName = value;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Cleans up resources held by this instance.
        /// </summary>
        /// <param name="disposing">
        /// 	<c>true</c> if the method is called within 'Dispose', otherwise <c>false</c>.</param>
        protected override void Dispose(bool disposing)
        {
            // The designer container, which holds the ErrorProvider, is disposed only on explicit
            // disposal; a finalizer call skips it because managed objects may already be gone.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            // The base Form disposes the controls in its Controls collection, so they need no
            // separate handling here.
            base.Dispose(disposing);
        }
        
        /// <summary>
        /// Initializes the components.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();

            errorProvider = new ErrorProvider(components);

            outputFileLabel = new Label();
            outputFileTextBox = new FlatTextBox();
            browseButton = new UltraButton();
            libraryNameLabel = new Label();
            libraryNameTextBox = new FlatTextBox();
            authorLabel = new Label();
            authorTextBox = new FlatTextBox();
            companyLabel = new Label();
            companyTextBox = new FlatTextBox();
            emailLabel = new Label();
            emailTextBox = new FlatTextBox();
            okButton = new UltraButton();
            cancelBtn = new UltraButton();
            resetButton = new UltraButton();

            ((ISupportInitialize)errorProvider).BeginInit();
            SuspendLayout();

            errorProvider.BlinkStyle = ErrorBlinkStyle.NeverBlink;
            errorProvider.ContainerControl = this;

            // Output file label
            outputFileLabel.AutoSize = true;
            outputFileLabel.Location = new Point(10, 10);
            outputFileLabel.Name = "OutputFileLabel";
            outputFileLabel.Size = new Size(116, 13);
            outputFileLabel.TabIndex = 1;
            outputFileLabel.Text = "&Template Library Path:";

            // Output file text box
            outputFileTextBox.BackColor = SystemColors.Window;
            outputFileTextBox.Location = new Point(10, 28);
            outputFileTextBox.Name = "OutputFileTextBox";
            outputFileTextBox.Size = new Size(322, 22);
            outputFileTextBox.TabIndex = 2;

            browseButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            browseButton.Location = new Point(335, 27);
            browseButton.Name = "BrowseButton";
            browseButton.Size = new Size(74, 25);
            browseButton.TabIndex = 3;
            browseButton.Text = "&Browse...";
            browseButton.Click += new EventHandler(BrowseButtonOnClick);

            // Library name label
            libraryNameLabel.AutoSize = true;
            libraryNameLabel.Location = new Point(10, 64);
            libraryNameLabel.Name = "LibraryNameLabel";
            libraryNameLabel.Size = new Size(74, 13);
            libraryNameLabel.TabIndex = 4;
            libraryNameLabel.Text = "&Library Name:";

            // Library name text box
            libraryNameTextBox.BackColor = SystemColors.Window;
            libraryNameTextBox.Location = new Point(10, 80);
            libraryNameTextBox.Name = "LibraryNameTextBox";
            libraryNameTextBox.Size = new Size(399, 22);
            libraryNameTextBox.TabIndex = 5;

            // Author label
            authorLabel.AutoSize = true;
            authorLabel.Location = new Point(12, 110);
            authorLabel.Name = "AuthorLabel";
            authorLabel.Size = new Size(44, 13);
            authorLabel.TabIndex = 6;
            authorLabel.Text = "&Author:";

            // Author text box
            authorTextBox.BackColor = SystemColors.Window;
            authorTextBox.Location = new Point(10, 126);
            authorTextBox.Name = "AuthorTextBox";
            authorTextBox.Size = new Size(399, 22);
            authorTextBox.TabIndex = 7;

            // Company label
            companyLabel.AutoSize = true;
            companyLabel.Location = new Point(10, 157);
            companyLabel.Name = "CompanyLabel";
            companyLabel.Size = new Size(56, 13);
            companyLabel.TabIndex = 8;
            companyLabel.Text = "&Company:";

            // Company text box
            companyTextBox.BackColor = SystemColors.Window;
            companyTextBox.Location = new Point(10, 173);
            companyTextBox.Name = "CompanyTextBox";
            companyTextBox.Size = new Size(399, 22);
            companyTextBox.TabIndex = 9;

            // Email label
            emailLabel.AutoSize = true;
            emailLabel.Location = new Point(12, 204);
            emailLabel.Name = "EmailLabel";
            emailLabel.Size = new Size(35, 13);
            emailLabel.TabIndex = 10;
            emailLabel.Text = "&Email:";

            // Email text box
            emailTextBox.BackColor = SystemColors.Window;
            emailTextBox.Location = new Point(10, 220);
            emailTextBox.Name = "EmailTextBox";
            emailTextBox.Size = new Size(399, 22);
            emailTextBox.TabIndex = 11;

            // OK button
            okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            okButton.Location = new Point(258, 267);
            okButton.Name = "OKButton";
            okButton.Size = new Size(74, 25);
            okButton.TabIndex = 13;
            okButton.Text = "OK";
            okButton.Click += new EventHandler(OkButtonOnClick);

            // Cancel button
            cancelBtn.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            cancelBtn.DialogResult = DialogResult.Cancel;
            cancelBtn.Location = new Point(335, 267);
            cancelBtn.Name = "CancelBtn";
            cancelBtn.Size = new Size(74, 25);
            cancelBtn.TabIndex = 14;
            cancelBtn.Text = "Cancel";
            cancelBtn.Click += new EventHandler(CancelBtnOnClick);

            resetButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            resetButton.Location = new Point(10, 267);
            resetButton.Name = "ResetButton";
            resetButton.Size = new Size(104, 25);
            resetButton.TabIndex = 12;
            resetButton.Text = "&Reset to Current";
            resetButton.Click += new EventHandler(ResetButtonOnClick);

            // Dialog settings
            this.AcceptButton = okButton;
            this.CancelButton = cancelBtn;
            this.ClientSize = new Size(419, 304);

            this.Controls.Add(okButton);
            this.Controls.Add(cancelBtn);
            this.Controls.Add(resetButton);

            this.Controls.Add(outputFileLabel);
            this.Controls.Add(outputFileTextBox);
            this.Controls.Add(browseButton);

            this.Controls.Add(libraryNameLabel);
            this.Controls.Add(libraryNameTextBox);

            this.Controls.Add(authorLabel);
            this.Controls.Add(authorTextBox);

            this.Controls.Add(companyLabel);
            this.Controls.Add(companyTextBox);

            this.Controls.Add(emailLabel);
            this.Controls.Add(emailTextBox);

            this.Font = new Font("Tahoma", 8.25F);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectTemplateForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "GhostDoc Pro - Choose Template Library";

            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            ((ISupportInitialize)errorProvider).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Determines whether the a selected file is a valid template file.
        /// </summary>
        /// <param name="templateFilePath">The template file path.</param>
        /// <returns>
        ///   <c>true</c> if [is valid template file] [the specified template file path]; otherwise, <c>false</c>.
        /// </returns>
        internal static bool IsValidTemplateFile(string templateFilePath)
        {
            // Any exception thrown while checking is logged and turned into false, so callers only
            // ever see true or false.
            try
            {
                // A missing path returns false. This includes a name typed into the file dialog
                // that does not exist.
                if (File.Exists(templateFilePath))
                {
                    // The document loaded here is used only for the checks and then dropped;
                    // callers load the file again when they need its content.
                    XmlDocument xmlDocument = LoadXmlDocument(templateFilePath);

                    // All six header elements must be direct children of a TemplateLibrary root
                    // that carries a product attribute, whose value is not checked. For example, a
                    // root without Version, or one without the product attribute, fails here even
                    // if rules are present. An element that exists but is empty still passes.
                    if (xmlDocument != null
                        && xmlDocument.SelectSingleNode("/TemplateLibrary[@product]/Name") != null
                        && xmlDocument.SelectSingleNode("/TemplateLibrary[@product]/Company") != null
                        && xmlDocument.SelectSingleNode("/TemplateLibrary[@product]/Author") != null
                        && xmlDocument.SelectSingleNode("/TemplateLibrary[@product]/ModificationDate") != null
                        && xmlDocument.SelectSingleNode("/TemplateLibrary[@product]/Email") != null
                        && xmlDocument.SelectSingleNode("/TemplateLibrary[@product]/Version") != null)
                    {
                        // At least one Rule under Rules must carry a Name attribute. Rule elements
                        // without one are not counted, so a library of only unnamed rules is
                        // rejected.
                        XmlNodeList nodes = xmlDocument.SelectNodes("/TemplateLibrary[@product]/Rules/Rule[@Name]");
                        if (nodes != null
                            && nodes.Count > 0)
                        {
                            // True means only that the structure is present; the text of the
                            // elements, including an empty name, is not checked.
                            return true;
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                // Log the exception
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }

            // Reached when any check fails or an exception was caught and logged.
            return false;
        }

        /// <summary>
        /// Gets the name of the library from the template library file.
        /// </summary>
        /// <param name="templateFilePath">The template file path.</param>
        /// <returns>The name of the library.</returns>
        public static string GetLibraryName(string templateFilePath)
        {
            // A null or empty path returns an empty string without touching the disk.
            if (!string.IsNullOrEmpty(templateFilePath))
            {
                // This does not run IsValidTemplateFile first; it relies on LoadXmlDocument
                // returning null for a missing, empty or unparsable file.
                XmlDocument xmlDocument = LoadXmlDocument(templateFilePath);
                if (xmlDocument != null)
                {
                    // The text of the Name element is returned as stored in the file.
                    return xmlDocument.SelectSingleNode("/TemplateLibrary[@product]/Name").InnerText;
                }
            }

            // Also reached when the file could not be loaded.
            return string.Empty;
        }
        #endregion

        #region Event Handling
        /// <summary>
        /// Handles the OnClick event of the browseButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void BrowseButtonOnClick(object sender, EventArgs e)
        {
            // The project service supplies the open solution, which is used only to choose a
            // starting folder; a null solution is handled below.
            ISolution solution = ((IProjectService)ServiceManager.Services.GetService(typeof(IProjectService))).CurrentOpenSolution;

            // Prompt the user to choose location and name for the sets
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.AddExtension = true;
                // Only files ending in the template library's double extension,
                // .templates.gdp.xml, are listed.
                dialog.Filter = "Template Library (*.templates.gdp.xml) | *.templates.gdp.xml";
                // The dialog does not enforce existence. A name that does not exist passes through
                // and is rejected by IsValidTemplateFile, with the error message below.
                dialog.CheckFileExists = false;

                // Set the initial directory
                if (outputFileTextBox.TextBox.Text.Length > 0)
                {
                    // Starts in the folder of the path already shown, so a second Browse reopens
                    // where the last valid library was.
                    dialog.InitialDirectory = Path.GetDirectoryName(outputFileTextBox.TextBox.Text);
                }
                else if (solution != null
                         && solution.Location != null)
                {
                    // Otherwise the folder holding the open solution is used, but only if it still
                    // exists. When neither case applies, the dialog's own default folder is used.
                    if (Directory.Exists(Path.GetDirectoryName(solution.Location)))
                    {
                        dialog.InitialDirectory = Path.GetDirectoryName(solution.Location);
                    }
                }
                // Restores the process's current directory after the user navigates, so relative
                // paths used elsewhere are not affected by the dialog.
                dialog.RestoreDirectory = true;

                // Show the dialog
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    // This chosen path drives validation, loading and FileName below.
                    string selectedFilePath = dialog.FileName;

                    // Validation happens before any field changes, so an invalid pick leaves the
                    // previous library's details on screen.
                    if (IsValidTemplateFile(selectedFilePath))
                    {
                        // The path is written here and again below with the same value; this first
                        // write keeps it shown even if the reload returns null.
                        outputFileTextBox.TextBox.Text = dialog.FileName;
                        // Re-parses the file for its header values, since IsValidTemplateFile
                        // discards its document.
                        XmlDocument xmlDocument = LoadXmlDocument(selectedFilePath);

                        // Null means the file became unreadable after validation; the header boxes
                        // then keep their previous text and OK keeps its previous state.
                        if (xmlDocument != null)
                        {
                            outputFileTextBox.TextBox.Text = selectedFilePath;
                            // Each header node is known to exist because the validation above
                            // required it.
                            libraryNameTextBox.TextBox.Text = xmlDocument.SelectSingleNode("/TemplateLibrary[@product]/Name").InnerText;
                            authorTextBox.TextBox.Text = xmlDocument.SelectSingleNode("/TemplateLibrary[@product]/Author").InnerText;
                            companyTextBox.TextBox.Text = xmlDocument.SelectSingleNode("/TemplateLibrary[@product]/Company").InnerText;
                            emailTextBox.TextBox.Text = xmlDocument.SelectSingleNode("/TemplateLibrary[@product]/Email").InnerText;

                            // OK is enabled only once the header fields have been filled from a
                            // valid file.
                            okButton.Enabled = true;
                        }

                        // FileName is set whenever validation passed, even if the reload returned
                        // null. No rule templates are applied for a file picked here.
                        FileName = dialog.FileName;
                    }
                    else
                    {
                        // An invalid pick disables OK but keeps the previous FileName and header
                        // text.
                        okButton.Enabled = false;

                        // The returned result is not used. The box only reports the failing path,
                        // with Platform.GhostDoc.VersionIndependentName as its caption.
                        DialogResult result = MessageBox.Show(
                            this,
                            "The Template Library file \"" + selectedFilePath + "\" is invalid.",
                            Platform.GhostDoc.VersionIndependentName,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Handles the TextChanged event of the outputFileTextBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OutputFileTextBoxOnTextChanged(object sender, EventArgs e)
        {
            ValidateData();
        }

        /// <summary>
        /// Handles the OnClick event of the resetButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void ResetButtonOnClick(object sender, EventArgs e)
        {
            // Set the library name
            libraryNameTextBox.TextBox.Text = "{Current}";

            // Set the dialog result
            DialogResult = DialogResult.OK;

            // Close this dialog
            Close();
        }

        /// <summary>
        /// Handles the OnClick event of the cancelBtn control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void CancelBtnOnClick(object sender, EventArgs e)
        {
            // Set the dialog result
            DialogResult = DialogResult.Cancel;

            // Close this form
            Close();
        }

        /// <summary>
        /// Handles the OnClick event of the okButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OkButtonOnClick(object sender, EventArgs e)
        {
            // OK only sets the result. Templates, if any, were applied by the constructor, and
            // FileName holds the last valid library chosen.
            DialogResult = DialogResult.OK;

            // Closing ends the modal loop, and ShowDialog returns DialogResult.OK to the caller.
            Close();
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Validates the configuration data.
        /// </summary>
        private void ValidateData()
        {
            if (outputFileTextBox.TextBox.Text.Trim().Length == 0)
            {
                okButton.Enabled = false;
            }
            else
            {
                okButton.Enabled = true;
            }
        }
        #endregion

        #region Private static methods
        /// <summary>
        /// Gets a global property value.
        /// </summary>
        /// <param name="propertyName">The property name.</param>
        /// <returns>The value of the property or an empty string if not found.</returns>
        private static string GetGlobalPropertyValue(string propertyName)
        {
            GlobalProperty[] globalProperties = ((IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService))).GetGlobalProperties();
            if (globalProperties != null)
            {
                for (int i = 0, count = globalProperties.Length; i < count; i++)
                {
                    GlobalProperty globalProperty = globalProperties[i];
                    if (globalProperty.Name == propertyName)
                    {
                        return globalProperty.Value;
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Tries to load the file as an <see cref="XmlDocument"/>.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns>The <see cref="XmlDocument"/> or <c>null</c>.</returns>
        private static XmlDocument LoadXmlDocument(string filePath)
        {
            // Any exception, such as access denied, a file held open elsewhere or malformed XML,
            // is logged and turned into a null result.
            try
            {
                string libraryContent = string.Empty;

                // Helps to load the library
                if (File.Exists(filePath))
                {
                    // Creates a new streamer
                    using (FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.None))
                    {
                        // The stream above is opened with FileShare.None, so if another process
                        // already has the file open, the open throws and this method returns null.
                        // The reader decodes as UTF-8 unless a byte order mark says otherwise.
                        using (StreamReader sr = new StreamReader(fileStream))
                        {
                            // The whole file is read and trimmed before parsing, so whitespace
                            // before the XML declaration does not make LoadXml fail.
                            libraryContent = sr.ReadToEnd().Trim();
                        }
                    }

                    // A file that is empty or holds only whitespace yields null without an
                    // exception.
                    if (libraryContent.Length > 0)
                    {
                        XmlDocument xmlDocument = new XmlDocument();
                        // With no resolver, any external DTD or entity the document references is
                        // not fetched from disk or network.
                        xmlDocument.XmlResolver = null;
                        // LoadXml throws an XmlException on malformed content, which the catch
                        // below logs before null is returned.
                        xmlDocument.LoadXml(libraryContent);
                        return xmlDocument;
                    }
                }
            }
            catch (Exception ex)
            {
                // Log the exception
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }

            // Reached for a missing file, empty content or any caught exception.
            return null;
        }

        /// <summary>
        /// Tries to get the associated rule.
        /// </summary>
        /// <param name="configuration">The configuration object.</param>
        /// <param name="ruleName">Rule name to look for.</param>
        /// <returns>The found rule or <c>null</c>.</returns>
        private static Rule FindRule(RuleConfiguration configuration, string ruleName)
        {
            // Searches the configuration's rule collections one after another in a fixed order and
            // returns the first rule whose name matches. For example, if both FileRules and
            // MethodRules held a rule named X, the one in FileRules is returned.
            Rule keyValuePair = null;

            // Each collection is skipped when it is null or empty, so FindByName is only called on
            // a non-empty collection.
            if (configuration.FileRules != null)
            {
                if (configuration.FileRules.Count > 0)
                {
                    // A null result from FindByName means no match here, and the search moves on
                    // to the next collection.
                    keyValuePair = configuration.FileRules.FindByName(ruleName);
                    if (keyValuePair != null)
                    {
                        return keyValuePair;
                    }
                }
            }

            if (configuration.NamespaceRules != null)
            {
                if (configuration.NamespaceRules.Count > 0)
                {
                    keyValuePair = configuration.NamespaceRules.FindByName(ruleName);
                    if (keyValuePair != null)
                    {
                        return keyValuePair;
                    }
                }
            }

            if (configuration.ClassRules != null)
            {
                if (configuration.ClassRules.Count > 0)
                {
                    keyValuePair = configuration.ClassRules.FindByName(ruleName);
                    if (keyValuePair != null)
                    {
                        return keyValuePair;
                    }
                }
            }

            if (configuration.InterfaceRules != null)
            {
                if (configuration.InterfaceRules.Count > 0)
                {
                    keyValuePair = configuration.InterfaceRules.FindByName(ruleName);
                    if (keyValuePair != null)
                    {
                        return keyValuePair;
                    }
                }
            }

            if (configuration.StructRules != null)
            {
                if (configuration.StructRules.Count > 0)
                {
                    keyValuePair = configuration.StructRules.FindByName(ruleName);
                    if (keyValuePair != null)
                    {
                        return keyValuePair;
                    }
                }
            }

            if (configuration.EnumRules != null)
            {
                if (configuration.EnumRules.Count > 0)
                {
                    keyValuePair = configuration.EnumRules.FindByName(ruleName);
                    if (keyValuePair != null)
                    {
                        return keyValuePair;
                    }
                }
            }

            if (configuration.DelegateRules != null)
            {
                if (configuration.DelegateRules.Count > 0)
                {
                    keyValuePair = configuration.DelegateRules.FindByName(ruleName);
                    if (keyValuePair != null)
                    {
                        return keyValuePair;
                    }
                }
            }

            if (configuration.FieldRules != null)
            {
                if (configuration.FieldRules.Count > 0)
                {
                    keyValuePair = configuration.FieldRules.FindByName(ruleName);
                    if (keyValuePair != null)
                    {
                        return keyValuePair;
                    }
                }
            }

            if (configuration.EventRules != null)
            {
                if (configuration.EventRules.Count > 0)
                {
                    keyValuePair = configuration.EventRules.FindByName(ruleName);
                    if (keyValuePair != null)
                    {
                        return keyValuePair;
                    }
                }
            }

            if (configuration.PropertyRules != null)
            {
                if (configuration.PropertyRules.Count > 0)
                {
                    keyValuePair = configuration.PropertyRules.FindByName(ruleName);
                    if (keyValuePair != null)
                    {
                        return keyValuePair;
                    }
                }
            }

            if (configuration.IndexerRules != null)
            {
                if (configuration.IndexerRules.Count > 0)
                {
                    keyValuePair = configuration.IndexerRules.FindByName(ruleName);
                    if (keyValuePair != null)
                    {
                        return keyValuePair;
                    }
                }
            }

            if (configuration.ConstructorRules != null)
            {
                if (configuration.ConstructorRules.Count > 0)
                {
                    keyValuePair = configuration.ConstructorRules.FindByName(ruleName);
                    if (keyValuePair != null)
                    {
                        return keyValuePair;
                    }
                }
            }

            if (configuration.MethodRules != null)
            {
                if (configuration.MethodRules.Count > 0)
                {
                    keyValuePair = configuration.MethodRules.FindByName(ruleName);
                    if (keyValuePair != null)
                    {
                        return keyValuePair;
                    }
                }
            }

            // The JavaScript and then TypeScript collections are searched after all the other
            // collections, so a name that matches an earlier collection never reaches these.
            if (configuration.JavaScriptVarialbeRules != null)
            {
                if (configuration.JavaScriptVarialbeRules.Count > 0)
                {
                    keyValuePair = configuration.JavaScriptVarialbeRules.FindByName(ruleName);
                    if (keyValuePair != null)
                    {
                        return keyValuePair;
                    }
                }
            }

            if (configuration.JavaScriptFunctionRules != null)
            {
                if (configuration.JavaScriptFunctionRules.Count > 0)
                {
                    keyValuePair = configuration.JavaScriptFunctionRules.FindByName(ruleName);
                    if (keyValuePair != null)
                    {
                        return keyValuePair;
                    }
                }
            }

            if (configuration.TypeScriptClassRules != null)
            {
                if (configuration.TypeScriptClassRules.Count > 0)
                {
                    keyValuePair = configuration.TypeScriptClassRules.FindByName(ruleName);
                    if (keyValuePair != null)
                    {
                        return keyValuePair;
                    }
                }
            }

            if (configuration.TypeScriptInterfaceRules != null)
            {
                if (configuration.TypeScriptInterfaceRules.Count > 0)
                {
                    keyValuePair = configuration.TypeScriptInterfaceRules.FindByName(ruleName);
                    if (keyValuePair != null)
                    {
                        return keyValuePair;
                    }
                }
            }

            if (configuration.TypeScriptEnumRules != null)
            {
                if (configuration.TypeScriptEnumRules.Count > 0)
                {
                    keyValuePair = configuration.TypeScriptEnumRules.FindByName(ruleName);
                    if (keyValuePair != null)
                    {
                        return keyValuePair;
                    }
                }
            }

            if (configuration.TypeScriptConstructorRules != null)
            {
                if (configuration.TypeScriptConstructorRules.Count > 0)
                {
                    keyValuePair = configuration.TypeScriptConstructorRules.FindByName(ruleName);
                    if (keyValuePair != null)
                    {
                        return keyValuePair;
                    }
                }
            }

            if (configuration.TypeScriptPropertyRules != null)
            {
                if (configuration.TypeScriptPropertyRules.Count > 0)
                {
                    keyValuePair = configuration.TypeScriptPropertyRules.FindByName(ruleName);
                    if (keyValuePair != null)
                    {
                        return keyValuePair;
                    }
                }
            }

            if (configuration.TypeScriptIndexerRules != null)
            {
                if (configuration.TypeScriptIndexerRules.Count > 0)
                {
                    keyValuePair = configuration.TypeScriptIndexerRules.FindByName(ruleName);
                    if (keyValuePair != null)
                    {
                        return keyValuePair;
                    }
                }
            }

            if (configuration.TypeScriptMethodRules != null)
            {
                if (configuration.TypeScriptMethodRules.Count > 0)
                {
                    keyValuePair = configuration.TypeScriptMethodRules.FindByName(ruleName);
                    if (keyValuePair != null)
                    {
                        return keyValuePair;
                    }
                }
            }

            if (configuration.TypeScriptMemberVariableRules != null)
            {
                if (configuration.TypeScriptMemberVariableRules.Count > 0)
                {
                    keyValuePair = configuration.TypeScriptMemberVariableRules.FindByName(ruleName);
                    if (keyValuePair != null)
                    {
                        return keyValuePair;
                    }
                }
            }

            // The last collection returns its result directly, whether it is a match or null.
            if (configuration.TypeScriptVariableRules != null)
            {
                if (configuration.TypeScriptVariableRules.Count > 0)
                {
                    keyValuePair = configuration.TypeScriptVariableRules.FindByName(ruleName);
                    return keyValuePair;
                }
            }

            // Null when no collection held the name, or when every collection was null or empty.
            return keyValuePair;
        }
        #endregion
    }
}
