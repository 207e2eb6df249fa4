using TalreLio.Core.Services;

namespace DocComments
{
    /// <summary>
    /// The code analysis service the package registers with its core services
    /// (ServiceBootstrapper.RegisterCoreServices); the free edition asks nothing of it.
    /// </summary>
    internal sealed class CodeAnalysisService : AbstractService
    {
    }
}
