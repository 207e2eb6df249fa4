/*
 * Binds the generic modal condition editor to NameConditionEditorDialog, with no added behaviour.
 */
using System.Drawing.Design;
using System.Windows.Forms;

namespace TalreLio.GhostDoc.Gui.Editors
{
    public sealed class NameConditionEditor : NameConditionEditorBase<NameConditionEditorDialog>
    {
        public NameConditionEditor()
        {
        }
    }
}
