using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;

namespace TalreLio.GhostDoc.Gui
{
	/// <summary>
	/// A tab strip tab control to use with the tab strip control.
	/// </summary>
	public sealed class TabStripTab : Button
	{
        #region Constructors and Destructors

		public TabStripTab()
		{
			// Flat style keeps the button frame minimal, and OnPaint draws the whole face anyway.
			FlatStyle = FlatStyle.Flat;
		}
        #endregion

        #region Methods

		protected override void OnResize(EventArgs e)
		{
			base.OnResize (e);
			// Repaint on every resize because all tab coordinates are computed from Width and
			// Height.
			this.Invalidate();
		}

		#region TabDrawing

		/// <summary>
		/// This Method draws a doc like tab.
		/// </summary>
		/// <remarks>
		/// Uses direct positioning and calculates with references to widht and height of tab.
		/// </remarks>
		/// <param name="g">Graphics</param>
		/// <param name="BackColor">Backcolor of tab</param>
		/// <param name="LeftTopColor">Color to draw left and top line</param>
		/// <param name="RightBottomColor">Color to draw right and bottom lines of tab</param>
		private void DoDrawDocTab(Graphics g,
			Color BackColor,
			Color LeftTopColor,
			Color RightBottomColor)
		{
			//calc top to use for tab angle
			int top = this.active ? 0 : 1;
			//define points for drawing the tab
			Point[] pts = new Point[] 
			{
				//left bottom
				new Point(1,this.Height-1), // begin to draw - border not through!
				// left vertical line
				new Point(1,3+top),
				//left top angle
				new Point(3,1+top),
				//top
				new Point(this.Width-5,1+top),
				//right top angle
				new Point(this.Width-3,3+top),
				//right vertical line
				new Point(this.Width-3,this.Height)
			};
			// top is 0 for the active tab and 1 otherwise, so the active tab stands one pixel
			// higher. For Width 80, Height 24 and active, the fill runs (1,23), (1,3), (3,1),
			// (75,1), (77,3), (77,24).
			using(Brush brush = new SolidBrush(BackColor))
			{
				//1) fill the polygon
				g.FillPolygon(brush,pts);
			}
			// The outline sits one pixel outside the fill. For Width 80 and top 0 it runs (0,23),
			// (0,3), (3,0), (74,0).
			Point[] left_top = new Point[]
			{
				 //bottom left
				 new Point(0,this.Height-1),
				 //left vertical
				 new Point (0,3+top),
				 //left angle
				 new Point(3,top),
				//top line
				 new Point(this.Width-6,top)
			 };
			using(Pen pen = new Pen(LeftTopColor))
			{
				g.DrawLines(pen,left_top);
				// Short bottom line from the tab's right edge to the last column, e.g. (77,23) to
				// (79,23) for Width 80.
				g.DrawLine(pen, new Point(this.Width-3,this.Height-1),new Point(this.Width-1,this.Height-1));
			}
			//   2) Right vertical line and angle -> low color
			Point[] right_bottom = new Point[]
			{
				 //bottom left
				new Point(this.Width-5,1+top),
				new Point(this.Width-3,3+top),
				new Point(this.Width-3,this.Height-2)
			};
			//draw the right angle and the line
			using(Pen pen = new Pen(RightBottomColor))
			{
				// Right-hand shadow from the end of the top line down to Height - 2.
				g.DrawLines(pen,right_bottom);
			}
		}

		/// <summary>
		/// Draws the text displaied in the tab.
		/// </summary>
		/// <param name="g">graphics</param>
		/// <param name="foreground">color of the text</param>
		private void DoDrawText(Graphics g, Color foreground)
		{
			//align text bottom center
			int i = this.Height - this.Font.Height;
			//get font style (bold etc.)
			FontStyle fs = this.Font.Style;
			//use standard font
			using(Font font = new Font(this.Font, fs))
			{
				// The text box is Font.Height tall and vertically centred. Height 24 and a 13
				// pixel font give i = 11, so it starts at y = 5. It is inset 4 pixels on the left
				// and spans Width - 6. HotkeyPrefix.Show underlines the character after an
				// ampersand in Text.
				Brush brush = new SolidBrush(foreground);
				try
				{
					//button text format
					StringFormat format = new StringFormat(StringFormatFlags.FitBlackBox | 
						StringFormatFlags.NoWrap);
					//use ... character to show text isnt fully printet
					format.Trimming = StringTrimming.EllipsisCharacter;
					//when using keyboardcombination marks underlines appear
					format.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;
					//draw the text
					g.DrawString(this.Text, font, brush, 
						new RectangleF(4, i/2, this.Width-6, this.Height-i), 
						format);
				}
				finally
				{
					brush?.Dispose();
				}
			}
		}

		/// <summary>
		/// Draws a focus-rectangle
		/// </summary>
		/// <param name="g">graphics</param>
		private void DoDrawFocus(Graphics g)
		{
			//create a focus bith
			using(Pen pen = new Pen(this.active ? 
				SystemColors.ControlText : 
				SystemColors.Control))
			{
				//standard rectangle brush
				pen.DashStyle = DashStyle.Dot;
				//check borders of the rectangle
				int w = this.Width - 9;
				// The dotted rectangle spans x 3 to Width - 6 and y 5 to Height - 5. For Width 80,
				// Height 24 that gives w = 71 and h = 14.
				int h =	this.Height - 10;
				//only draw when results are valid
				if(w > 0 && h > 0)
				{
					// Skipped when the tab is 9 or fewer pixels wide or 10 or fewer tall, since
					// either would give a zero or negative size.
					g.DrawRectangle(pen, 3, 5, w, h);
				}
			}
		}
		#endregion

