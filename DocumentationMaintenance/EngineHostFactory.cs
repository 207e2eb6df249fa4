using System;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Gives EngineBridge the host type for the loaded T4 host interface: the served engine's
    /// interface is the one <see cref="TextTemplatingHost"/> implements; any other gives null.
    /// </summary>
    internal class EngineHostFactory
    {
        public Type CreateEngineHostType(Type hostInterface)
        {
            return hostInterface != null && hostInterface.IsAssignableFrom(typeof(TextTemplatingHost)) ? typeof(TextTemplatingHost) : null;
        }
    }
}
