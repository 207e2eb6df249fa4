/*
 * Shows a self-closing popup with an icon, a bold product title and two caller-supplied text
 * blocks whose heights drive the layout. The constructor builds the controls, then sets timing,
 * slide-in animation and icon. The load handler paints the background, and hovering hides the
 * popup.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using Sentinels;
using TalreLio.GhostDoc.Core;
using TalreLio.WinForms.Controls;
namespace TalreLio.GhostDoc.Gui.Growls
{
    public sealed class TeaserBalloon : Balloon
    {
        private PictureBox balloonImage;
        
        private LabelX labelX1;
        
        private LabelX labelX2;
        
        private LabelX labelX3;
        
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// With the default heights, the balloon is 80 + 40 + 57 = 177 pixels tall.
        /// </summary>
        public TeaserBalloon(string text1, string text2) : 
                this(text1, text2, 80, 40)
        {
        }
        public TeaserBalloon(string text1, string text2, int text1Height, int text2Height)
        {
            // Builds the layout first, because the lines below replace the image and close-button
            // images it creates.
            this.InitializeComponent(text1, text2, text1Height, text2Height);
            this.AutoClose = true;
            this.AutoCloseTimeOut = 10;
            this.AlertAnimation = eAlertAnimation.BottomToTop;
            this.AlertAnimationDuration = 300;
            this.balloonImage.Image = AppIconResource.BalloonWarning;
            this.CloseButtonNormal = (this.CloseButtonHot = (this.CloseButtonPressed = AppIconResource.BalloonClose));
        }
        protected override void Dispose(bool disposing)
        {
            if ((disposing && (this.components != null)))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// The second text block's top is 20 + text1Height + 20, which equals the first block's top
        /// (40) plus text1Height, so it sits directly beneath the first.
        /// </summary>
        private void InitializeComponent(string text1, string text2, int text1Height, int text2Height)
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CustomMessageBox));
            this.balloonImage = new System.Windows.Forms.PictureBox();
            this.labelX1 = new DevComponents.DotNetBar.LabelX();
            this.labelX2 = new DevComponents.DotNetBar.LabelX();
            this.labelX3 = new DevComponents.DotNetBar.LabelX();
            ((System.ComponentModel.ISupportInitialize)(this.balloonImage)).BeginInit();
            this.SuspendLayout();
            // 
            // balloonImage
            // 
            this.balloonImage.BackColor = System.Drawing.Color.Transparent;
            this.balloonImage.Image = ((System.Drawing.Image)(resources.GetObject("balloonImage.Image")));
            this.balloonImage.Location = new System.Drawing.Point(10, 10);
            this.balloonImage.Name = "balloonImage";
            this.balloonImage.Size = new System.Drawing.Size(32, 32);
            this.balloonImage.TabIndex = 0;
            this.balloonImage.TabStop = false;
            // 
            // labelX1
            // 
            this.labelX1.AutoSize = true;
            this.labelX1.BackColor = System.Drawing.Color.Transparent;
            // 
            // 
            // 
            this.labelX1.BackgroundStyle.Class = "";
            this.labelX1.Location = new System.Drawing.Point(60, 20);
            this.labelX1.Name = "labelX1";
            this.labelX1.Size = new System.Drawing.Size(184, 16);
            this.labelX1.TabIndex = 2;
            this.labelX1.Text = string.Concat(new string[] {
                        "<b>",
                        Platform.GhostDoc.VersionIndependentName,
                        "</b>"});
            // 
            // labelX2
            // 
            // 
            // 
            // 
            this.labelX2.BackgroundStyle.Class = "";
            this.labelX2.BackgroundStyle.WordWrap = true;
            this.labelX2.BackColor = System.Drawing.Color.Transparent;
            this.labelX2.Location = new System.Drawing.Point(60, 40);
            this.labelX2.Name = "labelX2";
            this.labelX2.Size = new System.Drawing.Size(260, text1Height);
            this.labelX2.TabIndex = 3;
            this.labelX2.Text = text1;
            this.labelX2.TextAlignment = System.Drawing.StringAlignment.Near;
            this.labelX2.WordWrap = true;
            this.labelX2.MarkupLinkClick += new DevComponents.DotNetBar.MarkupLinkClickEventHandler(this.LabelX_MarkupLinkClick);
            // 
            // labelX3
            // 
            // 
            // 
            // 
            this.labelX3.BackgroundStyle.Class = "";
            this.labelX3.BackgroundStyle.WordWrap = true;
            this.labelX3.BackColor = System.Drawing.Color.Transparent;
            this.labelX3.Location = new System.Drawing.Point(60, 20 + text1Height + 20);
            this.labelX3.Name = "labelX3";
            this.labelX3.Size = new System.Drawing.Size(260, text2Height);
            this.labelX3.TabIndex = 4;
            this.labelX3.Text = text2;
            this.labelX3.TextAlignment = System.Drawing.StringAlignment.Near;
            this.labelX3.WordWrap = true;
            this.labelX3.MarkupLinkClick += new DevComponents.DotNetBar.MarkupLinkClickEventHandler(this.LabelX_MarkupLinkClick);
            // 
            // TeaserBalloon
            // 
            this.CaptionFont = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Bold);
            this.Font = new System.Drawing.Font("Tahoma", 8.25f);
            this.Size = new System.Drawing.Size(330, text1Height + text2Height + 57);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                        this.labelX3,
                        this.labelX2,
                        this.labelX1,
                        this.balloonImage});
            this.Name = "TeaserBalloon";
            this.Style = DevComponents.DotNetBar.eBallonStyle.Office2007Alert;
            this.Text = "TeaserBalloon";
            this.Load += new System.EventHandler(this.Balloon_Load);
            this.MouseHover += new System.EventHandler(this.Balloon_MouseHover);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            this.AutoSizeBalloon = false;
            ((System.ComponentModel.ISupportInitialize)(this.balloonImage)).EndInit();
            this.ResumeLayout(false);
        }
        /// <summary>
        /// Failures to start the link target are reported through Send.Error rather than escaping
        /// the event handler.
        /// </summary>
        private void LabelX_MarkupLinkClick(object sender, MarkupLinkClickEventArgs e)
        {
            try
            {
                ProcessStartInfo info = new ProcessStartInfo();
                info.UseShellExecute = true;
                info.FileName = e.HRef;
                info.WindowStyle = ProcessWindowStyle.Normal;
                Process.Start(info);
            }
            catch (Exception ex)
            {
                Send.Error("LabelX_MarkupLinkClick", ex);
            }
        }
        private void Balloon_Load(object sender, EventArgs e)
        {
            this.Cursor = Cursors.Default;
            this.BorderColor = this.BackColor2 = this.BackColor = Color.FromArgb(63, 181, 233);
        }
        /// <summary>
        /// Hovering dismisses the balloon at once, before the auto-close timeout.
        /// </summary>
        private void Balloon_MouseHover(object sender, EventArgs e)
        {
            this.Hide();
        }
    }
}
