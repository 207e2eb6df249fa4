/*
 * A modal property-grid editor that opens a TypeConditionEditorDialog for MatchCondition values.
 * Other values come back unchanged.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace TalreLio.GhostDoc.Gui.Editors
{
    public sealed class TypeConditionEditor : UITypeEditor
    {
        public TypeConditionEditor()
        {
        }

        public override object EditValue(ITypeDescriptorContext context,
                                         IServiceProvider provider, object value)
        {
            MatchCondition condition = value as MatchCondition;
            if ((object)condition == null)
            {
                return value;
            }

            TypeConditionEditorDialog dialog = new TypeConditionEditorDialog();
            dialog.MatchCondition = condition;
            dialog.ShowDialog();
            // The dialog result is not checked. The condition object passed in is always what
            // comes back.
            return condition;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }
    }
}
