/*
 * Shows a dialog that renders announcement HTML in a HyperLabel under a coloured header, sizing
 * the form to fit the rendered text. The HTML comes from a file in the install folder or, failing
 * that, a string resource, and its {0} placeholder is filled with "On" or "Off" from the current
 * instant review state. Link clicks in the HTML are routed to ProcessLink, which can close the
 * form, store a hide setting, or run the instant review toggle command and re-render the HTML.
 * Escape closes the form through a hidden cancel button.
 */
#region

using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;

using Analysis;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.WinForms.Controls;

#endregion

namespace TalreLio.CodeItRight.Gui
{
    public sealed class FeatureIntrosForm : Form
    {
        // ReSharper disable InconsistentNaming
        private const string OUT_OF_MEMORY_MESSAGE = 
            "Memory available to the process is insufficient at this time,\n" +
            "possibly due to virtual address space fragmentation. \n" + 
            "CodeIt.Right cannot continue.";
        /// <summary>
        /// Win32 extended window style that gives the form a three-dimensional border; CreateParams
        /// ORs it into the existing extended styles.
        /// </summary>
        private const int WS_EX_STATICEDGE = 0x20000;
        // ReSharper restore InconsistentNaming
        
        private Panel headerPanel;
        private PictureBox headerImage;
        private Label headerLabel;
        private HyperLabel introHyperLabel;
        private Button linkLabel;
        
