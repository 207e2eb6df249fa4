/*
 * Static helpers for refactoring dialogs, with no instance state. GetOfficialName builds a title
 * from this assembly's product attribute plus a module suffix picked by the admin check.
 * GetContextName maps a member, type, namespace, parameter or comment to a qualified context
 * string, then lets the ambience service strip the global prefix. ApplyAccessModifier rewrites a
 * virtual property's modifier flags so that the requested access level replaces the current one.
 */
using System.Reflection;
using System.Windows.Forms;

using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Gui.Utils
{
    /// <summary>
    /// This class for rename interface.
    /// </summary>
    public sealed class RefactorDialogUtility
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RefactorDialogUtility"/> class.
        /// </summary>
        private RefactorDialogUtility()
        {
        }

        /// <summary>
        /// Get the official name of the refactor extension.
        /// </summary>
        /// <returns>Add-ins name</returns>
        public static string GetOfficialName()
        {
            // Reads the first AssemblyProductAttribute on this assembly.
            string officialAddInsName = ((AssemblyProductAttribute)System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0]).Product;

            // The suffix depends only on the admin check, so the same assembly gives two different
            // titles.
            if (Core.Constants.Property.IsAdmin())
            {
                return officialAddInsName + " (Team Configuration Module)";
            }
            else
            {
                return officialAddInsName + " (Analysis Module)";
            }
        }

        /// <summary>
        /// Any other element type leaves the name empty, and that empty string is still handed to
        /// the ambience service.
        /// </summary>
        internal static string GetContextName(object element)
        {
            string fullyQualifiedName = string.Empty;

            if (element is IMember)
            {
                // A member's context is its parent's qualified name, not the member's own name.
                fullyQualifiedName = (((IMember)element).Parent).FullyQualifiedName;
            }
            else if (element is IClassBase ||
                     element is INamespaceDeclaration)
            {
                // Both accepted types are cast to IClassContent, so a class or namespace that does
                // not implement it throws InvalidCastException here.
                fullyQualifiedName = ((IClassContent)element).FullyQualifiedName;
            }
            else if (element is IParameter)
            {
                IParameter parameter = (IParameter)element;

                // The parameter's parent is its member and the member's parent is the type. For
                // example, a parameter of method Run in type N.C yields "N.C.Run member".
                fullyQualifiedName = ((IClassContent)((IMemberChild)parameter).Parent.Parent).FullyQualifiedName + "." + ((IClassContent)((IMemberChild)parameter).Parent).Name + " member";
            }
            else if (element is IComment)
            { 
                IComment comment = (IComment)element;
                // A comment with no unit or no project file keeps the empty name; the checks only
                // avoid dereferencing null.
                if (comment.Unit != null)
                {
                    if (comment.Unit.ProjectFile != null)
                    {
                        fullyQualifiedName = comment.Unit.ProjectFile.FullName;
                    }
                }
            }

            // The service is fetched on every call; if GetService returns null, the next line
            // throws NullReferenceException.
            Core.Services.AmbienceAddInService ambience = (Core.Services.AmbienceAddInService)Core.Services.ServiceManager.Services.GetService(typeof(Core.Services.AmbienceAddInService));
            return ambience.GetFullNameWithoutGlobal(fullyQualifiedName);
        }

        /// <summary>
        /// Set the modifier for docume property.
        /// </summary>
        /// <param name="isPublic">bool</param>
        /// <param name="isProtectedInternal">bool</param>
        /// <param name="isProtected">bool</param>
        /// <param name="isInternal">bool</param>
        /// <param name="isPrivate">bool</param>
        /// <param name="targetProperty">Target for element that rename</param>
        internal static void ApplyAccessModifier(bool isPublic,
                                                    bool isProtectedInternal,
                                                    bool isProtected,
                                                    bool isInternal,
                                                    bool isPrivate,
                                                    IVirtualProperty targetProperty)
        {
            // Public
            if (isPublic && !targetProperty.IsPublic)
            {
                // The conditions are tested in the order public, protected internal, protected,
                // internal, private. A requested level that is already in place falls through to
                // the next test, and if nothing holds the modifiers stay unchanged. Each XOR is
                // guarded by its Is check because XOR toggles: applied to a clear flag it would
                // add that modifier instead of removing it.
                if (targetProperty.IsPrivate)
                {
                    targetProperty.Modifiers ^= MemberModifiers.Private;
                }

                if (targetProperty.IsProtected)
                {
                    targetProperty.Modifiers ^= MemberModifiers.Protected;
                }

                if (targetProperty.IsInternal)
                {
                    targetProperty.Modifiers ^= MemberModifiers.Internal;
                }

                // OR is used for the target flag, so it is set whether or not it was set before.
                targetProperty.Modifiers |= MemberModifiers.Public;
            }

            // Protected Internal
            else if (isProtectedInternal && !targetProperty.IsProtectedInternal)
            {
                if (targetProperty.IsPrivate)
                {
                    targetProperty.Modifiers ^= MemberModifiers.Private;
                }

                if (targetProperty.IsPublic)
                {
                    targetProperty.Modifiers ^= MemberModifiers.Public;
                }

                if (targetProperty.IsProtected)
                {
                    targetProperty.Modifiers ^= MemberModifiers.Protected;
                }

                if (targetProperty.IsInternal)
                {
                    targetProperty.Modifiers ^= MemberModifiers.Internal;
                }


                // Protected internal is stored as two flags. For example, starting from Private,
                // Private is toggled off and then Protected and Internal are both set.
                targetProperty.Modifiers |= (MemberModifiers.Protected | MemberModifiers.Internal);
            }

            // Protected
            else if (isProtected && (!targetProperty.IsProtected || targetProperty.IsProtectedInternal))
            {
                // This branch also runs when the property is protected internal, so that level is
                // narrowed to plain protected by clearing Internal and keeping Protected.
                if (targetProperty.IsPrivate)
                {
                    targetProperty.Modifiers ^= MemberModifiers.Private;
                }

                if (targetProperty.IsInternal)
                {
                    targetProperty.Modifiers ^= MemberModifiers.Internal;
                }

                if (targetProperty.IsPublic)
                {
                    targetProperty.Modifiers ^= MemberModifiers.Public;
                }

                targetProperty.Modifiers |= MemberModifiers.Protected;

            }
            // Internal
            else if (isInternal && (!targetProperty.IsInternal || targetProperty.IsProtectedInternal))
            {
                // Like the protected case, this runs for protected internal too. For example,
                // Protected|Internal clears Protected and then ORs in Internal, leaving Internal
                // alone.
                if (targetProperty.IsPrivate)
                {
                    targetProperty.Modifiers ^= MemberModifiers.Private;
                }

                if (targetProperty.IsPublic)
                {
                    targetProperty.Modifiers ^= MemberModifiers.Public;
                }

                if (targetProperty.IsProtected)
                {
                    targetProperty.Modifiers ^= MemberModifiers.Protected;
                }

                targetProperty.Modifiers |= MemberModifiers.Internal;
            }

            // Private
            else if (isPrivate && !targetProperty.IsPrivate)
            {
                // Private clears the three other access flags and does not check
                // IsProtectedInternal, because that level is covered by clearing Protected and
                // Internal.
                if (targetProperty.IsPublic)
                {
                    targetProperty.Modifiers ^= MemberModifiers.Public;
                }

                if (targetProperty.IsProtected)
                {
                    targetProperty.Modifiers ^= MemberModifiers.Protected;
                }

                if (targetProperty.IsInternal)
                {
                    targetProperty.Modifiers ^= MemberModifiers.Internal;
                }

                targetProperty.Modifiers |= MemberModifiers.Private;
            }
        }
    }
}
