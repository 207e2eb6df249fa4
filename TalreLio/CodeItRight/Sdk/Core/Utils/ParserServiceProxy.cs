/*
 * Creates virtual properties and fetches compilation units through the IParserService registered
 * with ServiceManager, which is looked up again on every call. CreateVirtualProperty turns the SDK
 * modifier value into the parser's modifier type with a plain cast. All of its other arguments,
 * including hasGetOrSet, are passed through unchanged.
 */
namespace TalreLio.CodeItRight.Sdk.Core.Utils
{
    using TalreLio.Core.Services;
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.CodeItRight.Sdk.Core.Reflection;

    public sealed class ParserServiceProxy
    {
        private ParserServiceProxy()
        {
        }

        public static IVirtualProperty CreateVirtualProperty(
            IProjectFile projectFile,
            TalreLio.CodeObjectModel.Reflection.IType parent,
            MemberInfoModifiers modifiersInfo,
            IReturnType returnType,
            string fullyQualifiedName,
            int hasGetOrSet)
        {
            // The SDK modifier type has the values of the parser's modifier type.
            MemberModifiers modifiers = (MemberModifiers)modifiersInfo;

            IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

            return parserService.CreateVirtualProperty(
                projectFile,
                parent,
                modifiers,
                returnType,
                fullyQualifiedName,
                hasGetOrSet);
        }

        /// <summary>
        /// Returns the parser's compilation unit for the given project file.
        /// </summary>
        public static ICompilationUnit GetCompilationUnitFromProjectFile(IProjectFile projectFile)
        {
            IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

            return parserService.GetCompilationUnitFromProjectFile(projectFile);
        }
    }
}
