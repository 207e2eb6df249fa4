/*
 * A modal property-grid editor that hands any IList value to a StringListEditorDialog. Non-list
 * values pass through unchanged.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace TalreLio.GhostDoc.Gui.Editors
{
    public sealed class StringListEditor : UITypeEditor
    {
        public StringListEditor()
        {
        }

        public override object EditValue(ITypeDescriptorContext context,
                                         IServiceProvider provider,
                                         object value)
        {
            IList items = value as IList;
            if (items == null)
            {
                return value;
            }

            StringListEditorDialog dialog = new StringListEditorDialog();
            dialog.Items = items;
            dialog.ShowDialog();
            // The same list is returned whatever the dialog result, so edits take effect only by
            // changing this list in place.
            return items;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }
    }
}
