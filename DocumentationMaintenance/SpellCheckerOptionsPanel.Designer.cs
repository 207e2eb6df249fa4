using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using TalreLio.Core.Utils;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.GhostDoc.Gui;
using TalreLio.Spelling.State;
using TalreLio.CodeItRight.Gui;

namespace DocumentationMaintenance
{
	internal class SpellCheckerOptionsPanel : UserControl, IDescribable
	{
		/// <summary>
		/// The page name.
		/// </summary>
		private const string SpellingPageName = "Spell Checker";

		/// <summary>
		/// Label "Dictionary".
		/// </summary>
		private Label dictionaryLabel;

		/// <summary>
		/// Max errors per document numeric field.
		/// </summary>
		private NumericUpDown maxErrorsPerDocumentNumericUpDown;

		/// <summary>
		/// Label "Max errors per document".
		/// </summary>
		private Label maxErrorsPerDocumentLabel;

		/// <summary>
		/// Max suggestion number numeric field.
		/// </summary>
		private NumericUpDown maxSuggestionNumberNumericUpDown;

		/// <summary>
		/// Label "Max suggestion number".
		/// </summary>
		private Label maxSuggestionNumberLabel;

		/// <summary>
		/// Spelling error color picture box.
		/// </summary>
		private PictureBox spellingErrorColorPictureBox;

		/// <summary>
		/// Spelling error color button.
		/// </summary>
		private Infragistics.Win.Misc.UltraButton spellingErrorColorButton;

		/// <summary>
		/// Spelling settings group box.
		/// </summary>
		private GroupBox spellingAppearanceGroupBox;

		/// <summary>
		/// Label "Spelling error color".
		/// </summary>
		private Label spellingErrorColorLabel;

		/// <summary>
		/// Spelling dictionary combo box.
		/// </summary>
		private ComboBox spellingDictionaryComboBox;

		/// <summary>
		/// User dictionary group box.
		/// </summary>
		private GroupBox dictionaryGroupBox;

		/// <summary>
		/// User dictionary text box.
		/// </summary>
		private FlatTextBox dictionaryTextBox;

		/// <summary>
		/// Dictionary hint picture box.
		/// </summary>
		private PictureBox dictionaryHintPictureBox;
		/// <summary>
		/// Super tooltip.
		/// </summary>
		private DevComponents.DotNetBar.SuperTooltip superTooltip;

		/// <summary>
		/// Super tooltip info.
		/// </summary>
		private DevComponents.DotNetBar.SuperTooltipInfo superTooltipInfo;

		/// <summary>
		/// The property service.
		/// </summary>
		private IPropertyService propertyService;

		/// <summary>
		/// The components container.
		/// </summary>
		private System.ComponentModel.Container components;

		/// <summary>
		/// Initializes a new instance of the <see cref="SpellCheckerOptionsPanel" /> class.
		/// </summary>
		public SpellCheckerOptionsPanel()
		{
			propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
			InitializeComponent();
			InitializeApplicationControls();
		}

		/// <summary>
		/// Buffer used to build the user dictionary text.
		/// </summary>
		private static readonly StringBuilder dictionaryStringBuilder
			= new StringBuilder(1048576);

		/// <summary>
		/// Gets the title the page is displayed with.
		/// </summary>
		/// <returns>The title of the page.</returns>
		public string Description2()
		{
			return SpellingPageName;
		}

