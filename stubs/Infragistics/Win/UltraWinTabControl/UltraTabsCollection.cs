// Stand-in for Infragistics.Win.UltraWinTabControl.UltraTabsCollection (Infragistics NetAdvantage, not served by any registry): the tabs of an UltraTabControl, by index or key.
namespace Infragistics.Win.UltraWinTabControl
{
    using System.Collections.ObjectModel;

    public class UltraTabsCollection : Collection<UltraTab>
    {
        private readonly UltraTabControl owner;

        internal UltraTabsCollection(UltraTabControl owner)
        {
            this.owner = owner;
        }

        public UltraTab this[string key]
        {
            get
            {
                foreach (UltraTab tab in this)
                {
                    if (tab.Key == key)
                    {
                        return tab;
                    }
                }

                return null;
            }
        }

        public void AddRange(UltraTab[] tabs)
        {
            foreach (UltraTab tab in tabs)
            {
                this.Add(tab);
            }
        }

        protected override void InsertItem(int index, UltraTab item)
        {
            base.InsertItem(index, item);
            item.Attach(this.owner);
            this.owner.ShowTabs();
        }

        protected override void RemoveItem(int index)
        {
            this[index].Control = null;
            base.RemoveItem(index);
            this.owner.ShowTabs();
        }
    }
}
