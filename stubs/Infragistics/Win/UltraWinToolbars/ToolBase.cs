// Stand-in for Infragistics.Win.UltraWinToolbars.ToolBase (Infragistics NetAdvantage, not served by any registry): a tool known by its key; toolbars show it by that key.
namespace Infragistics.Win.UltraWinToolbars
{
    using Infragistics.Win;

    public abstract partial class ToolBase
    {
        protected ToolBase(string key)
        {
            this.Key = key;
        }

        public string Key { get; private set; }

        public SharedProps SharedProps { get; internal set; } = new SharedProps();

        public SharedProps SharedPropsInternal
        {
            get { return this.SharedProps; }
        }

        public InstanceProps InstanceProps { get; } = new InstanceProps();

        public DefaultableBoolean CustomizedVisible { get; set; }
    }
}
