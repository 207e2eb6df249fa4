// Stand-in for ActiproSoftware.Text.Implementation.SyntaxLanguage (a code editor library; not served on NuGet for net48 here):
// a language and the services (parser, schema resolver, ...) registered on it, by service type.
using System;
using System.Collections.Generic;

namespace ActiproSoftware.Text.Implementation
{
    public class SyntaxLanguage : ISyntaxLanguage
    {
        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        internal void RegisterService<T>(T service)
            where T : class
        {
            services[typeof(T)] = service;
        }

        public bool UnregisterService<T>()
            where T : class
        {
            return services.Remove(typeof(T));
        }
    }
}