		/// <summary>
		/// Method to override onPaintBackground event so the backcolor is
		/// painted.
		/// </summary>
		/// <param name="pevent"></param>
		/// <seealso cref="OnPaint"/>
		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
			Brush b = new SolidBrush(SystemColors.Control);
			try
			{
				//fill rectangle whole based on tab width and height
				//when windows theme is active the controls are painted over so ot look strange
				pevent.Graphics.FillRectangle(b,0,0,this.Width,this.Height);
			}
			finally
			{
				b?.Dispose();
			}
		}
		/// <summary>
		/// Override OnPaint to control drawing of the tab and associated text.
		/// </summary>
		/// <param name="pevent">Eventarguments</param>
		/// <seealso ref="OnPaintBackground"/>
		protected override void OnPaint(PaintEventArgs pevent)
		{
			// base.OnPaint is not called, so the Button's own face is never drawn and the Paint
			// event is not raised. Everything visible comes from the steps below.
			Brush b = new SolidBrush(SystemColors.Control);
			try
			{
				//fill rectangle whole based on tab width and height
				//when windows theme is active the controls are painted over so ot look strange
				pevent.Graphics.FillRectangle(b,0,0,this.Width,this.Height);
			}
			finally
			{
				b?.Dispose();
			}

			//color to use for string
			Color foreColor;
			// Active tabs use the window-coloured highlight set. Inactive tabs use a ControlDark
			// face with window-coloured text.
			if(active)
			{
				//draw the selected tab
				this.DoDrawDocTab(
					pevent.Graphics,
					this.tabHighlightBackColor,
					this.tabHighlightDarkColor,
					this.tabHighlightDarkDarkColor);
				foreColor = this.textHighlightColor;
			}
			else
			{
				//draw a deselected tab
				this.DoDrawDocTab(
					pevent.Graphics,
					this.tabBackColor,
					this.tabDarkColor,
					this.tabDarkDarkColor);
				foreColor = this.textColor;
			}
			//draw text of tab
			this.DoDrawText(pevent.Graphics, foreColor);
			//when in tabstrip control focus enabled
			if(hasFocus)
			{
				//draw a border and focus rect
				this.DoDrawFocus(pevent.Graphics);
			}
		}
		/// <summary>
		/// Handling on enter event.
		/// Needed to change the focus status.
		/// </summary>
		/// <param name="e">not used</param>
		protected override void OnEnter(System.EventArgs e)
		{
			base.OnEnter (e);
			//change focus status
			this.hasFocus = true;
		}
		
		/// <summary>
		/// Handling of on leave event.
		/// </summary>
		/// <param name="e">not used</param>
		protected override void OnLeave(System.EventArgs e)
		{
			base.OnLeave (e);
			//change focus status
			this.hasFocus = false;
		}
        #endregion
        #region Fields
		/// <summary>
		/// Boolean value determining if a tab is active or not.
		/// Used when drawing the tab.
		/// </summary>
		private bool active = false;
		
		/// <summary>
		/// Determines if a tab control has focus or not.
		/// </summary>
		private bool hasFocus = false;

		/// <summary>
		/// Index of the tab in its tab strip.
		/// </summary>
		private int index;

		#region Colors

		//define some color variables for doc-style drawing of tab
		/// <summary>
		/// defines background color for active tab
		/// </summary>
		private readonly Color tabHighlightBackColor = SystemColors.Window;
		
		/// <summary>
		/// defines text color for active tab
		/// </summary>
		private readonly Color textHighlightColor = SystemColors.ControlText;

		/// <summary>
		/// defines  top and left border color for active tab
		/// </summary>
		private readonly Color tabHighlightDarkColor = SystemColors.ControlDark;

		/// <summary>
		/// defines  right and bottom border color for active tab
		/// </summary>
		private readonly Color tabHighlightDarkDarkColor = SystemColors.ControlDarkDark;

		/// <summary>
		/// defines background color for inactive tab
		/// </summary>
		private readonly Color tabBackColor = SystemColors.ControlDark;

		/// <summary>
		/// defines text color for inactive tab
		/// </summary>
		private readonly Color textColor = SystemColors.Window;

		/// <summary>
		/// defines top and left border color for inactive tab
		/// </summary>
		private readonly Color tabDarkColor = SystemColors.ControlDark;

		/// <summary>
		/// defines bottom and right border color for inactive tab
		/// </summary>
		private readonly Color tabDarkDarkColor = SystemColors.ControlDarkDark;
		#endregion
        #endregion
        #region Properties

		/// <summary>
		/// Gets or sets if a tab is active or not.
		/// </summary>
		[DefaultValue(false)]
		public bool Active
		{
			set
			{
				if(this.active != value)
				{
					active = value;
					// Invalidates only on a real change, so TabStrip can set Active on every tab
					// per click without repainting unchanged ones.
					this.Invalidate(true);
				}
			}
			get
			{
				return this.active;
			}
		}

		/// <summary>
		/// Simple access to own index.
		/// </summary>
		[DefaultValue(0)]
		public int Index
		{
			set
			{
				// TabStrip sets this to the tab's position in its lists and uses it to find the
				// paired control. Changing it breaks that pairing.
				this.index = value;
			}
			get
			{
				return this.index;
			}
		}

	    #endregion
	}
}
