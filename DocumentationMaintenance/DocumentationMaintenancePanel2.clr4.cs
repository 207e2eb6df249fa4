using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win;
using TalreLio.Core.ExceptionHandling;
using TalreLio.GhostDoc.DocumentationMaintenance;

namespace DocumentationMaintenance
{
    internal partial class DocumentationMaintenancePanel2 : UserControl
    {
        private partial class BorderDrawFilter : IUIElementDrawFilter
        {
            /// <summary>
            /// Gets or sets the border color.
            /// </summary>
            public Color BorderColor { get; set; }

            /// <summary>
            /// Draws the element.
            /// </summary>
            /// <param name="drawPhase">The draw phase.</param>
            /// <param name="drawParams">The draw params.</param>
            /// <returns>
            /// <c>True</c> to skip the default drawing of this phase.
            /// </returns>
            public bool DrawElement(DrawPhase drawPhase, ref UIElementDrawParams drawParams)
            {
                // Draws a raised 3D border on every side in BorderColor, using the element's full
                // rectangle as both the border and the clip area.
                drawParams.DrawBorders(UIElementBorderStyle.Raised, Border3DSide.All, BorderColor,
                    drawParams.Element.Rect, drawParams.Element.Rect);

                // Returning true stops the grid from drawing its own border over this one.
                return true;
            }
            public DrawPhase GetPhasesToFilter(ref UIElementDrawParams drawParams)
            {
                return DrawPhase.BeforeDrawElement;
            }
        }

        /// <summary>
        /// Filters only the AfterDrawElement phase and draws nothing in it.
        /// </summary>
        private class GridLayoutHelper : IUIElementDrawFilter
        {
            /// <summary>
            /// Draws the element.
            /// </summary>
            /// <param name="drawPhase">The draw phase.</param>
            /// <param name="drawParams">The draw params.</param>
            /// <returns>
            /// <c>True</c> to skip the default drawing of this phase.
            /// </returns>
            public bool DrawElement(DrawPhase drawPhase, ref UIElementDrawParams drawParams)
            {
                // Returning true skips the grid's default after-draw work for every filtered
                // element.
                return true;
            }

            /// <summary>
            /// Gets the phases to filter.
            /// </summary>
            /// <param name="drawParams">The draw params.</param>
            public DrawPhase GetPhasesToFilter(ref UIElementDrawParams drawParams)
            {
                // All other phases are left to the grid's normal drawing.
                return DrawPhase.AfterDrawElement;
            }
        }
    }
}
