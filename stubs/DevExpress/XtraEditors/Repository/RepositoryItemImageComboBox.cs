// Stand-in for DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox (not served by any registry): the settings of an image combo box: its items and buttons.
namespace DevExpress.XtraEditors.Repository
{
    using System.ComponentModel;
    using System.Windows.Forms;
    using DevExpress.XtraEditors.Controls;

    public class RepositoryItemImageComboBox : ISupportInitialize
    {
        public RepositoryItemImageComboBox(ComboBox owner)
        {
            this.Items = new ImageComboBoxItemCollection(owner.Items);
        }

        public ImageComboBoxItemCollection Items { get; }

        public EditorButtonCollection Buttons { get; } = new EditorButtonCollection();

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}
