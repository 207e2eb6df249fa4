// Stand-in for DevExpress.XtraEditors.Controls.ImageListBoxItemCollection (not served by any registry): the items of an image list box, kept as the items of the ListBox it belongs to.
namespace DevExpress.XtraEditors.Controls
{
    using System.Windows.Forms;

    public class ImageListBoxItemCollection
    {
        private readonly ListBox.ObjectCollection items;

        public ImageListBoxItemCollection(ListBox.ObjectCollection items)
        {
            this.items = items;
        }

        public int Count => this.items.Count;

        public object this[int index] => this.items[index];

        public int Add(object value, int imageIndex)
        {
            return this.items.Add(value);
        }
    }
}
