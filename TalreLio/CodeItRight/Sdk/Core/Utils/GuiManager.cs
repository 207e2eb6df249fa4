/*
 * Opens rename, encapsulate-field and T4 template editor dialogs through the IGuiService
 * registered with ServiceManager. Every method looks the service up again on each call and casts
 * it before forwarding its arguments. The ref parameters carry starting values in and the dialog's
 * results back out, and the bool result comes straight from the service.
 */
using System.Windows.Forms.Design;
using System.Windows.Forms;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Sdk.Core.Utils
{
    public sealed class GuiManager
    {
        private GuiManager()
        {
        }
        /// <summary>
        /// The service takes caseSensitive ahead of newName; newName supplies the starting name and
        /// receives the one that was entered.
        /// </summary>
        static public bool ShowRenameDialog(string codeElementName, object parsedObject, ref string newName, bool caseSensitive)
        {
            IGuiService currentGuiService = (IGuiService)ServiceManager.Services.GetService(typeof(IGuiService));
            return currentGuiService.ShowRenameDialog(codeElementName, parsedObject, caseSensitive, ref newName);
        }

        static public bool ShowRenameExceptionTypeDialog(string codeElementName, object memberObject, ref string newName, bool caseSensitive)
        {
            IGuiService currentGuiService = (IGuiService)ServiceManager.Services.GetService(typeof(IGuiService));
            return currentGuiService.ShowRenameExceptionTypeDialog(codeElementName, memberObject, caseSensitive, ref newName);
        }
        /// <summary>
        /// property, fieldName and updateLocalReferences are all passed by reference, so the dialog
        /// can update each of them.
        /// </summary>
        static public bool ShowEncapsulateFieldDialog(ref IVirtualProperty property, IField field, 
            ref string fieldName, ref bool updateLocalReferences)
        {
            IGuiService currentGuiService = (IGuiService)ServiceManager.Services.GetService(typeof(IGuiService));
            return currentGuiService.ShowEncapsulateFieldDialog(ref property, field, ref fieldName, ref updateLocalReferences);
        }

        /// <summary>
        /// Overload without a field name argument; only property and updateLocalReferences come
        /// back from the dialog.
        /// </summary>
        static public bool ShowEncapsulateFieldDialog(ref IVirtualProperty property, IField field,
            ref bool updateLocalReferences)
        {
            IGuiService currentGuiService = (IGuiService)ServiceManager.Services.GetService(typeof(IGuiService));
            return currentGuiService.ShowEncapsulateFieldDialog(ref property, field, ref updateLocalReferences);
        }
        /// <summary>
        /// Returns the editor control the service builds for the drop-down editor service from the
        /// current and default template text.
        /// </summary>
        static public Control GetT4TemplateEditor(IWindowsFormsEditorService service, string templateText,
            string defaultTemplate)
        {
            IGuiService currentGuiService = (IGuiService)ServiceManager.Services.GetService(typeof(IGuiService));
            
            return currentGuiService.ShowT4DropDownEditorDialog(service, templateText, defaultTemplate);
        }
    }
}
