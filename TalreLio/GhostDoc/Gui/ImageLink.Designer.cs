#pragma warning disable 1591

namespace TalreLio.GhostDoc.Gui
{
    /// <summary>
    /// Implements an imagelink control.
    /// </summary>
    public sealed class ImageLink : System.Windows.Forms.UserControl
    {
        private System.Windows.Forms.PictureBox picImage = null;
        private System.Windows.Forms.LinkLabel lnkText = null;
        private System.ComponentModel.Container components = null;
        
        /// <summary>
        /// Initializes a new instance of the ImageLink class.
        /// </summary>
        public ImageLink()
        {
            this.InitializeComponent();
        }
        
        /// <summary>
        /// Initializes the component.
        /// </summary>
        private void InitializeComponent()
        {
            this.picImage = new System.Windows.Forms.PictureBox();
            this.lnkText = new System.Windows.Forms.LinkLabel();
            ((System.ComponentModel.ISupportInitialize)(this.picImage)).BeginInit();
            this.SuspendLayout();
            
            // init picture
            this.picImage.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(224)))), ((int)(((byte)(192)))));
            this.picImage.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picImage.Dock = System.Windows.Forms.DockStyle.Left;
            this.picImage.Location = new System.Drawing.Point(0, 0);
            this.picImage.Name = "c_picImage";
            this.picImage.Size = new System.Drawing.Size(16, 23);
            this.picImage.TabIndex = 0;
            this.picImage.TabStop = false;
            this.picImage.Click += new System.EventHandler(this.OnImageClick);

            // init link
            this.lnkText.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.lnkText.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lnkText.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.lnkText.Location = new System.Drawing.Point(16, 0);
            this.lnkText.Name = "c_lnkText";
            this.lnkText.Size = new System.Drawing.Size(64, 23);
            this.lnkText.TabIndex = 1;
            this.lnkText.TabStop = true;
            this.lnkText.Text = "Text";
            this.lnkText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lnkText.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnLinkLinkClicked);
            
            // add controls
            this.Controls.Add(this.lnkText);
            this.Controls.Add(this.picImage);
            this.Name = "ImageLink";
            this.Size = new System.Drawing.Size(80, 23);
            ((System.ComponentModel.ISupportInitialize)(this.picImage)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Called when a component is disposed.
        /// </summary>
        /// <param name="disposing">A value indicating whether to also dispose managed resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            
            base.Dispose(disposing);
        }
        
        /// <summary>
        /// Handles a click on the link.
        /// </summary>
        private void OnLinkLinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            this.OnClick(System.EventArgs.Empty);
        }
        
        /// <summary>
        /// Handles a click on the image.
        /// </summary>
        private void OnImageClick(object sender, System.EventArgs e)
        {
            this.OnClick(System.EventArgs.Empty);
        }
        
        /// <summary>
        /// Gets or sets the background color of the control.
        /// </summary>
        /// <value>The background color of the control.</value>
        [System.ComponentModel.DefaultValue((string)null), System.ComponentModel.Description("The background color of the control.")]
        public override System.Drawing.Color BackColor
        {
            get { return base.BackColor; }
            set 
            {
                base.BackColor = value;
                this.picImage.BackColor = value;
                this.lnkText.BackColor = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the image.
        /// </summary>
        /// <value>The image.</value>
        [System.ComponentModel.DefaultValue((string)null), System.ComponentModel.Description("The image displayed by the control.")]
        public System.Drawing.Image Image
        {
            get { return picImage.Image; }
            set { if (null != value) picImage.Image = value; }
        }
        
        /// <summary>
        /// Gets or sets the link text.
        /// </summary>
        /// <value>The link text.</value>
        [System.ComponentModel.Description("The link text."), System.ComponentModel.DefaultValue("Text")]
        public string LinkText
        {
            get { return lnkText.Text; }
            set { lnkText.Text = value; }
        }

        /// <summary>
        /// Gets or sets whether a disabled image is stretched; the control shows its image as it is.
        /// </summary>
        [System.ComponentModel.DefaultValue(false)]
        public bool StretchDisabledImage { get; set; }
    }
}
