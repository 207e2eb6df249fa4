/*
 * Concrete ProjectService subclass that adds only a public parameterless constructor.
 */
using TalreLio.Core.Services;

namespace DocComments
{
    internal class DefaultProjectService : ProjectService
    {
        public DefaultProjectService()
        {
        }
    }
}
