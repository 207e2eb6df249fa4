// Stand-in for ActiproSoftware.Text.Implementation.SyntaxLanguage (a code editor library; not served on NuGet for net48 here):
// a language, by key, and the services (parser, schema resolver, completion ...) registered on it, by service type.
using System;
using System.Collections.Generic;

namespace ActiproSoftware.Text.Implementation
{
    public class SyntaxLanguage : ISyntaxLanguage
    {
        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public SyntaxLanguage()
            : this(string.Empty)
        {
        }

        public SyntaxLanguage(string key)
        {
            Key = key;
        }

        public string Key { get; private set; }

        public void RegisterService<T>(T service)
            where T : class
        {
            services[typeof(T)] = service;
        }

        public bool UnregisterService<T>()
            where T : class
        {
            return services.Remove(typeof(T));
        }

        public bool UnregisterService(Type serviceType)
        {
            return services.Remove(serviceType);
        }

        public IEnumerable<T> GetServices<T>()
            where T : class
        {
            List<T> found = new List<T>();
            foreach (object service in services.Values)
            {
                T typed = service as T;
                if (typed != null && !found.Contains(typed))
                {
                    found.Add(typed);
                }
            }

            return found;
        }
    }
}
