// Stand-in for ActiproSoftware.Text.ISyntaxLanguage (a code editor library; not served on NuGet for net48 here):
// the language a document is edited in, by key, and the services registered on it.
using System.Collections.Generic;

namespace ActiproSoftware.Text
{
    public interface ISyntaxLanguage
    {
        string Key { get; }

        void RegisterService<T>(T service)
            where T : class;

        /// <summary>Every registered service that is a <typeparamref name="T"/>, whatever type it was registered under.</summary>
        IEnumerable<T> GetServices<T>()
            where T : class;
    }
}