		/// <summary>
		/// Releases the unmanaged resources used by the <see cref="SpellCheckerOptionsPanel"/> and optionally releases the managed resources.
		/// </summary>
		/// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				#region Components
				if(components != null)
				{
					components.Dispose();
				}
				#endregion
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			spellingAppearanceGroupBox = new GroupBox();
			maxErrorsPerDocumentLabel = new Label();
			maxErrorsPerDocumentNumericUpDown = new NumericUpDown();
			maxSuggestionNumberLabel = new Label();
			maxSuggestionNumberNumericUpDown = new NumericUpDown();
			spellingErrorColorLabel = new Label();
			spellingErrorColorPictureBox = new PictureBox();
			spellingErrorColorButton = new Infragistics.Win.Misc.UltraButton();
			dictionaryLabel = new Label();
			spellingDictionaryComboBox = new ComboBox();
			dictionaryGroupBox = new GroupBox();
			dictionaryTextBox = new FlatTextBox();
			dictionaryHintPictureBox = new PictureBox();
			superTooltip = new DevComponents.DotNetBar.SuperTooltip();
			spellingAppearanceGroupBox.SuspendLayout();
			SuspendLayout();
			// 
			// spellingAppearanceGroupBox
			// 
			spellingAppearanceGroupBox.Controls.AddRange(new Control[] {
																		   dictionaryLabel,
																		   spellingDictionaryComboBox,
																		   maxErrorsPerDocumentLabel,
																		   maxErrorsPerDocumentNumericUpDown,
																		   maxSuggestionNumberLabel,
																		   maxSuggestionNumberNumericUpDown,
																		   spellingErrorColorLabel,
																		   spellingErrorColorPictureBox,
																		   spellingErrorColorButton
																	   });
			spellingAppearanceGroupBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			spellingAppearanceGroupBox.Location = new System.Drawing.Point(18, 12);
			spellingAppearanceGroupBox.Name = "SpellingAppearanceGroupBox";
			spellingAppearanceGroupBox.Size = new System.Drawing.Size(286, 129);
			spellingAppearanceGroupBox.TabIndex = 0;
			spellingAppearanceGroupBox.TabStop = true;
			spellingAppearanceGroupBox.Text = SpellingPageName;
			// 
			// dictionaryLabel
			// 
			dictionaryLabel.AutoSize = true;
			dictionaryLabel.Location = new System.Drawing.Point(9, 21);
			dictionaryLabel.Name = "SpellingDictionaryLabel";
			dictionaryLabel.Size = new System.Drawing.Size(120, 22);
			dictionaryLabel.TabIndex = 1;
			dictionaryLabel.Text = "Dictionary: ";
			// 
			// spellingDictionaryComboBox
			// 
			spellingDictionaryComboBox.Location = new System.Drawing.Point(210, 17);
			spellingDictionaryComboBox.Name = "SpellingDictionaryComboBox";
			spellingDictionaryComboBox.Size = new System.Drawing.Size(85, 21);
			spellingDictionaryComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			spellingDictionaryComboBox.TabIndex = 2;
			// 
			// maxErrorsPerDocumentLabel
			// 
			maxErrorsPerDocumentLabel.AutoSize = true;
			maxErrorsPerDocumentLabel.Location = new System.Drawing.Point(9, 47);
			maxErrorsPerDocumentLabel.Name = "MaxErrorsPerDocumentLabel";
			maxErrorsPerDocumentLabel.Size = new System.Drawing.Size(120, 22);
			maxErrorsPerDocumentLabel.TabIndex = 3;
			maxErrorsPerDocumentLabel.Text = "Maximum errors per document: ";
			// 
			// maxErrorsPerDocumentNumericUpDown
			// 
			maxErrorsPerDocumentNumericUpDown.Location = new System.Drawing.Point(210, 44);
			maxErrorsPerDocumentNumericUpDown.Name = "MaxErrorsPerDocumentNumericUpDown";
			maxErrorsPerDocumentNumericUpDown.Size = new System.Drawing.Size(65, 22);
			maxErrorsPerDocumentNumericUpDown.TabIndex = 4;
			maxErrorsPerDocumentNumericUpDown.Minimum = 0;
			maxErrorsPerDocumentNumericUpDown.Maximum = 100000;
			// 
			// maxSuggestionNumberLabel
			// 
			maxSuggestionNumberLabel.AutoSize = true;
			maxSuggestionNumberLabel.Location = new System.Drawing.Point(9, 73);
			maxSuggestionNumberLabel.Name = "MaxSuggestionNumberLabel";
			maxSuggestionNumberLabel.Size = new System.Drawing.Size(120, 22);
			maxSuggestionNumberLabel.TabIndex = 5;
			maxSuggestionNumberLabel.Text = "Maximum number of suggestions: ";
			// 
			// maxSuggestionNumberNumericUpDown
			// 
			maxSuggestionNumberNumericUpDown.Location = new System.Drawing.Point(210, 71);
			maxSuggestionNumberNumericUpDown.Name = "MaxSuggestionNumberNumericUpDown";
			maxSuggestionNumberNumericUpDown.Size = new System.Drawing.Size(45, 22);
			maxSuggestionNumberNumericUpDown.TabIndex = 6;
			maxSuggestionNumberNumericUpDown.Minimum = 0;
			maxSuggestionNumberNumericUpDown.Maximum = 100;
			// 
			// spellingErrorColorLabel
			// 
			spellingErrorColorLabel.AutoSize = true;
			spellingErrorColorLabel.Location = new System.Drawing.Point(9, 99);
			spellingErrorColorLabel.Name = "SpellingErrorColorLabel";
			spellingErrorColorLabel.Size = new System.Drawing.Size(120, 22);
			spellingErrorColorLabel.TabIndex = 7;
			spellingErrorColorLabel.Text = "Spelling error color: ";
			// 
			// spellingErrorColorPictureBox
			// 
			spellingErrorColorPictureBox.BorderStyle = BorderStyle.FixedSingle;
			spellingErrorColorPictureBox.Location = new System.Drawing.Point(210, 97);
			spellingErrorColorPictureBox.Name = "SpellingErrorColorPictureBox";
			spellingErrorColorPictureBox.Size = new System.Drawing.Size(65, 21);
			spellingErrorColorPictureBox.TabIndex = 8;
			// 
			// spellingErrorColorButton
			// 
			spellingErrorColorButton.Location = new System.Drawing.Point(280, 97);
			spellingErrorColorButton.Name = "SpellingErrorColorButton";
			spellingErrorColorButton.Size = new System.Drawing.Size(80, 22);
			spellingErrorColorButton.Text = "Custom...";
			spellingErrorColorButton.TabIndex = 9;
			spellingErrorColorButton.Click += new EventHandler(SpellingErrorColorButtonClick);
			// 
			// dictionaryGroupBox
			// 
			dictionaryGroupBox.Controls.Add(dictionaryTextBox);
			dictionaryGroupBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			dictionaryGroupBox.Location = new System.Drawing.Point(18, 149);
			dictionaryGroupBox.Name = "DictionaryGroupBox";
			dictionaryGroupBox.Size = new System.Drawing.Size(252, 270);
			dictionaryGroupBox.TabIndex = 1;
			dictionaryGroupBox.TabStop = false;
			dictionaryGroupBox.Text = "User Dictionary:";
			// 
			// dictionaryTextBox
			// 
			dictionaryTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			dictionaryTextBox.Location = new System.Drawing.Point(8, 20);
			dictionaryTextBox.BackColor = SystemColors.Window;
			dictionaryTextBox.Name = "DictionaryTextBox";
			dictionaryTextBox.Size = new System.Drawing.Size(242, 239);
			dictionaryTextBox.TabIndex = 2;
			dictionaryTextBox.TextBox.Multiline = true;
			dictionaryTextBox.TextBox.AcceptsReturn = true;
			dictionaryTextBox.TextBox.Text = "";
			dictionaryTextBox.TextBox.WordWrap = false;
			dictionaryTextBox.BackColor = SystemColors.Window;
			dictionaryTextBox.TextBox.BackColor = SystemColors.Window;
			dictionaryTextBox.TextBox.ScrollBars = ScrollBars.Vertical;
			// 
			// dictionaryHintPictureBox
			// 
			dictionaryHintPictureBox.Location = new System.Drawing.Point(10, 149);
			dictionaryHintPictureBox.Name = "DictionaryHintPictureBox";
			dictionaryHintPictureBox.Size = new System.Drawing.Size(16, 16);
			dictionaryHintPictureBox.SizeMode = PictureBoxSizeMode.Zoom;
			dictionaryHintPictureBox.Image = UiResources.Hint;
			superTooltipInfo = new DevComponents.DotNetBar.SuperTooltipInfo();
			superTooltipInfo.FooterVisible = false;
			superTooltipInfo.HeaderText = " ";
			superTooltipInfo.HeaderVisible = true;
			superTooltipInfo.BodyText = "<p>Add one dictionary entry per line.</p>";
			superTooltip.SetSuperTooltip(dictionaryHintPictureBox, superTooltipInfo);
			superTooltip.Enabled = false;
			superTooltip.DefaultFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			superTooltip.LicenseKey = "DOTNETBAR-LICENSE-KEY";
			// 
			// SpellCheckerOptionsPanel
			// 
			Controls.AddRange(new Control[] {
											spellingAppearanceGroupBox,
											dictionaryGroupBox,
											dictionaryHintPictureBox
										});
			Dock = DockStyle.Fill;
			Font = new System.Drawing.Font("Tahoma", 8.25F);
			Name = "SpellingAppearancePanel";
			Resize += new EventHandler(SpellingAppearancePanelResize);
			Size = new System.Drawing.Size(424, 280);
			AutoScaleMode = AutoScaleMode.Font;
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			AutoScroll = false;
			spellingAppearanceGroupBox.ResumeLayout(false);
			ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Lays out the group boxes, the dictionary text box and the hint when the panel is resized.
		/// </summary>
		/// <param name="sender">The panel.</param>
		/// <param name="e">Empty.</param>
		private void SpellingAppearancePanelResize(object sender, EventArgs e)
		{
			spellingAppearanceGroupBox.Width = Width - spellingAppearanceGroupBox.Left;
			dictionaryGroupBox.Size = new System.Drawing.Size(Width - dictionaryGroupBox.Left - ControlScale.DPI(18), Height - spellingAppearanceGroupBox.Top - spellingAppearanceGroupBox.Height - ControlScale.DPI(20));
			this.dictionaryTextBox.Size = new System.Drawing.Size(dictionaryGroupBox.Width - this.dictionaryTextBox.Left - ControlScale.DPI(12), dictionaryGroupBox.Height - ControlScale.DPI(35));
			this.dictionaryHintPictureBox.Location = new System.Drawing.Point(dictionaryGroupBox.Left + dictionaryGroupBox.Width + ControlScale.DPI(2), dictionaryGroupBox.Top + ControlScale.DPI(8));
			this.superTooltipInfo.CustomSize = new System.Drawing.Size(ControlScale.DPI(100), ControlScale.DPI(70));
		}
		
