using System.IO;
using System.Linq;
using TalreLio.GhostDoc;
using Xunit;

namespace TalreLio.Tests
{
    public partial class ProPackageTests
    {
        // Every default template TalreLio.dll ships compiles in the package's T4 host (a template that fails writes nothing,
        // silently): Check fails with the template's compiler errors, here on an empty code element.
        [Fact]
        public void EveryShippedDefaultTemplateCompilesInTheTemplateHost()
        {
            Load(7);
            object checker = Call(null, "SpellChecker", "GetInstance");
            var initialize = pro.GetType("TalreLio.GhostDoc.T4.Context", true).GetMethod("Initialize");
            string[] names = typeof(Rule).Assembly.GetManifestResourceNames().Where(n => n.StartsWith("TalreLio.GhostDoc.T4.") && n.EndsWith(".tt")).ToArray();
            Assert.Equal(24, names.Length);
            foreach (string name in names)
            {
                initialize.Invoke(null, new object[] { null, null, CodeLanguage.CSharp });
                Call(checker, null, "Check", new StreamReader(typeof(Rule).Assembly.GetManifestResourceStream(name)).ReadToEnd());
            }
        }
    }
}