        public FeatureIntrosForm()
        {
            // The controls assembly is looked up beside the executing assembly, and each step is
            // logged so a failed load can be traced to the step that failed.
            var loadAssemblyLocation = Path.Combine(
                Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                "TalreLio.CodeItRight.WinForms.Controls.dll");
            UnhandledExceptionManager.LogHandler(
                @"TalreLio.CodeItRight.WinForms.Controls: """ + loadAssemblyLocation + @"""");
            var loadAssemblyName = AssemblyName.GetAssemblyName(loadAssemblyLocation);
            UnhandledExceptionManager.LogHandler(@"TalreLio.CodeItRight.WinForms.Controls: get assembly name");            
            var loadAssembly = Assembly.Load(loadAssemblyName);
            UnhandledExceptionManager.LogHandler(@"TalreLio.CodeItRight.WinForms.Controls: load assembly");                        
            // InitializeComponent must run before UpdateHtmlContent, because the latter writes to
            // introHyperLabel, which is created there.
            InitializeComponent();
            UpdateHtmlContent();
            // Renders once at full form size so LastWrittenY holds the height the content needs,
            // then shrinks the label to it; for example a LastWrittenY of 600 gives a 610-pixel
            // label and a client height of 615.
            introHyperLabel.Location = new Point(0, 0);
            introHyperLabel.Size = new Size(Width, Height);
            introHyperLabel.RefreshPicture(false);
            introHyperLabel.Location = new Point(10, 10);
            introHyperLabel.Size = new Size(Width, introHyperLabel.LastWrittenY + 10);
            ClientSize = 
                new Size(Size.Width + 10, introHyperLabel.LastWrittenY + 15);
        }

        // ReSharper disable InconsistentNaming
        private static readonly Color COLOR_WHITE = Color.White;
        // ReSharper restore InconsistentNaming

        protected override CreateParams CreateParams 
        {
            // Takes the base parameters and adds WS_EX_STATICEDGE, keeping every style the base
            // class already set.
            get
            {
                var createParams = base.CreateParams;
                createParams.ExStyle |= WS_EX_STATICEDGE;
                return createParams;
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        void InitializeComponent()
        {
            this.headerPanel = new System.Windows.Forms.Panel();
            this.headerImage = new System.Windows.Forms.PictureBox();
            this.headerLabel = new System.Windows.Forms.Label();
            this.introHyperLabel = new HyperLabel();
            this.linkLabel = new System.Windows.Forms.Button();
            this.headerPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // linkLabel
            // 
            this.linkLabel.Location = new System.Drawing.Point(-1000, -1000);
            this.linkLabel.Click += new System.EventHandler(this.OnClickHideThisForm);
            // 
            // headerPanel
            // 
            this.headerPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(63)))), ((int)(((byte)(181)))), ((int)(((byte)(232)))));
            this.headerPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.headerPanel.Location = new System.Drawing.Point(0, 0);
            this.headerPanel.Name = "HeaderPanel";
            this.headerPanel.Size = new System.Drawing.Size(478, 52);
            this.headerPanel.TabIndex = 0;
            // 
            // headerImage
            // 
            this.headerImage.AutoSize = true;
            this.headerImage.Location = new System.Drawing.Point(8, 12);
            this.headerImage.Name = "HeaderImage";
            this.headerImage.Size = new System.Drawing.Size(16, 16);
            this.headerImage.TabIndex = 0;
            this.headerImage.Image = IconResources.App.ToBitmap();
            // 
            // headerLabel
            // 
            this.headerLabel.AutoSize = true;
            this.headerLabel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(63)))), ((int)(((byte)(181)))), ((int)(((byte)(232)))));
            this.headerLabel.Font = new System.Drawing.Font("Verdana", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.headerLabel.ForeColor = System.Drawing.Color.White;
            this.headerLabel.Location = new System.Drawing.Point(50, 16);
            this.headerLabel.Name = "HeaderLabel";
            this.headerLabel.Size = new System.Drawing.Size(71, 21);
            this.headerLabel.TabIndex = 0;
            this.headerLabel.Text = "New in CodeIt.Right v2.6 – Instant Code Review and More!";
            // 
            // IntroHyperLabel
            // 
            this.introHyperLabel.AutoScale = true;
            this.introHyperLabel.BackColor = COLOR_WHITE;
            this.introHyperLabel.DefaultFontName = "Verdana";
            this.introHyperLabel.DefaultFontSize = 9.5F;
            this.introHyperLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.introHyperLabel.EnableAnchors = true;
            this.introHyperLabel.EnableScroll = false;
            this.introHyperLabel.EnableTooltips = false;
            this.introHyperLabel.Html = null;
            this.introHyperLabel.Location = new System.Drawing.Point(0, 0);
            this.introHyperLabel.Name = "IntroHyperLabel";
            this.introHyperLabel.Size = new System.Drawing.Size(490, 800);
            this.introHyperLabel.TabIndex = 0;
            this.introHyperLabel.UseGdiPlus = false;
            this.introHyperLabel.HyperlinkClick += new HyperLabel.HyperlinkClickEventHandler(this.OnHyperlinkClick);
            this.introHyperLabel.LoadImage += new HyperLabel.LoadImageEventHandler(this.OnLoadImageHandler);
            // 
            // FeatureIntrosForm
            // 
            this.AutoScroll = true;
            this.CancelButton = this.linkLabel;
            this.ClientSize = new System.Drawing.Size(560, 730);
            this.ControlBox = false;
            this.Controls.Add(this.headerPanel);
            this.headerPanel.Controls.Add(this.headerImage);
            this.headerPanel.Controls.Add(this.headerLabel);
            this.Controls.Add(this.introHyperLabel);
            this.Controls.Add(this.linkLabel);
            this.BackColor = COLOR_WHITE;
            this.Font = new System.Drawing.Font("Verdana", 8.25F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FeatureIntrosForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.headerPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        
        void OnClickHideThisForm(object sender, EventArgs e)
        {
            Close();
        }
        
        /// <summary>
        /// Supplies images the HTML refers to by name; any other source leaves e.Image unchanged.
        /// </summary>
        void OnLoadImageHandler(object sender, LoadImageEventArgs e)
        {
            if (e.Source == "cir")
            {
                e.Image = IconResources.App.ToBitmap();
            }
            else if (e.Source == "cir_20_ir_1_250.png")
            {
                e.Image = IconResources.cir_20_ir_1_250;
            }
        }

        void OnHyperlinkClick(object sender, HyperlinkClickEventArgs e)
        {
            // The finally block restores the normal cursor even when ProcessLink throws.
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                var href = e.HRef;
                ProcessLink(href);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }
        
        /// <summary>
        /// An href that matches none of the cases does nothing.
        /// </summary>
        void ProcessLink(string href)
        {
            var propertyService =
                (IPropertyService) ServiceManager.Services.GetService(typeof (IPropertyService));
            switch (href)
            {
                case "close":
                    // Stores "True", the text of true.ToString(), before closing, whereas "ignore"
                    // closes without storing anything.
                    propertyService.SetProperty("Announce_Hide_1", true.ToString());
                    Close();
                    break;
                case "ignore":
                    Close();
                    break;
                case "toggle_ir":
                    const uint menuToggleIr = 8791;
                    var commandRegistry =
                        (CommandRegistryService) ServiceManager.Services.GetService(typeof(CommandRegistryService));
                    // If no command is registered under that id, or it is not an
                    // EnableInstantReviewCommand, the link has no effect.
                    var toggleCommand = commandRegistry.FindCommand(menuToggleIr) as EnableInstantReviewCommand;
                    
                    if (toggleCommand != null)
                    {
                        toggleCommand.ProcessMessage(IntPtr.Zero, IntPtr.Zero);
                        // Lets pending messages run after the toggle, so the state read by
                        // UpdateHtmlContent reflects it.
                        Application.DoEvents();
                        try
                        {
                            // Stops the window from repainting while the HTML is replaced; the
                            // finally call passes IntPtr.Zero to unlock it even if the update
                            // throws.
                            var r = NativeMethods.LockWindowUpdate(Handle);
                            UpdateHtmlContent();
                        }
                        finally
                        {
                            var r = NativeMethods.LockWindowUpdate(IntPtr.Zero);
                        }
                    }
                    break;
            }
        }

        private string GetHtmlContent()
        {
            // A FeatureIntros.html in the install folder takes precedence over the built-in
            // resource; it is opened read-only and shared for reading.
            var htmlContentPath = Path.Combine(FileUtilityService.InstalledAppPath, "FeatureIntros.html");
            if (File.Exists(htmlContentPath))
            {
                using (var fileStream = 
                    File.Open(htmlContentPath,
                                FileMode.Open, 
                                FileAccess.Read, 
                                FileShare.Read))
                {
                    using (var streamReader = new StreamReader(fileStream))
                    {
                        return streamReader.ReadToEnd();
                    }
                }
            }
            
            // Falls back to the "FeatureIntros" string in the resources tied to the
            // InstantReviewTooltip type.
            var resourceManager = new ResourceManager(typeof (InstantReviewTooltip));
            return resourceManager.GetString("FeatureIntros");
        }
        
        private void UpdateHtmlContent()
        {
            // When review can run, instant review is enabled and no debugging is in progress, {0}
            // becomes "Off"; otherwise it becomes "On".
            var isIrDeactivated = RunningDocumentMonitor.CanReview() &&
                                  RunningDocumentMonitor.IsInstantReviewEnabled() &&
                                  !DebuggerModeListener.GetInstance().IsDebugging();
            // The HTML passes through string.Format, so any literal braces in it must be doubled
            // or formatting throws.
            introHyperLabel.Html = string.Format(
                System.Globalization.CultureInfo.CurrentCulture,
                GetHtmlContent(),
                isIrDeactivated ? "Off" : "On");
        }
    }
}
