using System;

namespace TalreLio.CodeObjectModel.Reflection
{
	/// <summary>
	/// The <see cref="Conversions"/> class specifies the conversion flags
	/// used with the <see cref="IAmbience"/> conversion methods.
	/// </summary>
	[Flags]
	public enum Conversions
	{
		None = 0,

		ShowParameterNames = 1,

		UseFullyQualifiedNames = 2,

		ShowModifiers = 4,

		ShowInheritanceList = 8,

        ShowAccessibility = 16,

        UseForInterfaceDeclaration = 32,

        UseShortReturnTypeNames = 64,

        /// <summary>
        /// Default flag set: parameter names, fully qualified names and modifiers (1 | 2 | 4 = 7).
        /// </summary>
        StandardConversionFlags =
			ShowParameterNames |
			UseFullyQualifiedNames |
			ShowModifiers,

		/// <summary>
		/// All sets bits 1 through 16 (value 31); UseForInterfaceDeclaration and
		/// UseShortReturnTypeNames are not included and must be added explicitly.
		/// </summary>
		All = 
			ShowParameterNames |
			UseFullyQualifiedNames |
            ShowModifiers |
            ShowInheritanceList |
            ShowAccessibility
	}
}
