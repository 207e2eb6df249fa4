#pragma warning disable 1591

using System;
using System.Windows.Forms;

namespace TalreLio.GhostDoc.Gui
{
    /// <summary>
    /// Implements a box for several links at the end.
    /// </summary>
    public class LinkBox : UserControl
    {
        private Panel pnlLinks = null;
        private int itemCount = 0;
        
        private System.ComponentModel.Container components = null;
        
        /// <summary>
        /// Initializes a new instance of the LinkBox class.
        /// </summary>
        public LinkBox()
        {
            this.InitializeComponent();
        }
        
        /// <summary>
        /// Initializes the component.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlLinks = new Panel();
            this.SuspendLayout();
            
            // init panel
            this.pnlLinks.AutoScroll = true;
            this.pnlLinks.BackColor = System.Drawing.Color.White;
            this.pnlLinks.BorderStyle = BorderStyle.Fixed3D;
            this.pnlLinks.Dock = DockStyle.Fill;
            this.pnlLinks.DockPadding.All = 2;
            this.pnlLinks.Location = new System.Drawing.Point(0, 0);
            this.pnlLinks.Name = "c_pnlLinks";
            this.pnlLinks.Size = new System.Drawing.Size(150, 150);
            this.pnlLinks.TabIndex = 0;
            
            // add panel
            this.Controls.Add(this.pnlLinks);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.Name = "LinkBox";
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
        /// Is called after a link was clicked.
        /// </summary>
        /// <param name="args">The associated event args.</param>
        protected virtual void OnLinkClicked(LinkBoxEventArgs args)
        {
            if (this.LinkClicked != null)
            {
                this.LinkClicked(this, args);
            }
        }
        
        /// <summary>
        /// Handles a click of an item's link.
        /// </summary>
        private void OnItemLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            LinkLabel label = (LinkLabel)sender;
            LinkBoxEventArgs args = new LinkBoxEventArgs(
                label.TabIndex, label.Tag);
            OnLinkClicked(args);
        }
        
        /// <summary>
        /// Adds one item.
        /// </summary>
        /// <param name="fixedText">The fixed text.</param>
        /// <param name="linkText">The link text.</param>
        /// <param name="tag">The tag.</param>
        private LinkLabel AddItemWorker(string fixedText, string linkText, 
            object tag)
        {
            LinkLabel lbl = new LinkLabel();
            lbl.AutoSize = true;
            lbl.Dock = DockStyle.Top;
            lbl.LinkArea = new LinkArea(0, 0);
            lbl.Location = new System.Drawing.Point(0, 0);
            lbl.Name = "lnkItem" + itemCount.ToString();
            lbl.TabIndex = itemCount;
            lbl.TabStop = true;
            lbl.Tag = tag;
            UpdateLinkText(lbl, fixedText, linkText);
            lbl.LinkClicked += new LinkLabelLinkClickedEventHandler(
                this.OnItemLinkClicked);
           
            pnlLinks.Controls.Add(lbl);
            pnlLinks.Controls.SetChildIndex(lbl, 0);
            
            // update box size
            int width, height;
            if (pnlLinks.Size.Width >= lbl.Size.Width)
            {
                width = pnlLinks.Size.Width;
            }
            else
            {
                width = lbl.Size.Width;
            }
            height = lbl.Top + lbl.Height;
            pnlLinks.AutoScrollMinSize = new System.Drawing.Size(width, height);
            
            itemCount++;
            
            return lbl;
        }
        
        /// <summary>
        /// Gets the label at the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>The label.</returns>
        private LinkLabel GetLabel(int index)
        {
            if (index >= itemCount)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            
            // each new item is inserted at the front of the collection
            return (LinkLabel)pnlLinks.Controls[pnlLinks.Controls.Count - 1 - index];
        }
        
        /// <summary>
        /// Updates the text of the specified label.
        /// </summary>
        /// <param name="lbl">The label.</param>
        /// <param name="fixedText">The fixed text.</param>
        /// <param name="linkText">The link text.</param>
        private void UpdateLinkText(LinkLabel lbl, string fixedText, string linkText)
        {
            int pos = fixedText.IndexOf("{0}");
            if (pos == -1)
            {
                lbl.Text = fixedText;
                lbl.LinkArea = new LinkArea(0, 0);
            }
            else
            {
                lbl.Text = string.Format(fixedText, linkText);
                lbl.LinkArea = new LinkArea(pos, linkText.Length);
            }
        }
        
        /// <summary>
        /// Occurs after a link was clicked.
        /// </summary>
        public event LinkBoxEventHandler LinkClicked;
        
        /// <summary>
        /// Adds a text item.
        /// </summary>
        /// <param name="text">The text.</param>
        public void AddText(string text)
        {
            AddItemWorker(text, null, null);
        }

        /// <summary>
        /// Adds a link item.
        /// </summary>
        /// <param name="fixedText">The fixed text.</param>
        /// <param name="linkText">The link text.</param>
        public void AddLink(string fixedText, string linkText)
        {
            AddItemWorker(fixedText, linkText, null);
        }
        
        /// <summary>
        /// Adds a link item.
        /// </summary>
        /// <param name="fixedText">The fixed text.</param>
        /// <param name="linkText">The link text.</param>
        /// <param name="tag">The tag.</param>
        public void AddLink(string fixedText, string linkText, object tag)
        {
            AddItemWorker(fixedText, linkText, tag);
        }
        
        /// <summary>
        /// Updates the size of the scroll bar.  Use this method after having modified items diretly.
        /// </summary>
        public void UpdateAutoScrollSize()
        {
            int totalWidth = 0;
            int totalHeight = 0;
            
            foreach (Control child in pnlLinks.Controls)
            {
                if (child.Size.Width > totalWidth)
                {
                    totalWidth = child.Size.Width;
                }
                
                int height = child.Top + child.Height;
                if (height > totalHeight)
                {
                    totalHeight = height;
                }
            }
            
            pnlLinks.AutoScrollMinSize = new System.Drawing.Size(totalWidth, totalHeight);
        }
        
        /// <summary>
        /// Sets the text of an item.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="text">The text.</param>
        public void SetText(int index, string text)
        {
            LinkLabel lbl = GetLabel(index);
            UpdateLinkText(lbl, text, null);
        }
        
        /// <summary>
        /// Sets the text of an item.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="fixedText">The fixed text.</param>
        /// <param name="linkText">The link text.</param>
        public void SetText(int index, string fixedText, string linkText)
        {
            LinkLabel lbl = GetLabel(index);
            UpdateLinkText(lbl, fixedText, linkText);
        }
        
        /// <summary>
        /// Gets the number of items.
        /// </summary>
        /// <value>The number of items.</value>
        public int ItemCount
        {
            get { return itemCount; }
        }
    }    
}
