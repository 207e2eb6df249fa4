/*
 * Shows the errors from a template validation in a small dialog that starts collapsed, with a
 * short message and OK and Details buttons. The Details button flips its own caption between ">>"
 * and "<<". ResizeFormForTextBox reads that caption to decide whether to grow the form and show
 * the read-only text box with the Prev and Next buttons. cur_idx records which error is on screen,
 * and Prev and Next move it and then recompute both buttons' enabled states. Each error is
 * rendered by FormatError through a format string that the static constructor builds once.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Infragistics.Win.Misc;

using TalreLio.Core;

namespace TalreLio.CodeItRight.Gui
{
    public sealed class T4ErrorMessageBox : Form
    {

        #region Constructors

        /// <summary>
        /// errors may be null or empty; in that case Details is disabled, so the details panel
        /// can't be opened and the text box stays blank.
        /// </summary>
        public T4ErrorMessageBox(CompilerErrorCollection errors)
        {
            this.errors = errors;
            // Must run first, because it creates every control that the following lines set.
            InitializeComponent();

            // Index 3 must exist in the image stream loaded by InitializeComponent.
            pb_info.Image = imageList1.Images[3];

            string message = "One or more errors occurred during the template validation.";
            message += Environment.NewLine;
            message += Environment.NewLine;
            message += "Click Details for more information.";
            lbl_info.Text = message;

            //Button
            if (errors == null || errors.Count == 0)
                cmd_details.Enabled = false;

            //TextBox
            if (errors != null && errors.Count > 0)
                txt_details.Text = FormatError(errors[0]);
            // Set to 0 even when there are no errors; Prev and Next are both disabled then, so the
            // index is never used.
            cur_idx = 0;

            //Buttons
            cmd_prev.Enabled = false;
            cmd_next.Enabled = false;
            // Next starts enabled only when there is a second error to move to; Prev stays off at
            // index 0.
            if (errors != null && errors.Count > 1)
                cmd_next.Enabled = true;
        }

        #endregion

        #region Private Constants

        /// <summary>
        /// Assigned only in the static constructor. Its placeholders {0} to {3} match the array
        /// positions built in FormatError.
        /// </summary>
        private static readonly string formatString;

        #endregion

        #region Private Fields

        /// <summary>
        /// Zero-based position in errors of the error shown in txt_details. The enabled states of
        /// Prev and Next keep it between 0 and Count - 1.
        /// </summary>
        private int cur_idx;
        private CompilerErrorCollection errors;
        private UltraButton cmd_ok;
        private UltraButton cmd_details;
        private UltraButton cmd_prev;
        private UltraButton cmd_next;
        private PictureBox pb_info;
        private Label lbl_info;
        private TextBox txt_details;
        private ImageList imageList1;
        private IContainer components;

        #endregion

        #region Private Platform Invoke Methods

        [DllImport("User32.dll", EntryPoint = "LockWindowUpdate")]
        private static extern bool LockWindowUpdate(IntPtr hWnd);

        #endregion

        #region Protected Methods

        /// <summary>
        /// imageList1 was created with this.components, so disposing the container disposes it. The
        /// child controls are disposed by base.Dispose along with the form.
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

        #endregion

        #region Private Methods

        /// <summary>
        /// The text box (y 113) and the Prev/Next row (y 252) lie below the 114-pixel client
        /// height, so the form opens collapsed whatever their Visible flags are.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(T4ErrorMessageBox));
            this.cmd_ok = new Infragistics.Win.Misc.UltraButton();
            this.cmd_details = new Infragistics.Win.Misc.UltraButton();
            this.cmd_prev = new Infragistics.Win.Misc.UltraButton();
            this.cmd_next = new Infragistics.Win.Misc.UltraButton();
            this.pb_info = new System.Windows.Forms.PictureBox();
            this.lbl_info = new System.Windows.Forms.Label();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.txt_details = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // pb_info
            // 
            this.pb_info.Location = new System.Drawing.Point(10, 12);
            this.pb_info.Name = "InfoPictureBox";
            this.pb_info.Size = new System.Drawing.Size(36, 30);
            this.pb_info.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pb_info.TabIndex = 1;
            this.pb_info.TabStop = false;
            // 
            // lbl_info
            // 
            this.lbl_info.Location = new System.Drawing.Point(58, 14);
            this.lbl_info.Name = "WarningLabel";
            this.lbl_info.Size = new System.Drawing.Size(322, 63);
            this.lbl_info.TabIndex = 2;
            // 
            // imageList1
            // 
            this.imageList1.ImageSize = new System.Drawing.Size(32, 32);
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("InfoImageList.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // cmd_ok
            // 
            this.cmd_ok.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.cmd_ok.Location = new System.Drawing.Point(220, 79);
            this.cmd_ok.Name = "OkButton";
            this.cmd_ok.Size = new System.Drawing.Size(74, 25);
            this.cmd_ok.TabIndex = 3;
            this.cmd_ok.Text = "OK";
            // 
            // cmd_details
            // 
            this.cmd_details.Location = new System.Drawing.Point(298, 79);
            this.cmd_details.Name = "ShowDetailsButton";
            this.cmd_details.Size = new System.Drawing.Size(82, 25);
            this.cmd_details.TabIndex = 4;
            this.cmd_details.Text = "&Details >>";
            this.cmd_details.Click += new System.EventHandler(this.cmd_details_Click);
            // 
            // txt_details
            // 
            this.txt_details.Location = new System.Drawing.Point(8, 113);
            this.txt_details.Multiline = true;
            this.txt_details.Name = "DetailsTextBox";
            this.txt_details.ReadOnly = true;
            this.txt_details.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txt_details.Size = new System.Drawing.Size(371, 130);
            this.txt_details.TabIndex = 6;
            this.txt_details.Text = "";
            this.txt_details.Visible = false;
            // 
            // cmd_prev
            // 
            this.cmd_prev.Location = new System.Drawing.Point(228, 252);
            this.cmd_prev.Name = "PrevButton";
            this.cmd_prev.Size = new System.Drawing.Size(74, 25);
            this.cmd_prev.TabIndex = 7;
            this.cmd_prev.Text = "&Prev";
            this.cmd_prev.Visible = false;
            this.cmd_prev.Click += new System.EventHandler(this.cmd_prev_Click);
            // 
            // cmd_next
            // 
            this.cmd_next.Location = new System.Drawing.Point(306, 252);
            this.cmd_next.Name = "NextButton";
            this.cmd_next.Size = new System.Drawing.Size(74, 25);
            this.cmd_next.TabIndex = 8;
            this.cmd_next.Text = "&Next";
            this.cmd_next.Visible = false;
            this.cmd_next.Enabled = false;
            this.cmd_next.Click += new System.EventHandler(this.cmd_next_Click);
            // 
            // T4ErrorMessageBox
            // 
            this.AcceptButton = this.cmd_ok;
            this.CancelButton = this.cmd_ok;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(390, 114);
            this.Controls.Add(this.pb_info);
            this.Controls.Add(this.lbl_info);
            this.Controls.Add(this.cmd_ok);
            this.Controls.Add(this.cmd_details);
            this.Controls.Add(this.txt_details);
            this.Controls.Add(this.cmd_prev);
            this.Controls.Add(this.cmd_next);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "T4ErrorMessageBox";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = TalreLio.Core.Constants.ApplicationShortName;
            this.TopMost = true;
            this.ResumeLayout(false);
        }

        /// <summary>
        /// The caption is flipped before resizing, because ResizeFormForTextBox reads the new
        /// caption: "&lt;&lt;" means expand and "&gt;&gt;" means collapse. The caption is the only
        /// record of which state the form is in.
        /// </summary>
        private void cmd_details_Click(object sender, EventArgs e)
        {
            //Button
            if (cmd_details.Text == "&Details >>")
                cmd_details.Text = "&Details <<";
            else
                cmd_details.Text = "&Details >>";

            //Form
            ResizeFormForTextBox();
        }

        private void cmd_next_Click(object sender, EventArgs e)
        {
            //TextBox
            if (errors != null)
            {
                // Index is read before incrementing, so cur_idx only advances once the text is
                // set. This relies on cmd_next being disabled on the last error; otherwise cur_idx
                // + 1 would run past the collection.
                txt_details.Text = FormatError(errors[cur_idx + 1]);
                cur_idx++;
            }

            //Buttons
            cmd_prev.Enabled = (cur_idx > 0);
            // Enables Next only while a later error exists, e.g. with 3 errors it turns off at
            // index 2.
            cmd_next.Enabled = (cur_idx < errors.Count - 1);
        }

        private void cmd_prev_Click(object sender, EventArgs e)
        {
            //TextBox
            if (errors != null)
            {
                // Relies on cmd_prev being disabled at index 0; otherwise cur_idx - 1 would be -1.
                txt_details.Text = FormatError(errors[cur_idx - 1]);
                cur_idx--;
            }

            //Buttons
            cmd_prev.Enabled = (cur_idx > 0);
            // After stepping back, a later error always exists, so Next turns on. For example,
            // going from index 1 to 0 with 2 errors enables Next and disables Prev.
            cmd_next.Enabled = (cur_idx < errors.Count - 1);
        }

        /// <summary>
        /// Sets the outer Size rather than ClientSize, so both heights include the border and the
        /// title bar.
        /// </summary>
        private void ResizeFormForTextBox()
        {
            try
            {
                // Freezes repainting of the form while its size and control visibility change, so
                // the resize does not flicker; the finally block always releases the lock, even if
                // a step throws.
                bool locked = LockWindowUpdate(Handle);
                //Form
                if (cmd_details.Text == "&Details >>")
                {
                    // Collapsed height hides everything below the OK and Details row; 324 reveals
                    // the text box and the Prev/Next row at y 252.
                    Size = new Size(396, 146);
                    //TextBox
                    txt_details.Visible = false;
                    //Buttons
                    cmd_prev.Visible = false;
                    cmd_next.Visible = false;
                }
                else
                {
                    Size = new Size(396, 324);
                    //TextBox
                    txt_details.Visible = true;           
                    //Buttons
                    cmd_prev.Visible = true;
                    cmd_next.Visible = true; 
                }
            }
            finally
            {
                // Passing IntPtr.Zero releases the window update lock taken above.
                bool unlocked = LockWindowUpdate(IntPtr.Zero);
            }
        }

        /// <summary>
        /// A null ErrorText or ErrorNumber becomes an empty string, so its label still prints with
        /// a blank value. Line and Column are ints, formatted with the current culture.
        /// </summary>
        private string FormatError(CompilerError error)
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            object[] values = new object[]
            {
                error.Line, 
				error.Column, 
				error.ErrorText == null ? string.Empty : error.ErrorText, 
				error.ErrorNumber == null ? string.Empty : error.ErrorNumber, 
            };

            // Placeholders are not in array order: {3} is the error number and {2} the text, so
            // "Code" prints before "Error". Reordering the array or the format string must keep
            // the two in step.
            return string.Format(culture, formatString, values);
        }

        #endregion

        #region Static Constructors

        /// <summary>
        /// Runs before the first instance is created, so formatString is ready when the instance
        /// constructor calls FormatError.
        /// </summary>
        static T4ErrorMessageBox()
        {
            // Built once for all instances; Environment.NewLine gives CRLF on Windows, which the
            // multiline TextBox needs to break lines.
            formatString =
              "Line:\t{0}" +
              Environment.NewLine +
              "Column:\t{1}" +
              Environment.NewLine +
              "Code:\t{3}" +
              Environment.NewLine +
              "Error:\t{2}";
        }

        #endregion

    }

}
