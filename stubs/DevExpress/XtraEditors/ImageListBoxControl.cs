// Stand-in for DevExpress.XtraEditors.ImageListBoxControl (not served by any registry): a ListBox whose Items are added with an image index.
namespace DevExpress.XtraEditors
{
    using System.Windows.Forms;
    using DevExpress.LookAndFeel;
    using DevExpress.XtraEditors.Controls;

    public class ImageListBoxControl : ListBox
    {
        public ImageListBoxControl()
        {
            this.Items = new ImageListBoxItemCollection(base.Items);
        }

        public new ImageListBoxItemCollection Items { get; }

        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
    }
}
