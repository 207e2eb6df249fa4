using System;
using System.ComponentModel;
using System.Reflection;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.CodeItRight.Sdk.Utils;

namespace TalreLio.CodeItRight.Sdk.T4.Editors
{
	/// <summary>
	/// Provides a custom property editor that allows to edit T4 templates in
	/// CodeItRight CodeItSample editor.
	/// </summary>
	public class T4TemplateTypeEditor : UITypeEditor
	{
		/// <summary>
		/// Gets a value indicating whether drop-down editors should be resizable by the user.
		/// </summary>
		public override bool IsDropDownResizable
		{
			get { return true; }
		}
		
		/// <summary>
		/// Gets the editor style used by the EditValue method.
		/// </summary>
		/// <param name="context">An System.ComponentModel.ITypeDescriptorContext that can be used to gain additional context information.</param>
		/// <returns>A System.Drawing.Design.UITypeEditorEditStyle value that indicates the style of editor used by EditValue.</returns>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			// The drop-down appears only when there is an object to edit, since the default
			// template is fetched from that instance.
			if (context != null && context.Instance != null)
			{
				return UITypeEditorEditStyle.DropDown;
			}

			return base.GetEditStyle(context);
		}

		/// <summary>
		/// Launches the editor for the current template.
		/// </summary>
		/// <param name="context">An System.ComponentModel.ITypeDescriptorContext that can be used to gain additional context information.</param>
		/// <param name="provider">An System.IServiceProvider that this editor can use to obtain services.</param>
		/// <param name="value">The object to edit.</param>
		/// <returns>The new value of the object. If the value of the object hasn't changed, this should return the same object it was passed.</returns>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			if (context == null)
			{
				return base.EditValue(context, provider, value);
			}

			// The service is created and registered on first use so the editor can run templates
			// without prior setup.
			T4TransformationService t4Service = ServiceManager.Services.GetService(typeof (T4TransformationService)) as T4TransformationService;
			if (t4Service == null)
			{
				t4Service = new T4TransformationService();
				ServiceManager.Services.AddService(t4Service);
			}
			
			// Clears context left from an earlier run so the editor's template sees defaults.
			Context.Clear();

			IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService) provider.GetService(typeof (IWindowsFormsEditorService));
    		if (edSvc != null)
			{
				try
				{
					Cursor.Current = Cursors.WaitCursor;
				
					string defaultText = string.Empty;
					
					try
					{
						object templateManager = context.Instance;
				
						Type tmType = templateManager.GetType();
				
						// Called through reflection, so the instance only needs a public
						// GetDefaultTemplate(string) taking the property name. A failure is logged
						// and an empty default is used.
						defaultText = (string) tmType.InvokeMember("GetDefaultTemplate",
						           	                               BindingFlags.Public |
						                                           BindingFlags.Instance | 
						           	                               BindingFlags.InvokeMethod,
						           	                               null,
						           	                               templateManager,
						           	                               new object[] { context.PropertyDescriptor.Name });
					}
					catch (Exception ex)
					{
						IHandledExceptionService handledExService = (IHandledExceptionService) ServiceManager.Services.GetService(typeof (IHandledExceptionService));
						handledExService.LogExceptionHandler(ex);
					}

					// value.ToString() needs a non-null value.
					Control templateEditor = GuiManagerUtils.GetT4TemplateEditor(edSvc, value != null ? value.ToString() : string.Empty, defaultText);
					
					try
					{
						// Blocks until the drop-down closes, so the editor's state can be read
						// just after.
						edSvc.DropDownControl(templateEditor);
				
						Type teType = templateEditor.GetType();
				
						bool isSaved = false;
						
						try
						{
							// Without a true IsSaved, or if reading it fails, the original value
							// is returned unchanged.
							isSaved = (bool) teType.InvokeMember("IsSaved", 
						         	                    			 BindingFlags.Public | 
						                                             BindingFlags.Instance | 
						           	                    			 BindingFlags.InvokeMethod,
						           	                    			 null,
						           	                    			 templateEditor,
						           	                    			 null);
						}
						catch (Exception ex)
						{
							IHandledExceptionService handledExService = (IHandledExceptionService) ServiceManager.Services.GetService(typeof (IHandledExceptionService));
							handledExService.LogExceptionHandler(ex);
						}
						
						if (isSaved)
						{
							try
							{
								value = teType.InvokeMember("GetContent", 
						         	                    	BindingFlags.Public | 
						                                    BindingFlags.Instance | 
						           	                    	BindingFlags.InvokeMethod,
						           	                    	null,
						           	                    	templateEditor,
						           	                    	null);
							}
							catch (Exception ex)
							{
								IHandledExceptionService handledExService = (IHandledExceptionService) ServiceManager.Services.GetService(typeof (IHandledExceptionService));
								handledExService.LogExceptionHandler(ex);
							}
						}
					}
					finally
					{
						if (templateEditor != null)
						{
							// The editor is disposed whether reading its result succeeds or
							// throws.
							templateEditor.Dispose();
						}
					}
				}
				finally
				{
					Cursor.Current = Cursors.Default;
				}
			}

			return value;
		}
	}
}
