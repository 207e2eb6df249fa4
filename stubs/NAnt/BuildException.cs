// Stand-in for NAnt's build failure (NAnt.Core.BuildException; NAnt is not served by any registry).
using System;

namespace NAnt.Core
{
    /// <summary>
    /// Thrown by a task to fail the build.
    /// </summary>
    public class BuildException : ApplicationException
    {
        public BuildException(string message)
            : base(message)
        {
        }
    }
}
