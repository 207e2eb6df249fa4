// Stand-in for DevExpress.XtraEditors.Controls.ImageComboBoxItemCollection (not served by any registry): the items of an image combo box, kept as the items of the ComboBox it belongs to.
namespace DevExpress.XtraEditors.Controls
{
    using System.Windows.Forms;

    public class ImageComboBoxItemCollection
    {
        private readonly ComboBox.ObjectCollection items;

        public ImageComboBoxItemCollection(ComboBox.ObjectCollection items)
        {
            this.items = items;
        }

        public int Count => this.items.Count;

        public ImageComboBoxItem this[int index] => (ImageComboBoxItem)this.items[index];

        public int Add(ImageComboBoxItem item)
        {
            return this.items.Add(item);
        }
    }
}
