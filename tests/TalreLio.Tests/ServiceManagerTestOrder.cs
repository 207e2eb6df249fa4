// The core's ServiceManager is one registry per process, and the tests that start services on it
// unload them when done: they must not run side by side.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
[assembly: Xunit.TestCollectionOrderer("TalreLio.Tests.ProPackageLast", "TalreLio.Tests")]

namespace TalreLio.Tests
{
    public class ProPackageLast : Xunit.ITestCollectionOrderer
    {
        public System.Collections.Generic.IEnumerable<Xunit.Abstractions.ITestCollection> OrderTestCollections(System.Collections.Generic.IEnumerable<Xunit.Abstractions.ITestCollection> collections)
        {
            return System.Linq.Enumerable.OrderBy(collections, c => c.DisplayName.Contains("ProPackage"));
        }
    }
}
