// Stand-in for DevExpress.XtraEditors.Controls.EditorButton (not served by any registry): a button of an editor; the combo box stand-in shows its own drop-down button.
namespace DevExpress.XtraEditors.Controls
{
    public class EditorButton
    {
        public EditorButton(ButtonPredefines kind)
        {
            this.Kind = kind;
        }

        public ButtonPredefines Kind { get; }
    }
}
