// The core's ServiceManager is one registry per process, and the tests that start services on it
// unload them when done: they must not run side by side.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
