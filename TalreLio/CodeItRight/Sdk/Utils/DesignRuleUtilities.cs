using System;

using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Sdk.Utils
{
	/// <summary>
	/// Provides rules operations at design time.
	/// </summary>
    public sealed class DesignRuleUtilities
	{
		#region Constructors

		/// <summary>
		/// Class constructor.
		/// </summary>
		private DesignRuleUtilities()
		{
		}
		#endregion

		#region Public methods

		/// <summary>
        /// Displays the encapsulate field dialog.
		/// </summary>
        /// <param name="elementInfo">The description of the elemnt of interest.</param>
        /// <param name="option">The optinos from the rule.</param>
        /// <param name="index">The index of the option.</param>
        /// <param name="options">
        /// The values after the user has clicked OK
        /// to be saved in rule option.
        /// </param>
		/// <returns>
        /// <strong>true</strong> if the user has clicked OK; otherwise - <strong>false</strong>.
		/// </returns>
        public static bool ShowEncapsulateFieldDialog(
            IElementInfo elementInfo, string option, int index,
			ref string[] options)
		{
            // A null element gives false without showing any dialog, so callers can pass any
            // selection.
            if (elementInfo != null)
            {
                IFieldInfo fieldInfo = elementInfo.ToFieldInfo();
                IField field = CodeElementFactory.GetField(fieldInfo);
                if (field != null)
				{
					// If the PascalCased name is the same as the field name, the property would
					// clash with the field, so a unique name is generated first.
					string name = NamingRuleUtilities.GetPascalCased(
                        fieldInfo, field.Name);

                    if ((name != null) && (field.Name != null) &&
						(name.Length == field.Name.Length) &&
					    (string.Compare(name, field.Name, false,
											System.Globalization.CultureInfo.InvariantCulture) == 0))
					{
						name = SuggestCorrectedCirSnippetHelperProxy.GenerateUniqueName(name);
					}

					string uniqueName = SuggestCorrectedCirSnippetHelperProxy.GetUniqueName(name, field);
                    MemberInfoModifiers modifiers = (MemberInfoModifiers)field.Modifiers;
                    bool isReadonly = field.IsReadonly;
					bool shouldCreateBackingField = false;
					string backingName = field.Name;

                    if (option != null)
                    {
                        // Saved options come as five values separated by ';': name, modifiers as
                        // an int, readonly, create backing field, backing name. Any other count is
                        // ignored and the defaults built from the field are kept.
                        string[] codeDOM = option.Split(
                            new char[] { ';' });
                        if (codeDOM.Length == 5)
                        {
							uniqueName = codeDOM[0];
							modifiers = (MemberInfoModifiers) int.Parse(codeDOM[1]);
							isReadonly = bool.Parse(codeDOM[2]);
							shouldCreateBackingField = bool.Parse(codeDOM[3]);
							backingName = codeDOM[4];
                        }
                    }

					// The last argument is 1 for a read-only field and 4 otherwise.
					IVirtualProperty propInfo = ParserServiceProxy.CreateVirtualProperty(field.ProjectFile, field.Parent, 
						modifiers, field.ReturnType, uniqueName, (isReadonly ? 1 : 4));

                    if (GuiManager.ShowEncapsulateFieldDialog(
                        ref propInfo, field,
						ref backingName, ref shouldCreateBackingField))
                    {
                        // Saved in the same five-value order that is parsed above; the readonly
                        // value is stored as !CanSet.
                        options = new string[]
                        {
                             propInfo.Name, ((int) propInfo.Modifiers).ToString(), (!propInfo.CanSet).ToString(), 
							 shouldCreateBackingField.ToString(), backingName
                        };
                        return true;
                    }
                }
            }
            return false;
		}

        /// <summary>
        /// Gets the encapsulate field default options.
        /// </summary>
        /// <param name="projectFileInfo">The description of the project file which describes the namespace
        /// within which the encapsulated field is declared.</param>
        /// <param name="fieldInfo">The description of the field to be encapsulated.</param>
        /// <returns>The encapsulate field properties.</returns>
        public static string[] GetEncapsulateFieldOptions(IProjectFileInfo projectFileInfo,
            IFieldInfo fieldInfo)
		{
			// projectFileInfo must not be null because it is dereferenced here; a null Project
			// gives a null result.
			IProjectInfo projectInfo = projectFileInfo.Project;
			if (projectInfo != null)
			{

                IField field = CodeElementFactory.GetField(fieldInfo);
                if (field != null)
				{
                    // The backing name suggested is the camelCased field name with a leading
                    // underscore.
                    string name = "_" + NamingRuleUtilities.GetCamelCased(
                        fieldInfo, field.Name);
					// Same five-value order as ShowEncapsulateFieldDialog; creating a backing
					// field is false by default.
					return new string[] { field.Name, ((int)field.Modifiers).ToString(),
						(field.IsReadonly ? true.ToString() : false.ToString()), false.ToString(), name };
				}
			}
			return null;
		}
		#endregion
	}
}
