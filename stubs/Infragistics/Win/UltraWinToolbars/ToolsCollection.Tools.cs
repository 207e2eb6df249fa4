// Stand-in for Infragistics.Win.UltraWinToolbars.ToolsCollection (Infragistics NetAdvantage, not served by any registry):
// adding tools themselves to a toolbar's tools, and a tool's position once added, as the comment editor uses them.
namespace Infragistics.Win.UltraWinToolbars
{
    public partial class ToolsCollection
    {
        /// <summary>Adds the tool; gives its index.</summary>
        public new int Add(ToolBase tool)
        {
            base.Add(tool);
            return this.Count - 1;
        }

        public void AddToolRange(ToolBase[] tools)
        {
            this.AddRange(tools);
        }
    }
}
