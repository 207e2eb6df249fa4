/*
 * Shows modal refactoring dialogs for rename, rename exception type and encapsulate field, and
 * builds a template drop-down editor control. Each dialog method builds its form and fetches the
 * host application object from the service registry. It wraps that object in a WinWrapper, passes
 * it as the dialog owner and shows the form modally. Results go into the ref parameters only when
 * the user confirms with OK. Otherwise the ref values stay as passed and false is returned. The
 * using blocks dispose each form after its dialog closes.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using TalreLio.CodeItRight.Gui;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;

namespace Singletons
{
    sealed class ExtensionService : AbstractService, IGuiService
    {
        public ExtensionService()
        {            
        }

        #region IGuiService Members

        public bool ShowRenameDialog(string codeElementName, object parsedObject, bool caseSensitive, 
            ref string newName)
        {
            // Starts from the name as given, so the dialog still opens with the original name if
            // GetUniqueName throws ArgumentException.
            string elementName = codeElementName;
            try
            {
                elementName = SuggestCorrectedCirSnippetHelper.GetUniqueName(codeElementName,
                    parsedObject);
            }
            catch (ArgumentException)
            {
            }

            using(RenameForm renameForm = new RenameForm(elementName, parsedObject, 
                      caseSensitive))
            {
                WinWrapper vs8Window = new WinWrapper();
                // The service is cast without a check, so IAmbienceAddInService must be
                // registered; a null result would throw at the next line.
                IAmbienceAddInService ambience = (IAmbienceAddInService)ServiceManager.Services.GetService(
                    typeof(IAmbienceAddInService));
                vs8Window.applicationObject = ambience.ApplicationObject;

                if(renameForm.ShowDialog(vs8Window) == DialogResult.OK)
                {
                    // newName is written only on OK, so after a cancel the caller still holds its
                    // original value.
                    newName = renameForm.NewName;
                
                    return true;
                }
            
                return false;
            }
        }

        public bool ShowRenameExceptionTypeDialog(string codeElementName, object memberObject, 
            bool caseSensitive, ref string newName)
        {
            // memberObject must be an IMember; any other object throws InvalidCastException before
            // any dialog is shown.
            using(RenameExceptionTypeForm renameForm = new RenameExceptionTypeForm(
                      codeElementName, (IMember)memberObject, caseSensitive))
            {
                WinWrapper vs8Window = new WinWrapper();
                IAmbienceAddInService ambience = (IAmbienceAddInService)ServiceManager.Services.GetService(
                    typeof(IAmbienceAddInService));
                vs8Window.applicationObject = ambience.ApplicationObject;

                if(renameForm.ShowDialog(vs8Window) == DialogResult.OK)
                {
                    newName = renameForm.NewName;
                
                    return true;
                }

                return false;
            }
        }

        public bool ShowEncapsulateFieldDialog(ref IVirtualProperty property,
            IField field, ref bool updateLocalReferences)
        {
            using(EncapsulateFieldForm form = new EncapsulateFieldForm(property, field))
            {
                WinWrapper vs8Window = new WinWrapper();
                IAmbienceAddInService ambience = (IAmbienceAddInService)ServiceManager.Services.GetService(
                    typeof(IAmbienceAddInService));
                vs8Window.applicationObject = ambience.ApplicationObject;

                // Starts the form from the caller's current choice, so reopening the dialog keeps
                // the earlier setting.
                form.UpdateLocalReferences = updateLocalReferences;

                if(form.ShowDialog(vs8Window) == DialogResult.OK)
                {
                    // property and updateLocalReferences are replaced only on OK; a cancel leaves
                    // both as the caller passed them.
                    property = form.Property;
                    updateLocalReferences = form.UpdateLocalReferences;

                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Same flow as the overload above, but the field name is also passed into the form and
        /// read back on OK.
        /// </summary>
        public bool ShowEncapsulateFieldDialog(ref IVirtualProperty property, IField field,
            ref string fieldName, ref bool updateLocalReferences)
        {
            using(EncapsulateFieldForm form = new EncapsulateFieldForm(property, field, fieldName))
            {
                WinWrapper vs8Window = new WinWrapper();
                IAmbienceAddInService ambience = (IAmbienceAddInService)ServiceManager.Services.GetService(
                    typeof(IAmbienceAddInService));
                vs8Window.applicationObject = ambience.ApplicationObject;

                form.UpdateLocalReferences = updateLocalReferences;

                if(form.ShowDialog(vs8Window) == DialogResult.OK)
                {
                    property = form.Property;
                    updateLocalReferences = form.UpdateLocalReferences;
                    fieldName = form.FieldName;

                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Shows nothing itself; it returns a new control that is not disposed here. service must
        /// be an IWindowsFormsEditorService or the cast throws.
        /// </summary>
        public Control ShowT4DropDownEditorDialog(object service, string templateText,
            string defaultTemplate)
        {
            return new T4DropDownEditor((IWindowsFormsEditorService)service, templateText,
                defaultTemplate);
        }

        #endregion
    }
}
