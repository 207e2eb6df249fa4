using System;
using System.Drawing.Design;
using TalreLio.GhostDoc.Configuration;
using System.ComponentModel;



using System.Windows.Forms;

namespace TalreLio.GhostDoc.Gui.Editors
{
  /// <summary>
  /// This type editor allows to edit a template string.
  /// </summary>
  /// <remarks>
  /// This class can only be used for property grid items that return a <see cref="SettingsEditProxy"/> as parent object.
  /// </remarks>
  public sealed class TemplateStringEditor : UITypeEditor
  {
    public override Object EditValue(
      ITypeDescriptorContext context, IServiceProvider provider, Object value)
    {
      // Non-string values, including null, are returned as they came in.
      string templateString = value as string;
      if (templateString == null)
      {
        return value;
      }
      // Without a SettingsEditProxy parent there is no rule argument type to give the dialog, so
      // the value is left unchanged.
      SettingsEditProxy proxy = context.GetParentObject() as SettingsEditProxy;
      if (proxy == null)
      {
        return value;
      }
      TemplateStringEditorDialog dialogForm = new TemplateStringEditorDialog();
      dialogForm.TemplateText = templateString;
      dialogForm.RuleArgsType = proxy.RuleArgsType;
      var result = dialogForm.ShowDialog();
      // Any result other than OK, including closing the dialog, keeps the original template text.
      if (result != System.Windows.Forms.DialogResult.OK)
      {
        return value;
      }
      return dialogForm.TemplateText;
    }

    public override UITypeEditorEditStyle GetEditStyle(
      ITypeDescriptorContext context)
    {
      return UITypeEditorEditStyle.Modal;
    }
  }
}
