/*
 * Binds the generic modal condition editor to MethodNameConditionEditorDialog; the base class does
 * all the editing.
 */
using System.Drawing.Design;
using System.Windows.Forms;

namespace TalreLio.GhostDoc.Gui.Editors
{
    public sealed class MethodNameConditionEditor : NameConditionEditorBase<MethodNameConditionEditorDialog>
    {
        public MethodNameConditionEditor()
        {
        }
    }
}
