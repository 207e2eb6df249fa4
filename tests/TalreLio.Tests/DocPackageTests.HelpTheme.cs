using System.IO;
using System.Linq;
using Xunit;

namespace TalreLio.Tests
{
    public partial class DocPackageTests
    {
        // Build help works in the HTML Help template it unpacks (TransformHelper.Divide enters it; the build goes back to
        // the folder it came from at its end) and there puts the theme's reference utilities in their script form in
        // place of utilities_reference.xsl while it builds: both files ship where the theme's other files are. (Under
        // Mono, File.Move does not take a Windows path's backslashes as MONO_IOMAP has File.Copy do, so the move that sets
        // utilities_reference.xsl aside still fails here and is logged, naming the template's file.)
        [Fact]
        public void BuildHelpFindsTheThemesReferenceUtilitiesInTheTemplateItWorksIn()
        {
            string[] before = Directory.GetDirectories(Path.GetTempPath(), "TalreLio.GhostDoc`*");
            string program = Directory.GetCurrentDirectory();
            string logged = BuildHelpWithCSharp();
            string help = Directory.GetDirectories(Path.GetTempPath(), "TalreLio.GhostDoc`*").Except(before).Single();
            try
            {
                Assert.True(File.Exists(Path.Combine(help, "Theme", "transforms", "utilities_reference.xsl")));
                Assert.True(File.Exists(Path.Combine(help, "Theme", "transforms", "utilities_reference_script.xsl")));
                Assert.DoesNotContain(Path.Combine(program, "Theme"), logged);
                Assert.Equal(program, Directory.GetCurrentDirectory());
            }
            finally
            {
                Directory.Delete(help, true);
            }
        }
    }
}
