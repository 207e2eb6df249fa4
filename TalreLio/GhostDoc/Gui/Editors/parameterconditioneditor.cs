/*
 * A modal property-grid editor that opens a ParameterConditionEditorDialog on a ParameterCondition
 * value. Any other value, including null, is returned unchanged.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace TalreLio.GhostDoc.Gui.Editors
{
    public sealed class ParameterConditionEditor : UITypeEditor
    {
        public ParameterConditionEditor()
        {
        }

        public override object EditValue(ITypeDescriptorContext context,
                                         IServiceProvider provider, object value)
        {
            ParameterCondition condition = value as ParameterCondition;
            if ((object)condition == null)
            {
                return value;
            }

            ParameterConditionEditorDialog dialog = new ParameterConditionEditorDialog();
            dialog.ParameterCondition = condition;
            dialog.ShowDialog();
            // Whether the dialog is confirmed or cancelled, the original object is returned, so
            // changes count only if the dialog makes them on this instance.
            return condition;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }
    }
}
