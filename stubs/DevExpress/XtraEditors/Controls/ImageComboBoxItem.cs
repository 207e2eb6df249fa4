// Stand-in for DevExpress.XtraEditors.Controls.ImageComboBoxItem (not served by any registry): an item of an image combo box: its shown text, value and image.
namespace DevExpress.XtraEditors.Controls
{
    public class ImageComboBoxItem
    {
        public ImageComboBoxItem(string description, object value, int imageIndex)
        {
            this.Description = description;
            this.Value = value;
            this.ImageIndex = imageIndex;
        }

        public string Description { get; set; }

        public object Value { get; set; }

        public int ImageIndex { get; set; }

        public override string ToString()
        {
            return this.Description;
        }
    }
}
