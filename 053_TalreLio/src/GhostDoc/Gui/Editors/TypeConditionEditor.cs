/*
 * Edits a MatchCondition from a property grid. GetEditStyle reports Modal, so EditValue opens a
 * TypeConditionEditorDialog on the value.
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
            : base()
        {
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var condition = value as MatchCondition;
            // Null or any other type is returned unchanged, and no dialog opens.
            if (condition == null)
            {
                return value;
            }

            var dialog = new TypeConditionEditorDialog();
            dialog.MatchCondition = condition;
            DialogResult result = dialog.ShowDialog();
            // The same instance comes back whatever the dialog result, so edits persist only if
            // the dialog changes it in place.
            return condition;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }
    }
}