		/// <summary>
		/// Lets the user pick the spelling error color.
		/// </summary>
		/// <param name="sender">The ColorButton.</param>
		/// <param name="e">Empty.</param>
		private void SpellingErrorColorButtonClick(object sender, EventArgs e)
		{
			ColorDialog colorDialog = new ColorDialog();
			colorDialog.Color = spellingErrorColorPictureBox.BackColor;
			if(colorDialog.ShowDialog(this) == DialogResult.OK)
			{
				spellingErrorColorPictureBox.BackColor = colorDialog.Color;
			}
		}

		/// <summary>
		/// Saves the changes made on this page.
		/// </summary>
		public new void Refresh()
		{
			IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(
				typeof(IPropertyService));

			// Save preferences
			propertyService.SetProperty("MaximumErrorsPerDocument",
				maxErrorsPerDocumentNumericUpDown.Value.ToString());
			propertyService.SetProperty("MaximumNumberOfSuggestions",
				maxSuggestionNumberNumericUpDown.Value.ToString());
			propertyService.SetProperty("SpellingErrorColor",
				ColorTranslator.ToHtml(spellingErrorColorPictureBox.BackColor));
			propertyService.SetProperty("CurrentSpellDictionary",
				spellingDictionaryComboBox.Text);

			SpellCheckerService spellCheckerService =
				(SpellCheckerService)ServiceManager.Services.GetService(typeof(SpellCheckerService));
			// Save user dictionary
			if(dictionaryTextBox.TextBox.Text.Trim().Length > 0)
			{
				string[] dictionaryEntries = dictionaryTextBox.TextBox.Text.Split(
					new string[] {Environment.NewLine}, StringSplitOptions.RemoveEmptyEntries);
				if(dictionaryEntries != null && dictionaryEntries.Length > 0)
				{
					Collection<IgnoreWord> newUserDictionary =
						new Collection<IgnoreWord>();
					foreach(string entry in dictionaryEntries)
					{
						newUserDictionary.Add(new IgnoreWord(entry.Trim()));
					}
					spellCheckerService.SpellKernel.UserDictionary = newUserDictionary;
				}
			}
			else
			{
				spellCheckerService.SpellKernel.UserDictionary = null;
			}
		}

