using System.Runtime.CompilerServices;

// The documentation package builds on the shared library's internal services (the exception
// collector of the documentation rules, the IDE accessors).
[assembly: InternalsVisibleTo("DocComments")]
// The tests drive the analysis package's internal services as its command line does.
[assembly: InternalsVisibleTo("TalreLio.Tests")]
