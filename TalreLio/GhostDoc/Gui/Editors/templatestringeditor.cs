/*
 * A modal editor for template strings. It needs the edited object to be a SettingsEditProxy, whose
 * RuleArgsType it passes to the dialog.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace TalreLio.GhostDoc.Gui.Editors
{
    public sealed class TemplateStringEditor : UITypeEditor
    {
        public TemplateStringEditor()
        {
        }

        public override object EditValue(ITypeDescriptorContext context,
                                         IServiceProvider provider, object value)
        {
            string text = value as string;
            if (text == null)
            {
                return value;
            }

            // If the property's owner is not a SettingsEditProxy, there is no RuleArgsType to
            // supply, so the value stays as it was.
            SettingsEditProxy proxy = context.Instance as SettingsEditProxy;
            if ((object)proxy == null)
            {
                return value;
            }

            TemplateStringEditorDialog dialog = new TemplateStringEditorDialog();
            dialog.TemplateText = text;
            dialog.RuleArgsType = proxy.RuleArgsType;
            // Cancelling, or any result other than OK, keeps the old string. Only an OK result
            // replaces it with the dialog's text.
            if (dialog.ShowDialog() != DialogResult.OK)
            {
                return value;
            }

            return dialog.TemplateText;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }
    }
}
