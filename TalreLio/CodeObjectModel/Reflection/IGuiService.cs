/*
 * Declares dialog entry points behind one interface: four return bool and pass names, the property
 * or flags by ref, so an implementation can read and replace the caller's values; the last returns
 * a Windows Forms Control.
 */
using System.Windows.Forms;

namespace TalreLio.CodeObjectModel.Reflection
{
  public interface IGuiService
  {
    bool ShowRenameDialog (string codeElementName, object parsedObject, bool caseSensitive, ref string newName);
    bool ShowRenameExceptionTypeDialog(string codeElementName, object memberObject, bool caseSensitive, ref string newName);
    bool ShowEncapsulateFieldDialog(ref IVirtualProperty property, IField field, ref bool updateLocalReferences);
    bool ShowEncapsulateFieldDialog(ref IVirtualProperty property, IField field, ref string fieldName, ref bool updateLocalReferences);
    Control ShowT4DropDownEditorDialog(object service, string templateText, string defaultTemplate);
  }
}
