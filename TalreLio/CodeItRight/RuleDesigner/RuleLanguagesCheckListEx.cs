/*
 * A pop-up editor for a Languages flags value, made of an Any box and five language boxes whose
 * Tag holds a Languages member name. Setting Value pushes the flags into the boxes, while
 * UpdateValue and the OK button read the boxes back by parsing each tag and ORing the ticked
 * flags. The Any box and the language boxes keep each other in step through two CheckedChanged
 * handlers guarded by _blockUpdate. OK and Cancel act only while ParentContainer is set: OK raises
 * ValueChanged and closes the container, and Cancel only closes it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.Misc;
using TalreLio.CodeObjectModel;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Gui;

namespace TalreLio.CodeItRight.RuleDesigner
{
    public sealed class RuleLanguagesCheckListEx : FramedViewControl
    {
        /// <summary>
        /// The left column of boxes starts at x=10 and the second column at x=94. Rows start at y=7
        /// and are 24 pixels apart.
        /// </summary>
        private const int checkBoxPosX = 10;
        private const int checkBoxPosY = 7;

        /// <summary>
        /// Backing delegate for ValueChanged, changed only through the compare-exchange loops in
        /// its accessors.
        /// </summary>
        private EventHandler valueChanged;
        private System.Windows.Forms.CheckBox allCheckBox;
        private System.Windows.Forms.CheckBox VBNETCheckBox;
        private System.Windows.Forms.CheckBox CharpCheckBox;
        private System.Windows.Forms.CheckBox JavaScriptCheckBox;
        private System.Windows.Forms.CheckBox HtmlCheckBox;
        private System.Windows.Forms.CheckBox XamlCheckBox;
        private System.Windows.Forms.Panel mainPanel;
        private Infragistics.Win.Misc.UltraButton okButton;
        private Infragistics.Win.Misc.UltraButton cancelButton;
        /// <summary>
        /// True while a handler is changing other boxes, so that the CheckedChanged events those
        /// changes raise do not run the handlers again.
        /// </summary>
        private bool _blockUpdate;
        private UltraPopupControlContainer _parentContainer;
        private Container components = null;

        private Languages _value = Languages.All;

        /// <summary>
        /// Each accessor builds a new delegate from a snapshot and stores it only if the field
        /// still holds that snapshot. Otherwise it retries with the current value, so concurrent
        /// add and remove calls cannot overwrite each other.
        /// </summary>
        public event EventHandler ValueChanged
        {
            add
            {
                EventHandler oldEvent;

                EventHandler listener = valueChanged;

                do
                {

                    oldEvent = listener;

                    EventHandler t = (EventHandler)Delegate.Combine(oldEvent, value);

                    listener = System.Threading.Interlocked.CompareExchange(
                        ref valueChanged, t, oldEvent);

                }
                while (listener != oldEvent);
            }
            remove
            {
                EventHandler oldEvent;

                EventHandler listener = valueChanged;

                do
                {

                    oldEvent = listener;

                    EventHandler t = (EventHandler)Delegate.Remove(oldEvent, value);

                    listener = System.Threading.Interlocked.CompareExchange(
                        ref valueChanged, t, oldEvent);

                }
                while (listener != oldEvent);
            }
        }

        /// <summary>
        /// OK and Cancel do nothing while this is null.
        /// </summary>
        public UltraPopupControlContainer ParentContainer
        {
            get { return _parentContainer; }
            set { _parentContainer = value; }
        }

        /// <summary>
        /// Reports the Any box itself, which can differ from whether Value equals Languages.All.
        /// </summary>
        public bool CheckedAll
        {
            get { return allCheckBox.Checked; }
        }

        public Languages Value
        {
            get
            {
                return _value;
            }
            // Stores the flags and refreshes the boxes, but does not raise ValueChanged.
            set
            {
                _value = value;
                SynchronizeValueWithControls();
            }
        }

        public RuleLanguagesCheckListEx()
        {

            // This call is required by the Windows Form Designer.
            InitializeComponent();
        }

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

        private void InitializeComponent()
        {
            this.allCheckBox = new System.Windows.Forms.CheckBox();
            this.VBNETCheckBox = new System.Windows.Forms.CheckBox();
            this.CharpCheckBox = new System.Windows.Forms.CheckBox();
            this.JavaScriptCheckBox = new System.Windows.Forms.CheckBox();
            this.HtmlCheckBox = new System.Windows.Forms.CheckBox();
            this.XamlCheckBox = new System.Windows.Forms.CheckBox();
            this.okButton = new Infragistics.Win.Misc.UltraButton();
            this.cancelButton = new Infragistics.Win.Misc.UltraButton();
            this.mainPanel = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // allCheckBox
            // 
            this.allCheckBox.AutoSize = true;
            this.allCheckBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.allCheckBox.Location = new System.Drawing.Point(checkBoxPosX, checkBoxPosY);
            this.allCheckBox.Name = "AllCheckBox";
            this.allCheckBox.Size = new System.Drawing.Size(99, 20);
            this.allCheckBox.TabIndex = 1;
            this.allCheckBox.Tag = "Any";
            this.allCheckBox.Text = "Any";
            this.allCheckBox.CheckedChanged += new EventHandler(AnyCheckBox_CheckedCahnged);
            // 
            // CharpCheckBox
            // 
            this.CharpCheckBox.AutoSize = true;
            this.CharpCheckBox.Location = new System.Drawing.Point(checkBoxPosX, checkBoxPosY + 24);
            this.CharpCheckBox.Name = "CharpCheckBox";
            this.CharpCheckBox.Size = new System.Drawing.Size(99, 20);
            this.CharpCheckBox.TabIndex = 2;
            this.CharpCheckBox.Tag = "CSharp";
            this.CharpCheckBox.Text = "C#";
            this.CharpCheckBox.CheckedChanged += new EventHandler(LanguageCheckBox_CheckedCahnged);
            // 
            // VBNETCheckBox
            // 
            this.VBNETCheckBox.AutoSize = true;
            this.VBNETCheckBox.Location = new System.Drawing.Point(checkBoxPosX, checkBoxPosY + 48);
            this.VBNETCheckBox.Name = "VBNETCheckBox";
            this.VBNETCheckBox.Size = new System.Drawing.Size(99, 20);
            this.VBNETCheckBox.TabIndex = 2;
            this.VBNETCheckBox.Tag = "VBNET";
            this.VBNETCheckBox.Text = "Visual Basic";
            this.VBNETCheckBox.CheckedChanged += new EventHandler(LanguageCheckBox_CheckedCahnged);
            // 
            // JavaScriptCheckBox
            // 
            this.JavaScriptCheckBox.AutoSize = true;
            this.JavaScriptCheckBox.Location = new System.Drawing.Point(94, checkBoxPosY);
            this.JavaScriptCheckBox.Name = "JavaScriptCheckBox";
            this.JavaScriptCheckBox.Size = new System.Drawing.Size(99, 20);
            this.JavaScriptCheckBox.TabIndex = 4;
            this.JavaScriptCheckBox.Tag = "JavaScript";
            this.JavaScriptCheckBox.Text = "JavaScript";
            this.JavaScriptCheckBox.CheckedChanged += new EventHandler(LanguageCheckBox_CheckedCahnged);
            // 
            // HtmlCheckBox
            // 
            this.HtmlCheckBox.AutoSize = true;
            this.HtmlCheckBox.Location = new System.Drawing.Point(94, checkBoxPosY + 24);
            this.HtmlCheckBox.Name = "HtmlCheckBox";
            this.HtmlCheckBox.Size = new System.Drawing.Size(99, 20);
            this.HtmlCheckBox.TabIndex = 2;
            this.HtmlCheckBox.Tag = "HTML";
            this.HtmlCheckBox.Text = "HTML";
            this.HtmlCheckBox.CheckedChanged += new EventHandler(LanguageCheckBox_CheckedCahnged);
            // 
            // XamlCheckBox
            // 
            this.XamlCheckBox.AutoSize = true;
            this.XamlCheckBox.Location = new System.Drawing.Point(94, checkBoxPosY + 48);
            this.XamlCheckBox.Name = "XamlCheckBox";
            this.XamlCheckBox.Size = new System.Drawing.Size(99, 20);
            this.XamlCheckBox.TabIndex = 2;
            this.XamlCheckBox.Tag = "XAML";
            this.XamlCheckBox.Text = "XAML";
            this.XamlCheckBox.CheckedChanged += new EventHandler(LanguageCheckBox_CheckedCahnged);
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
            this.okButton.BackColor = System.Drawing.Color.Transparent;
            this.okButton.Location = new System.Drawing.Point(62, 66);
            this.okButton.Name = "OkButton";
            this.okButton.Size = new System.Drawing.Size(72, 25);
            this.okButton.TabIndex = 21;
            this.okButton.Text = "OK";
            this.okButton.Click += new EventHandler(OkButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
            this.cancelButton.BackColor = System.Drawing.Color.Transparent;
            this.cancelButton.Location = new System.Drawing.Point(138, 66);
            this.cancelButton.Name = "CncelButton";
            this.cancelButton.Size = new System.Drawing.Size(72, 25);
            this.cancelButton.TabIndex = 22;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.Click += new EventHandler(CancelButton_Click);
            // 
            // mainPanel
            // 
            this.mainPanel.AutoSize = true;
            this.mainPanel.TabStop = false;
            this.mainPanel.Location = new System.Drawing.Point(1, 1);
            this.mainPanel.Name = "MainPanel";
            this.mainPanel.Size = new System.Drawing.Size(180, 79);
            this.mainPanel.Controls.Add(this.allCheckBox);
            this.mainPanel.Controls.Add(this.CharpCheckBox);
            this.mainPanel.Controls.Add(this.VBNETCheckBox);
            this.mainPanel.Controls.Add(this.JavaScriptCheckBox);
            this.mainPanel.Controls.Add(this.XamlCheckBox);
            this.mainPanel.Controls.Add(this.HtmlCheckBox);
            // 
            // RuleLanguagesCheckList
            // 
            this.AutoSize = true;
            this.TabStop = false;
            this.Controls.Add(this.mainPanel);
            this.Name = "RuleLanguagesCheckList";
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Size = new System.Drawing.Size(222, 85);
            this.Layout += new LayoutEventHandler(RuleLanguagesCheckListEx_Layout);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Keeps the control 2 pixels larger than mainPanel, which sits at (1,1), leaving a
        /// one-pixel frame; a 180x79 panel gives 182x81.
        /// </summary>
        private void RuleLanguagesCheckListEx_Layout(object sender, LayoutEventArgs e)
        {
            Size = new Size(mainPanel.Width + 2, mainPanel.Height + 2);
        }

        /// <summary>
        /// Parses each non-Any box's tag case-insensitively and ticks the box only when every bit
        /// of that flag is in _value, so CSharp|HTML ticks only C# and HTML. The Any box is not set
        /// here; it follows through LanguageCheckBox_CheckedCahnged when a language box changes.
        /// </summary>
        public void SynchronizeValueWithControls()
        {
            SuspendLayout();
            for (int i = 0, count = mainPanel.Controls.Count; i < count; i++)
            {
                var control = mainPanel.Controls[i] as System.Windows.Forms.CheckBox;
                if (control != null)
                {
                    if (control.Tag.ToString() != "Any")
                    {
                        // Enum.Parse throws if a tag is not a Languages member name, so any new
                        // box must carry a valid tag.
                        var language = (Languages)Enum.Parse(typeof(Languages),
                                                            control.Tag.ToString(), true);
                        control.Checked = (_value & language) == language;
                    }
                }
            }
            ResumeLayout(false);
        }

        /// <summary>
        /// If Any is ticked the result is Languages.All, whatever the other boxes show. Otherwise
        /// the result starts from None and gains the flag of each ticked box, so no ticks gives
        /// Languages.None. No event is raised.
        /// </summary>
        public void UpdateValue()
        {
            if (allCheckBox.Checked)
            {
                _value = Languages.All;
            }
            else
            {
                _value = Languages.None;
                for (int i = 0, count = mainPanel.Controls.Count; i < count; i++)
                {
                    var ctrl = mainPanel.Controls[i];
                    var cb = ctrl as System.Windows.Forms.CheckBox;
                    if (cb != null)
                    {
                        if (cb.Tag.ToString() != "Any")
                        {
                            var language =
                                (Languages)
                                Enum.Parse(typeof(Languages), cb.Tag.ToString(), true);

                            if (cb.Checked)
                                _value |= language;
                        }
                    }
                }
                
            }
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            if (_parentContainer != null)
            {
                // Unlike UpdateValue, this ignores the Any box and ORs the ticked languages, so
                // all five ticked gives their combined flags rather than Languages.All.
                _value = Languages.None;
                for (int i = 0, count = mainPanel.Controls.Count; i < count; i++)
                {
                    var ctrl = mainPanel.Controls[i];
                    var cb = ctrl as System.Windows.Forms.CheckBox;
                    if (cb != null)
                    {
                        if (cb.Tag.ToString() != "Any")
                        {
                            var language =
                                (Languages)
                                Enum.Parse(typeof(Languages), cb.Tag.ToString(), true);

                            if (cb.Checked)
                                _value |= language;
                        }
                    }
                }
                // Listeners see the new _value before the pop-up closes.
                FireValueChanged();
                _parentContainer.Close();
            }
        }

        /// <summary>
        /// Leaves _value unchanged, though the boxes keep their edited state until Value is set
        /// again or SynchronizeValueWithControls runs.
        /// </summary>
        private void CancelButton_Click(object sender, EventArgs e)
        {
            if (_parentContainer != null)
            {
                _parentContainer.Close();
            }
        }

        /// <summary>
        /// Does nothing when there are no subscribers. It sends this control and EventArgs.Empty.
        /// </summary>
        private void FireValueChanged()
        {
            if (valueChanged != null)
            {
                valueChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Ticks Any only when all five languages are ticked. The guard stops the Any handler from
        /// copying its new state back onto the boxes; without it, unticking C# with all five ticked
        /// would clear every box.
        /// </summary>
        private void LanguageCheckBox_CheckedCahnged(object sender, EventArgs e)
        {
            if (!_blockUpdate)
            {
                SuspendLayout();

                _blockUpdate = true;
                allCheckBox.Checked = CharpCheckBox.Checked && VBNETCheckBox.Checked && JavaScriptCheckBox.Checked && XamlCheckBox.Checked && HtmlCheckBox.Checked;
                _blockUpdate = false;

                ResumeLayout(false);
            }
        }

        /// <summary>
        /// Copies the Any state onto all five boxes. Without the guard, ticking Any while the
        /// others are unticked would tick C# first, and C#'s handler would see the rest unticked
        /// and clear Any again.
        /// </summary>
        private void AnyCheckBox_CheckedCahnged(object sender, EventArgs e)
        {
            if (!_blockUpdate)
            {
                SuspendLayout();

                _blockUpdate = true;

                CharpCheckBox.Checked = allCheckBox.Checked;
                VBNETCheckBox.Checked = allCheckBox.Checked;
                JavaScriptCheckBox.Checked = allCheckBox.Checked;
                XamlCheckBox.Checked = allCheckBox.Checked;
                HtmlCheckBox.Checked = allCheckBox.Checked;

                _blockUpdate = false;

                ResumeLayout(false);
            }
        }

    }
}
