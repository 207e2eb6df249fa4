// Stand-in for Infragistics.Win.UltraWinToolbars.ToolsCollection (Infragistics NetAdvantage, not served by any registry): tools by index or key.
namespace Infragistics.Win.UltraWinToolbars
{
    using System.Collections.ObjectModel;

    public partial class ToolsCollection : Collection<ToolBase>
    {
        public ToolBase this[string key]
        {
            get
            {
                foreach (ToolBase tool in this)
                {
                    if (tool.Key == key)
                    {
                        return tool;
                    }
                }

                return null;
            }
        }

        public void AddRange(ToolBase[] tools)
        {
            foreach (ToolBase tool in tools)
            {
                this.Add(tool);
            }
        }

        /// <summary>Adds a tool that stands for the manager's tool of that key (its type and settings come from there when shown).</summary>
        public ToolBase AddTool(string key)
        {
            ToolBase tool = new ButtonTool(key);
            this.Add(tool);
            return tool;
        }

        public void AddToolRange(string[] keys)
        {
            foreach (string key in keys)
            {
                this.AddTool(key);
            }
        }
    }
}
