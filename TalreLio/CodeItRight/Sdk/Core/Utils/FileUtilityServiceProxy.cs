/*
 * Returns the text that a region covers in a project file by forwarding to FileUtilityService.
 */
namespace TalreLio.CodeItRight.Sdk.Core.Utils
{
    using TalreLio.Core.Services;
    using TalreLio.CodeObjectModel.Reflection;

    public sealed class FileUtilityServiceProxy
    {
        private FileUtilityServiceProxy()
        {
        }
        public static string GetProjectFileRegionContent(IProjectFile projectFile, IRegion region)
        {
            return FileUtilityService.GetProjectFileRegionContent(projectFile, region);
        }
    }
}
