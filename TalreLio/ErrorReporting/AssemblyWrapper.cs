/*
 * Three holders each load one assembly by simple name through Assembly.Load on the first
 * GetAssembly call and keep it in a static field. The load therefore runs once per holder, and
 * every later call returns the cached Assembly that the wrapper classes resolve their types from.
 */
using System.Reflection;

namespace ErrorReporting
{
    internal sealed class VsLangProjAssembly
    {
        private static Assembly _assembly;

        public VsLangProjAssembly()
        {
        }

        public static Assembly GetAssembly()
        {
            if (_assembly is null)
            {
                // Assembly.Load throws when the name cannot be resolved, leaving the field null so
                // a later call tries again.
                _assembly = Assembly.Load("VSLangProj");
            }

            return _assembly;
        }
    }

    internal sealed class VsWebSiteAssembly
    {
        private static Assembly _assembly;

        public VsWebSiteAssembly()
        {
        }

        public static Assembly GetAssembly()
        {
            if (_assembly is null)
            {
                _assembly = Assembly.Load("VsWebSite");
            }

            return _assembly;
        }
    }

    internal sealed class VsLangProj80Assembly
    {
        private static Assembly _assembly;

        public VsLangProj80Assembly()
        {
        }

        public static Assembly GetAssembly()
        {
            if (_assembly is null)
            {
                _assembly = Assembly.Load("VSLangProj80");
            }

            return _assembly;
        }
    }
}
