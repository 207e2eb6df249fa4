using System;
using System.Text;
using System.Resources;
using System.Reflection;
using System.Globalization;

using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeItRight.Sdk.Utils;

namespace TalreLio.CodeItRight.Rules.Design.Utils
{
    /// <summary>
    /// <see cref="TypeShouldBeDisposableHelper"/> class contains utility methods needed to fix
    /// types that should be IDisposable.
    /// </summary>
    internal class TypeShouldBeDisposableHelper
    {
        #region Private constructor

        /// <summary>
        /// Hides the constructor of the <see cref="TypeShouldBeDisposableHelper"/> class.
        /// </summary>
        private TypeShouldBeDisposableHelper()
        {
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// Creates the code representation of the 'isDisposed' field.
        /// </summary>
        /// <param name="typeInfo">The type info with code analysis results and type description.</param>
        /// <param name="language">The .Net language of the project (e.g. CSharp or VB).</param>
        /// <returns>
        /// The string representation of the code to generate for the 'isDisposed' field. The method
        /// returns an empty string if the language could not be identified or the type has no project files.
        /// </returns>
        internal static string GetDisposedFieldDeclarationCodeToInsert(ITypeMembersInfo typeInfo,
            ProjectInfoLanguage language)
        {
            // The project files supply the language-specific keyword text for the modifiers; with
            // null or zero files no modifier text can be produced, so an empty string is returned.
            IProjectFileInfo[] projectFiles = typeInfo.GetProjectFiles();

            if (projectFiles != null &&
                projectFiles.Length > 0)
            {
                // A new ResourceManager is created on every call; the base name must match the
                // embedded resource of this assembly, or GetString fails to find the patterns.
                ResourceManager rm = new ResourceManager("TalreLio.CodeItRight.Rules.Design.Resources.Strings",
                                                         Assembly.GetExecutingAssembly());
            
            
                // Sealed types cannot have derived classes, so a protected flag would serve no
                // subclass; the field is made internal instead.
                MemberInfoModifiers modifiers = MemberInfoModifiers.Protected;

                // Decided from typeInfo.IsSealed here, unlike GetDisposeBoolMethodCodeToInsert,
                // which takes the sealed state as a parameter.
                if (typeInfo.IsSealed)
                {
                    modifiers = MemberInfoModifiers.Internal;
                }

                if (language.Equals(ProjectInfoLanguage.CSharp))
                {
                    // Only the first project file is used to convert modifiers; the pattern's
                    // single placeholder receives the modifier keywords, and a newline is appended
                    // so the next inserted member starts on its own line.
                    return string.Format(CultureInfo.InvariantCulture,
                                         rm.GetString("FieldDisposedDeclarationCSharpPattern"),
                                         AmbienceProxy.ConvertModifiers(projectFiles[0], modifiers))
                        + Environment.NewLine;
                }
                else if (language.Equals(ProjectInfoLanguage.VBNet))
                {
                    return string.Format(CultureInfo.InvariantCulture,
                                         rm.GetString("FieldDisposedDeclarationVBPattern"),
                                         AmbienceProxy.ConvertModifiers(projectFiles[0], modifiers))
                        + Environment.NewLine;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Creates the code representation of the 'Dispose' parameterless method.
        /// </summary>
        /// <param name="language">The .Net language of the project (e.g. CSharp or VB).</param>
        /// <returns>
        /// The string representation of the 'Dispose' parameterless method. The method returns an
        /// empty string if the language is not identified.
        /// </returns>
        internal static string GetDisposeMethodCodeToInsert(ProjectInfoLanguage language)
        {
            ResourceManager rm = new ResourceManager("TalreLio.CodeItRight.Rules.Design.Resources.Strings",
                                                     Assembly.GetExecutingAssembly());
            
            string methodCallDispose = string.Empty;
            string suppressFinalize = string.Empty;

            if (language.Equals(ProjectInfoLanguage.CSharp))
            {
                methodCallDispose = rm.GetString("DisposedBoolMethodCallTrueCSharpString");
                suppressFinalize = rm.GetString("SuppressFinalizeCallCSharpString");
                // The Dispose(true) call comes before the SuppressFinalize call, matching the
                // standard dispose pattern where cleanup runs before the finalizer is suppressed.
                // Unlike the other methods, no project files are required because no modifiers are
                // converted.
                return methodCallDispose + Environment.NewLine + suppressFinalize;
            }
            else if (language.Equals(ProjectInfoLanguage.VBNet))
            {
                methodCallDispose = rm.GetString("DisposedBoolMethodCallTrueVBString");
                suppressFinalize = rm.GetString("SuppressFinalizeCallVBString");
                return methodCallDispose + Environment.NewLine + suppressFinalize;
            }

            // Any language other than C# or Visual Basic yields an empty string, which callers
            // receive as "nothing to insert".
            return string.Empty;
        }

        /// <summary>
        /// Creates the code representation of the 'Dispose(bool)' method.
        /// </summary>
        /// <param name="typeInfo">The type info of the type to  analyze.</param>
        /// <param name="language">The .Net language of the project (e.g. CSharp or VB).</param>
        /// <param name="isSealed">True if containing type is sealed, false otherwise.</param>
        /// <returns>
        /// The string representation of the 'Dispose(bool)' method. The method returns an empty string
        /// if the language is not identified or the type has no project files.
        /// </returns>
        internal static string GetDisposeBoolMethodCodeToInsert(ITypeMembersInfo typeInfo, ProjectInfoLanguage language, bool isSealed)
        {
            IProjectFileInfo[] projectFiles = typeInfo.GetProjectFiles();

            if (projectFiles != null &&
                projectFiles.Length > 0)
            {
                ResourceManager rm = new ResourceManager("TalreLio.CodeItRight.Rules.Design.Resources.Strings",
                                                         Assembly.GetExecutingAssembly());
            
                string bodyPattern = string.Empty;
                string modifiers = string.Empty;

                // The flag is true when the type does not yet implement System.IDisposable,
                // despite its name. In that case the generated Dispose(bool) is the root of the
                // pattern and gets protected virtual; otherwise a base already supplies it, so an
                // unsealed type overrides it and a sealed type gets a private method.
                bool isImplementsInterface = !typeInfo.IsImplementsInterface("System.IDisposable");

                if (isImplementsInterface)
                {
                    modifiers = AmbienceProxy.ConvertModifiers(projectFiles[0],
                        MemberInfoModifiers.Protected | MemberInfoModifiers.Virtual);
                }
                else
                {
                    // Only reached when the type already implements System.IDisposable, so the
                    // sealed check here decides between override and private.
                    if (isSealed == false)
                    {  // not sealed
                        modifiers = AmbienceProxy.ConvertModifiers(projectFiles[0],
                            MemberInfoModifiers.Protected | MemberInfoModifiers.Override);
                    }
                    else
                    {  // is sealed
                        modifiers = AmbienceProxy.ConvertModifiers(projectFiles[0],
                            MemberInfoModifiers.Private);
                    }
                }

                if (language.Equals(ProjectInfoLanguage.CSharp))
                {
                    // The pattern takes the modifiers as the first argument and the disposing-type
                    // expression as the second.
                    bodyPattern = string.Format(CultureInfo.InvariantCulture,
                        rm.GetString("DisposeBoolPatternCSharpPattern"),
                        modifiers,
                        rm.GetString("DisposingTypeExpressionCSharpString"));

                    return bodyPattern;
                }
                else if (language.Equals(ProjectInfoLanguage.VBNet))
                {
                    // Visual Basic requires the Overloads modifier when another Dispose member
                    // exists on the type; C# has no equivalent, so only this branch checks for it.
                    bool isOverloaded = RuleUtilities.IsOverloadedMember(typeInfo, "Dispose");
                    string overLoaded = string.Empty;

                    if (isOverloaded)
                    {
                        overLoaded = AmbienceProxy.ConvertModifiers(projectFiles[0],
                                                                    MemberInfoModifiers.Overloads);
                    }

                    // When the type is not overloaded, overLoaded is empty and the modifiers are
                    // followed by a single trailing space inside the pattern.
                    bodyPattern = string.Format(CultureInfo.InvariantCulture,
                        rm.GetString("DisposeBoolPatternVBPattern"),
                        modifiers + " " + overLoaded,
                        rm.GetString("DisposingTypeExpressionVBString"));

                    return bodyPattern;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Creates the code representation of the 'finalizer' method.
        /// </summary>
        /// <param name="typeInfo">The type code analysis info.</param>
        /// <param name="language">The .Net language of the project (e.g. CSharp or VB).</param>
        /// <returns>
        /// The string representation of the 'finalizer (~ClassName)' method. The method returns an
        /// empty string if the language is not identified.
        /// </returns>
        internal static string GetFinalizerCodeToInsert(ITypeMembersInfo typeInfo, ProjectInfoLanguage language)
        {
            ResourceManager rm = new ResourceManager("TalreLio.CodeItRight.Rules.Design.Resources.Strings",
                                                     Assembly.GetExecutingAssembly());
            
            string finalizerBoday = string.Empty;

            if (language.Equals(ProjectInfoLanguage.CSharp))
            {
                // The C# finalizer syntax is ~Name(), so the type name is formatted into the
                // pattern; the Visual Basic finalizer is an overridden Finalize method and needs
                // no type name, so its string is used as is.
                finalizerBoday = string.Format(CultureInfo.InvariantCulture,
                                                     rm.GetString("FinalizerCSharpPattern"),
                                                     typeInfo.Name);
                return finalizerBoday;
            }
            else if (language.Equals(ProjectInfoLanguage.VBNet))
            {
                finalizerBoday = rm.GetString("FinalizerVBString");
                return finalizerBoday;
            }

            return string.Empty;
        }

        #endregion
    }
}
