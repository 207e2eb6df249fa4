using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win;

namespace DocumentationMaintenance
{
	/// <summary>
	/// The comment editor form.
	/// </summary>
	internal partial class CommentEditorForm : Form
	{
		/// <summary>
		/// Renders a solid custom border around an element.
		/// </summary>
		private partial class BorderDrawFilter : IUIElementDrawFilter
		{
			/// <summary>
			/// The border color.
			/// </summary>
			private Color borderColor;

			/// <summary>
			/// Initializes a new instance of the <see cref="BorderDrawFilter" /> class.
			/// </summary>
			public BorderDrawFilter()
			{
			}

			/// <summary>
			/// Gets or sets the border color.
			/// </summary>
			/// <value>The border color.</value>
			public Color BorderColor
			{
				get { return borderColor; }
				set { borderColor = value; }
			}

			#region IUIElementDrawFilter Members

			/// <summary>
			/// Draws the element.
			/// </summary>
			/// <param name="drawPhase">The draw phase.</param>
			/// <param name="drawParams">The draw params.</param>
			/// <returns></returns>
			public bool DrawElement(DrawPhase drawPhase, ref UIElementDrawParams drawParams)
			{
				// The element's own rectangle is passed as both the border bounds and the clip
				// area, so the solid border is drawn in BorderColor on all four sides.
				drawParams.DrawBorders(UIElementBorderStyle.Solid, Border3DSide.All, BorderColor,
				                       drawParams.Element.Rect, drawParams.Element.Rect);
				// Returning true marks the phase as handled, so the control skips its own default
				// drawing for it.
				return true;
			}
			public DrawPhase GetPhasesToFilter(ref UIElementDrawParams drawParams)
			{
				return DrawPhase.BeforeDrawElement;
			}

			#endregion
		}

		/// <summary>
		/// Suppresses the drawing of the focus rectangle.
		/// </summary>
		public class HtmlToXmlConverter : IUIElementDrawFilter
		{
			/// <summary>
			/// Initializes a new instance of the <see cref="HtmlToXmlConverter" /> class.
			/// </summary>
			public HtmlToXmlConverter()
			{
			}

			#region IUIElementDrawFilter Members

			/// <summary>
			/// Draws the element.
			/// </summary>
			/// <param name="drawPhase">The draw phase.</param>
			/// <param name="drawParams">The draw params.</param>
			/// <returns>
			/// 	<c>true</c> if custom draw activity was performed against the element; otherwise, <c>false</c>.
			/// </returns>
			public bool DrawElement(DrawPhase drawPhase, ref UIElementDrawParams drawParams)
			{
				// Returning true in the BeforeDrawFocus phase tells the control this phase is
				// handled, so it skips drawing the focus rectangle.
				return true;
			}

			/// <summary>
			/// Gets the phases to filter.
			/// </summary>
			/// <param name="drawParams">The draw params.</param>
			/// <returns></returns>
			public DrawPhase GetPhasesToFilter(ref UIElementDrawParams drawParams)
			{
				// Only the focus phase is filtered, so all other drawing of the element stays
				// default.
				return DrawPhase.BeforeDrawFocus;
			}

			#endregion
		}

	}
}
