/*
 * Shows the modal refactoring dialogs for renaming, renaming an exception type and encapsulating a
 * field, and builds a T4 drop-down editor control. Each Show method builds its form from the
 * inputs and parents it to the host application window, wrapped in a WinWrapper and fetched from
 * the service manager. It copies the form's values into the ref parameters only when the user
 * confirms with OK, and then returns true. On any other result the ref parameters keep the
 * caller's values and the method returns false. The form is disposed in the finally block once it
 * has been built.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using TalreLio.CodeItRight.Gui;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;

namespace Analysis
{
	internal sealed class RenameDialogService : AbstractService, IGuiService
	{
		public RenameDialogService()
		{
		}

		public bool ShowRenameDialog(string codeElementName, object parsedObject, bool caseSensitive, ref string newName)
		{
			// The original name is the fallback if no unique name can be made. Only
			// ArgumentException is caught, so any other exception from the helper propagates
			// before a dialog is built.
			string suggestedName = codeElementName;
			
			try
			{
				suggestedName = SuggestCorrectedCirSnippetHelper.GetUniqueName(codeElementName, parsedObject);
			}
			catch (ArgumentException)
			{
			}
			
			RenameForm dialog = new RenameForm(suggestedName, parsedObject, caseSensitive);
			try
			{
				var wrapper = new WinWrapper();
				wrapper.applicationObject = ((IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService))).ApplicationObject;
				
				if (dialog.ShowDialog(wrapper) == DialogResult.OK)
				{
					newName = dialog.NewName;
					return true;
				}
			}
			finally
			{
				// The form is disposed even when getting the host service or showing the dialog
				// throws.
				if (dialog != null)
					dialog.Dispose();
			}
			return false;
		}
		
		public bool ShowRenameExceptionTypeDialog(string codeElementName, object memberObject, bool caseSensitive, ref string newName)
		{
			// The cast throws InvalidCastException if memberObject is not an IMember, before any
			// form exists.
			RenameExceptionTypeForm dialog = new RenameExceptionTypeForm(codeElementName, (IMember)memberObject, caseSensitive);
			try
			{
				var wrapper = new WinWrapper();
				wrapper.applicationObject = ((IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService))).ApplicationObject;
				
				if (dialog.ShowDialog(wrapper) == DialogResult.OK)
				{
					newName = dialog.NewName;
					return true;
				}
			}
			finally
			{
				if (dialog != null)
					dialog.Dispose();
			}
			return false;
		}
		
		public bool ShowEncapsulateFieldDialog(ref IVirtualProperty property, IField field, ref bool updateLocalReferences)
		{
			EncapsulateFieldForm dialog = new EncapsulateFieldForm(property, field);
			try
			{
				var wrapper = new WinWrapper();
				wrapper.applicationObject = ((IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService))).ApplicationObject;
				
				// Seeds the form with the caller's current choice, so the dialog opens showing the
				// existing setting.
				dialog.UpdateLocalReferences = updateLocalReferences;
				
				if (dialog.ShowDialog(wrapper) == DialogResult.OK)
				{
					property = dialog.Property;
					updateLocalReferences = dialog.UpdateLocalReferences;
					return true;
				}
			}
			finally
			{
				if (dialog != null)
					dialog.Dispose();
			}
			return false;
		}
		
		/// <summary>
		/// Same flow as the other overload, but the user may also edit the backing field name,
		/// which is copied back only on OK.
		/// </summary>
		public bool ShowEncapsulateFieldDialog(ref IVirtualProperty property, IField field, ref string fieldName, ref bool updateLocalReferences)
		{
			EncapsulateFieldForm dialog = new EncapsulateFieldForm(property, field, fieldName);
			try
			{
				var wrapper = new WinWrapper();
				wrapper.applicationObject = ((IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService))).ApplicationObject;
				
				dialog.UpdateLocalReferences = updateLocalReferences;
				
				if (dialog.ShowDialog(wrapper) == DialogResult.OK)
				{
					property = dialog.Property;
					updateLocalReferences = dialog.UpdateLocalReferences;
					fieldName = dialog.FieldName;
					return true;
				}
			}
			finally
			{
				if (dialog != null)
					dialog.Dispose();
			}
			return false;
		}
		
		public Control ShowT4DropDownEditorDialog(object service, string templateText, string defaultTemplate)
		{
			// The control is returned, not shown; the caller hosts it. A service that is not an
			// IWindowsFormsEditorService throws InvalidCastException.
			return new T4DropDownEditor((IWindowsFormsEditorService)service, templateText, defaultTemplate);
		}
	}
}
