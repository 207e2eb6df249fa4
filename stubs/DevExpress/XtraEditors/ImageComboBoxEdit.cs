// Stand-in for DevExpress.XtraEditors.ImageComboBoxEdit (not served by any registry): a drop-down list ComboBox showing the descriptions of its Properties.Items.
namespace DevExpress.XtraEditors
{
    using System.Windows.Forms;
    using DevExpress.LookAndFeel;
    using DevExpress.XtraEditors.Repository;

    public class ImageComboBoxEdit : ComboBox
    {
        public ImageComboBoxEdit()
        {
            this.DropDownStyle = ComboBoxStyle.DropDownList;
            this.Properties = new RepositoryItemImageComboBox(this);
        }

        public RepositoryItemImageComboBox Properties { get; }

        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();

        public object EditValue { get; set; }
    }
}
