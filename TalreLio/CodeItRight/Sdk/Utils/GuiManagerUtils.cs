using System.Windows.Forms;
using System.Windows.Forms.Design;

using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Sdk.Utils
{
    /// <summary>
    /// Provides managing the addin's gui.
    /// </summary>
    public sealed class GuiManagerUtils
    {
		#region Constructors

		/// <summary>
		/// Class constructor.
		/// </summary>
		private GuiManagerUtils()
		{
		}
		#endregion

		#region Public methods
		/// <summary>
		/// Shows the "Rename identifier" dialog.
		/// </summary>
		/// <param name="elementInfo">The description of the analyzed element.</param>
		/// <param name="name">Suggested element name.</param>
        /// <param name="updatedName">The updated name.</param>
		/// <returns>
        /// <strong>true</strong> if 
        /// the user has decided to rename element; otherwise - <strong>false</strong>.
		/// </returns>
		public static bool ShowRenameDialog(IElementInfo elementInfo, string name, ref string updatedName)
		{
			if (elementInfo != null)
			{
				// Name comparison in the dialog is case-insensitive unless the owning project is
				// known and reports that it is case-sensitive.
				bool isCaseSensitive = false;
				
                IProjectFileInfo projectFileInfo = elementInfo.ResolveProjectFile();
				if (projectFileInfo != null && projectFileInfo.Project != null)
				{
					isCaseSensitive = projectFileInfo.Project.CaseSensitive;
				}
				string suggestedName = string.Empty;
				// A null name makes the dialog fall back to the element's own name; a non-code
				// element then starts with an empty suggestion.
				if (name == null)
				{
                    ICodeElementInfo codeElementInfo = elementInfo as ICodeElementInfo;
					if (codeElementInfo != null) suggestedName = codeElementInfo.Name;
				}
				else
				{
					suggestedName = name;
				}

				// If the element cannot be resolved to a parsed object, no dialog is shown and
				// false is returned.
				object codeElement = GetParsedObject(elementInfo);
				if (codeElement != null)
				{
					return GuiManager.ShowRenameDialog(suggestedName, codeElement,
                        ref updatedName, isCaseSensitive);
				}
			}
			return false;
		}

		/// <summary>
		/// Shows the "Rename exception type name" dialog.
		/// </summary>
		/// <param name="codeElementInfo">The description of the analyzed exception.</param>
		/// <param name="newName">Suggested element name.</param>
		/// <param name="updatedName">The new name of the exception.</param>
		/// <returns>
		/// <strong>true</strong> if 
        /// the user has decided to rename element; otherwise - <strong>false</strong>.
		/// </returns>
		public static bool ShowRenameExceptionTypeDialog(ICodeElementInfo codeElementInfo,
		    string newName, ref string updatedName)
		{
            // Only member descriptions are handled here; anything else returns false without a
            // dialog.
            IMemberInfo memberInfo = codeElementInfo as IMemberInfo;
            if (memberInfo != null)
            {
                bool isCaseSensitive = false;
                IProjectFileInfo projectFileInfo = codeElementInfo.ResolveProjectFile();
                if (projectFileInfo != null && projectFileInfo.Project != null)
                {
                    isCaseSensitive = projectFileInfo.Project.CaseSensitive;
                }

                // Here newName is passed through as given, with no fallback to the element's name.
                object codeElement = CodeElementFactory.GetMember(memberInfo);
                if (codeElement != null)
                {
                    return GuiManager.ShowRenameExceptionTypeDialog(newName, codeElement,
                        ref updatedName, isCaseSensitive);
                }
            }
			return false;
		}

        /// <summary>
        /// Gets the on-the-fly T4 template editor.
        /// </summary>
        /// <param name="service">The windows forms editor service.</param>
        /// <param name="templateText">The template text.</param>
        /// <param name="defaultTemplate">The default template.</param>
        /// <returns>The template editor control.</returns>
        public static Control GetT4TemplateEditor(IWindowsFormsEditorService service,
            string templateText, string defaultTemplate)
        {
            return GuiManager.GetT4TemplateEditor(service, templateText, defaultTemplate);
        }
		#endregion

		#region Private methods
		
		/// <summary>
		/// Gets the code coupling counterpart of the element info object passed.
		/// </summary>
		/// <param name="elementInfo">The description of the elemnt of interest.</param>
		/// <returns>The code coupling counterpart of the element info object passed.</returns>
        private static object GetParsedObject(IElementInfo elementInfo)
		{
			// The element types are tried in a fixed order, and the first one that resolves to a
			// non-null object is returned. If a step resolves to null, the later element types are
			// still tried.
			object codeElement = null;
            INamespaceInfo namespaceInfo = elementInfo as INamespaceInfo;
            if (namespaceInfo != null)
			{
                INamespace ns = CodeElementFactory.GetNamespace(namespaceInfo);
				if (ns != null)
				{
					return ns;
				}
			}
            INamespaceDeclarationInfo namespaceDeclarationInfo =
                elementInfo as INamespaceDeclarationInfo;
            if (namespaceDeclarationInfo != null)
			{
                INamespaceDeclaration ns = CodeElementFactory.GetNamespaceDeclaration(namespaceDeclarationInfo);
				if (ns != null)
				{
					return ns;
				}
			}
            ITypeInfo typeInfo = elementInfo as ITypeInfo;
            if (typeInfo != null)
			{
                IType type = CodeElementFactory.GetType(typeInfo);
				if (type != null)
				{
					return type;
				}
			}
            IMemberInfo memberInfo = elementInfo as IMemberInfo;
            if (memberInfo != null)
			{
                IMember member = CodeElementFactory.GetMember(memberInfo);
				if (member != null)
				{
					return member;
				}
			}
            IParameterInfo parameterInfo = elementInfo as IParameterInfo;
            if (parameterInfo != null)
			{
                IParameter parameter = CodeElementFactory.GetParameter(parameterInfo);
				if (parameter != null)
				{
					return parameter;
				}
			}
            // From here on the factory result is returned as is, even when it is null, and later
            // element types are not tried.
            ILocalVariableInfo localVariableInfo = elementInfo as ILocalVariableInfo;
            if (localVariableInfo != null)
			{
                return CodeElementFactory.GetLocalVariable(localVariableInfo);
			}
            ICommentInfo commentInfo = elementInfo as ICommentInfo;
            if (commentInfo != null)
			{
                return CodeElementFactory.GetComment(commentInfo);
			}
            IXmlCommentInfo xmlCommentInfo = elementInfo as IXmlCommentInfo;
            if (xmlCommentInfo != null)
            {
                return CodeElementFactory.GetXmlComment(xmlCommentInfo);
            }
			// Always null at this point, because codeElement is never assigned after it is
			// declared.
			return codeElement;
		}
		#endregion
	}
}
