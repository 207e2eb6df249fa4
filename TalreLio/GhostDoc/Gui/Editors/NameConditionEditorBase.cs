/*
 * A generic modal property-grid editor for MatchCondition values that opens a new TDialog on the
 * condition. Values that are not a MatchCondition come back untouched.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace TalreLio.GhostDoc.Gui.Editors
{
    public class NameConditionEditorBase<TDialog> : UITypeEditor 
        where TDialog : NameConditionEditorDialog, new()
    {
        public NameConditionEditorBase()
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

            TDialog dialog = new TDialog();
            dialog.MatchCondition = condition;
            dialog.ShowDialog();
            // The dialog result is ignored and the same instance is returned, so any edit must be
            // applied to that object by the dialog.
            return condition;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }
    }
}