		/// <summary>
		/// Sets all the current options at the appropriate places.
		/// </summary>
		private void InitializeApplicationControls()
		{
			IPropertyService propertyService =
				(IPropertyService)ServiceManager.Services.GetService(
				typeof(IPropertyService));
			maxErrorsPerDocumentNumericUpDown.Value =
				Convert.ToDecimal(propertyService.GetProperty("MaximumErrorsPerDocument",
				1000));
			maxSuggestionNumberNumericUpDown.Value =
				Convert.ToDecimal(propertyService.GetProperty("MaximumNumberOfSuggestions",
				10));
			spellingErrorColorPictureBox.BackColor = ColorTranslator.FromHtml(propertyService.GetProperty(
				"SpellingErrorColor", ColorTranslator.ToHtml(Color.Red)));

			// Dictionary
			string currentDictionary = propertyService.GetProperty("CurrentSpellDictionary", "en_US");
			// Clear spelling language list
			this.spellingDictionaryComboBox.Items.Clear();
			SpellCheckerService spellCheckerService = (SpellCheckerService)ServiceManager.Services.GetService(
				typeof(SpellCheckerService));
			// Fill the spelling language list
			if(spellCheckerService != null)
			{
				string[] availableDictionaries = spellCheckerService.LoadDictionaryFiles();
				if(availableDictionaries != null)
				{
					foreach(string dictionary in availableDictionaries)
					{
						this.spellingDictionaryComboBox.Items.Add(dictionary);
						if(dictionary.Equals(currentDictionary))
						{
							this.spellingDictionaryComboBox.SelectedIndex =
								this.spellingDictionaryComboBox.Items.Count - 1;
						}
					}
				}
			}

			// User dictionary
			this.dictionaryTextBox.TextBox.Text = string.Empty;
			dictionaryStringBuilder.Remove(0, dictionaryStringBuilder.Length);
			foreach(IgnoreWord word in spellCheckerService.SpellKernel.UserDictionary)
			{
				if(dictionaryStringBuilder.Length > 0)
				{
					dictionaryStringBuilder.Append(Environment.NewLine);
				}
				dictionaryStringBuilder.Append(word.Word);
			}
			this.dictionaryTextBox.TextBox.Text = dictionaryStringBuilder.ToString();
		}
	}
}
