/*
 * Lets a property grid edit a list-valued property in a modal dialog: GetEditStyle asks for Modal,
 * and EditValue passes the list to the dialog.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;


using System.Windows.Forms;

namespace TalreLio.GhostDoc.Gui.Editors
{
  /// <summary>
  /// This type editor allows to edit a IList string items.
  /// </summary>
  public sealed class StringListEditor : UITypeEditor
  {
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value)
    {
      IList items = value as IList;
      // Values that are not lists are returned untouched, so the dialog opens only for IList
      // values.
      if (items == null)
      {
        return value;
      }
      StringListEditorDialog dialog = new StringListEditorDialog();
      dialog.Items = items;
      var result = dialog.ShowDialog();
      // The same list instance is returned whatever the dialog result.
      return items;
    }

    public override UITypeEditorEditStyle GetEditStyle(
      ITypeDescriptorContext context)
    {
      return UITypeEditorEditStyle.Modal;
    }
  }
}
