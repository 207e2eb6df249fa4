// Stand-in for DevExpress.XtraEditors.Controls.EditorButtonCollection (not served by any registry): the buttons of an editor.
namespace DevExpress.XtraEditors.Controls
{
    using System.Collections.ObjectModel;

    public class EditorButtonCollection : Collection<EditorButton>
    {
        public void AddRange(EditorButton[] buttons)
        {
            foreach (EditorButton button in buttons)
            {
                this.Add(button);
            }
        }
    }
}
