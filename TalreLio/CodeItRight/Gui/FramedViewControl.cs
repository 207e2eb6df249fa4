/*
 * Hosts one child control inside a bordered frame and keeps it inset by BorderWidth on every side.
 * Assigning Control adds the child to this frame's Controls; from then on two resize paths place
 * it: the OnResize override, which sizes and vertically centres the child with extra rules for
 * multiline text boxes, and OnParentResize, which both constructors attach to the frame's own
 * Resize event and which fills the inner area before re-centring a TextBox.
 */
namespace TalreLio.CodeItRight.Gui
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	using TalreLio.Core.Workspace.Controls;
	using TalreLio.GhostDoc.Gui;

	public class FramedViewControl : FramedUserControl
	{
		/// <summary>
		/// Child being framed; null until the Control property is set, and every layout method
		/// skips work while it is null.
		/// </summary>
		Control control = null;
		
		public FramedViewControl()
		{
			this.Resize += new EventHandler(this.OnParentResize);
		}
		
		public FramedViewControl(Color borderColor) : base(borderColor)
		{
			this.Resize += new EventHandler(this.OnParentResize);
		}
		
		public Control Control {
			get {
				return control;
			}
			// The setter adds the new child to Controls inside a suspended layout but does not
			// position it; placement happens on the next resize.
			set {
				control = value;
				AdddControlToPanel();
			}
		}
		
		IContainer components;
		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		
		void AdddControlToPanel()
		{
			SuspendLayout();
			Parent = null;
			
			if (Control != null) {
				Controls.Add(Control);
			}
			
			ResumeLayout(false);
		}
		
		protected override void OnResize(EventArgs e)
		{
			if (Control != null) {
				Control.SuspendLayout();
				// Set only for a multiline TextBox, which is pinned to the top-left inset and
				// shrunk instead of being vertically centred.
				bool largeContainer = false;
				
				TextBox txtBox = Control as TextBox;
				if(txtBox != null) {
					if(txtBox.Multiline) {
						
						largeContainer = true;
						Control.Location = new Point(BorderWidth, BorderWidth);
					}
				}
				
				if (Control.Width != Width - (BorderWidth*2)) {
					Control.Width = Width - (BorderWidth*2);
				}
				
				if (Control.Height != Height - (BorderWidth*2)) {
					Control.Height = Height - (BorderWidth*2);
				}
			
				// A child shorter than the inner area (for example a single-line box that keeps
				// its own height) is narrowed by 2 pixels.
				if (Control.Height < (Height - (BorderWidth*2))) {
					Control.Width -= 2;
				}
				
				if (largeContainer) {
					Control.Width   -= 2;
					Control.Height -= 2;
				} else {
					// Centres the child in the inner height: Height 30, BorderWidth 1 and a
					// 20-pixel child give round(14 - 10) = 4, and a result of 0 is moved to 1.
					int y = (int)Math.Round(((Height - (BorderWidth*2)) / 2f) - Control.Height / 2f);
					Control.Location = new Point(BorderWidth, y == 0 ? 1 :  y);
				}
				
				Control.ResumeLayout(false);
			}
			base.OnResize(e);
		}
		
		void OnParentResize(object sender, EventArgs e)
		{
			if (Control != null) {
				Control.SuspendLayout();
				Control.Left = BorderWidth;
				Control.Top  = BorderWidth;
				Control.Width = Width - (BorderWidth*2);
				Control.Height = Height - (BorderWidth*2);
				
				// For a TextBox, centres it within the whole frame height (Height 30, box 20 gives
				// Top 5) and moves it 2 pixels right, narrowing it to match.
				if(Control.Height <= (Height - (BorderWidth*2))) {
					if(Control is TextBox) {
						Control.Top = (Height - Control.Height) / 2;
						Control.Left += 2;
						Control.Width -= 2;
					}
				}
				Control.ResumeLayout(false);
			}
		}
	}
}
