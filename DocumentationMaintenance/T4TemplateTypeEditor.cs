namespace DocumentationMaintenance
{
    using TalreLio.GhostDoc.T4;

    using System;
    using System.Windows.Forms.Design;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Drawing.Design;
    using System.Reflection;

    /// <summary>
    /// Grid editor that opens a template editor in a drop-down and returns its content when saved.
    /// </summary>
    internal class T4TemplateTypeEditor : UITypeEditor
    {
        /// <summary>
        /// Gets a value indicating whether drop-down editors should be resizable by the user.
        /// </summary>
        public override bool IsDropDownResizable
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Gets the editor style used by the <see cref="M:System.Drawing.Design.UITypeEditor.EditValue(System.ComponentModel.ITypeDescriptorContext,System.IServiceProvider,System.Object)"/>
        /// method.
        /// </summary>
        /// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext"/> that
        /// can be used to gain additional context information.</param>
        /// <returns>A <see cref="T:System.Drawing.Design.UITypeEditorEditStyle"/> value that indicates the
        /// style of editor used by the
        /// <see cref="M:System.Drawing.Design.UITypeEditor.EditValue(System.ComponentModel.ITypeDescriptorContext,System.IServiceProvider,System.Object)"/>
        /// method. If the <see cref="T:System.Drawing.Design.UITypeEditor"/> does not support this method,
        /// then <see cref="M:System.Drawing.Design.UITypeEditor.GetEditStyle(System.ComponentModel.ITypeDescriptorContext)"/> 
        /// will return <see cref="F:System.Drawing.Design.UITypeEditorEditStyle.None"/>.</returns>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // Drop-down style is offered only when there is an instance, because EditValue calls
            // GetDefaultTemplate on context.Instance.
            if (context != null
                && context.Instance != null)
            {
                return UITypeEditorEditStyle.DropDown;
            }

            return base.GetEditStyle(context);
        }

        /// <summary>
        /// Edits the specified object's value using the editor style indicated by the
        /// <see cref="M:System.Drawing.Design.UITypeEditor.System.Drawing.Design.IUITypeEditor.GetEditStyle"/>
        /// method.
        /// </summary>
        /// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext"/> that
        /// can be used to gain additional context information.</param>
        /// <param name="provider">An <see cref="T:System.IServiceProvider"/> that this editor can use to
        /// obtain services.</param>
        /// <param name="value">The object to edit.</param>
        /// <returns>
        /// The new value of the object. If the value of the object has not changed, this should
        /// return the same object it was passed.
        /// </returns>
        public override object EditValue(ITypeDescriptorContext context,
            IServiceProvider provider,
            object value)
        {
            // Without a context there is no instance or property name to work with, so the base
            // behaviour is used.
            if (context == null)
            {
                return base.EditValue(context, provider, value);
            }

            Context.Clear();

            IWindowsFormsEditorService editorService =
                (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

            if (editorService != null)
            {
                try
                {
                    Cursor.Current = Cursors.WaitCursor;

                    string defaultTemplate = string.Empty;

                    try
                    {
                        object instance = context.Instance;

                        // The default template comes from the edited object's public
                        // GetDefaultTemplate method, looked up by name and passed the property
                        // name. If that call fails, the error is logged and the editor still
                        // opens.
                        defaultTemplate = (string)instance.GetType().InvokeMember(
                            "GetDefaultTemplate",
                            BindingFlags.Public | BindingFlags.InvokeMethod | BindingFlags.Instance,
                            null,
                            instance,
                            new object[] { context.PropertyDescriptor.Name });
                    }
                    catch (Exception ex)
                    {
                        Logger.LogError("T4TemplateTypeEditor->EditValue", ex);
                    }

                    // Convert.ToString turns a null value into an empty string before it reaches
                    // the editor.
                    Control control = CreateEditor(editorService, Convert.ToString(value), defaultTemplate);

                    try
                    {
                        // DropDownControl returns only when the drop-down closes, so the reads
                        // below see the editor's final state.
                        editorService.DropDownControl(control);

                        Type type = control.GetType();

                        bool isSaved = false;

                        try
                        {
                            // IsSaved is read through reflection, so any control exposing it
                            // works. If the call fails, isSaved stays false and the original value
                            // is kept.
                            isSaved = (bool)type.InvokeMember(
                                "IsSaved",
                                BindingFlags.Public | BindingFlags.InvokeMethod | BindingFlags.Instance,
                                null,
                                control,
                                null);
                        }
                        catch (Exception ex)
                        {
                            Logger.LogError("T4TemplateTypeEditor->EditValue", ex);
                        }

                        if (isSaved)
                        {
                            try
                            {
                                // GetContent is called only after a save. If it fails, value still
                                // holds the object passed in, so the grid sees no change.
                                value = type.InvokeMember(
                                    "GetContent",
                                    BindingFlags.Public | BindingFlags.InvokeMethod | BindingFlags.Instance,
                                    null,
                                    control,
                                    null);
                            }
                            catch (Exception ex)
                            {
                                Logger.LogError("T4TemplateTypeEditor->EditValue", ex);
                            }
                        }
                    }
                    finally
                    {
                        // The control is disposed only after IsSaved and GetContent have been read
                        // from it.
                        if (control != null)
                        {
                            control.Dispose();
                        }
                    }
                }
                finally
                {
                    // Runs even if opening or reading the editor throws, so the wait cursor is
                    // always cleared.
                    Cursor.Current = Cursors.Default;
                }
            }

            // Without an editor service, or without a save, this is the same object that was
            // passed in.
            return value;
        }

        private static Control CreateEditor(IWindowsFormsEditorService editorService,
            string content,
            string defaultTemplate)
        {
            return new TemplateEditorForm(content, defaultTemplate);
        }
    }
}
