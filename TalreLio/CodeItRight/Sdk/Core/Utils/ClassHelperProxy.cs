/*
 * Exposes ClassHelper's searches for derived types and implementing types, and its inheritance
 * checks, through static methods. Each call forwards its arguments unchanged. The private
 * constructor keeps the class from being instantiated.
 */
namespace TalreLio.CodeItRight.Sdk.Core.Utils
{
    using TalreLio.Core.Services;
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Refactoring.Utils;

    public sealed class ClassHelperProxy
    {
        private ClassHelperProxy()
        { }

        public static IClassInterface FindTypeDerivedFromType(IClassInterface classInterface, bool isCaseSensitive)
        {
           return ClassHelper.FindTypeDerivedFromType(classInterface, isCaseSensitive);
        }

        public static IClassInterface FindTypeImplementsInterface(IClassInterface classInterface, bool isCaseSensitive)
        {
            return ClassHelper.FindTypeImplementsInterface(classInterface, isCaseSensitive);
        }

        public static bool IsInheritedFrom(IClassInterface currentClass, IClassInterface searchedClass)
        {
            // This overload needs a ClassHelper instance, which the using block disposes once the
            // result is returned.
            using (ClassHelper helper = new ClassHelper())
            {
                return helper.IsInheritedFrom(currentClass, searchedClass);
            }
        }

        public static bool IsInheritedFrom(IClassInterface currentClass, string searchedClassFullName, bool processBaseTypes)
        {
            return ClassHelper.IsInheritedFrom(currentClass, searchedClassFullName, processBaseTypes);
        }
    }
}
