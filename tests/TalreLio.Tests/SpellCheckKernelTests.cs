using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Moq;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Spelling;

using TalreLio.Spelling.Parsers.Filters;
using TalreLio.Spelling.Parsers.Generators;
using TalreLio.Spelling.Services;
using TalreLio.Spelling.State;
using Xunit;

namespace TalreLio.Tests
{
    /// <summary>
    /// The spell-check kernel over the en_US dictionary on a C# file read without a code model
    /// (no project holds it), with the filters the documentation package chains by default.
    /// </summary>
    public class SpellCheckKernelTests : System.IDisposable
    {
        public void Dispose()
        {
            ServiceManager.Services.UnloadAllServices();
            File.Delete(propertyFile);
        }

        private static readonly string SampleFile = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Data", "SpellingSample.cs.txt");

        private readonly string propertyFile = Path.GetTempFileName();

        private SourceSpellCheckKernel CreateKernel()
        {
            ServiceManager services = ServiceManager.Services;
            if (services.GetService(typeof(IProjectService)) == null)
            {
                Mock<IProjectService> projects = new Mock<IProjectService>();
                services.AddService(projects.As<IService>().Object);
            }
            if (services.GetService(typeof(IPropertyService)) == null)
            {
                PropertyService properties = new PropertyService(propertyFile);
                properties.InitializeService();
                services.AddService(properties);
            }
            if (services.GetService(typeof(IHandledExceptionService)) == null)
            {
                services.AddService(new HandledExceptionService());
            }
            if (services.GetService(typeof(SolutionPropertyService)) == null)
            {
                services.AddService(new SolutionPropertyService());
            }
            SourceSpellCheckKernel kernel = new SourceSpellCheckKernel("en_US");
            kernel.SolutionDictionary = new[] { new IgnoreWord("Frobnicator") };
            return kernel;
        }

        private static List<Word> Check(SourceSpellCheckKernel kernel)
        {
            FileInfo file = new FileInfo(Path.ChangeExtension(SampleFile, null));
            StringBuilder text = new StringBuilder(File.ReadAllText(SampleFile));
            TalreLio.Spelling.Parsers.FilteringWordStream[] filters =
            {
                new EmailAddress(), new Url(), new BreakOnPunctuation(), new BreakOnCamelCase(),
                new IgnoreWordsWithNumbers(), new IgnoreNonLettersAtWordBoundaries(), new IgnoreEmailAddresses(), new IgnoreUrls(), new IgnoreXmlTags()
            };
            return kernel.FindMispelledWords(new SourceWordParser(file, text, null, filters), 100);
        }

        [Fact]
        public void FindsMisspelledWordsInCommentsStringsAndIdentifiers()
        {
            List<Word> words = Check(CreateKernel());

            string[] found = words.Select(w => w.WordContent).OrderBy(w => w, System.StringComparer.Ordinal).ToArray();
            Assert.Equal(new[] { "Custmer", "Plese", "compny", "confguration", "mesage", "wrnog" }, found);
            WordElement wrnog = words.Single(w => w.WordContent == "wrnog").Positions.Single();
            Assert.Equal(1u, wrnog.StartPosition.Line);
            Assert.Equal(22u, wrnog.StartPosition.Column);
        }

        // A file ignored by a name no file answers to leaves the other files checked.
        [Fact]
        public void AnIgnoredFileThatIsMissingLeavesTheOtherFilesChecked()
        {
            SourceSpellCheckKernel kernel = CreateKernel();
            kernel.AddToIgnoreFile("Missing.cs");

            Assert.Contains("wrnog", Check(kernel).Select(w => w.WordContent));
        }

        [Fact]
        public void ChecksWordsAsShortAsTheMinimumLengthSetting()
        {
            SourceSpellCheckKernel kernel = CreateKernel();
            ((IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService))).SetProperty("MinimumWordLength", "3");

            string[] found = Check(kernel).Select(w => w.WordContent).ToArray();

            Assert.Contains("Teh", found);
            Assert.Contains("qwx", found);
        }

        [Fact]
        public void SuggestsTheSpellingOfAMisspelledWord()
        {
            Word word = Check(CreateKernel()).Single(w => w.WordContent == "Custmer");

            Assert.Contains("Customer", word.GetAlternateSpellings(word.Positions[0]));
        }

        [Fact]
        public void WordAddedToTheUserDictionaryIsNoLongerReported()
        {
            SourceSpellCheckKernel kernel = CreateKernel();
            List<IgnoreWord> before = kernel.UserDictionary.ToList();
            try
            {
                kernel.AddToUserDictionary("compny");

                Assert.DoesNotContain("compny", Check(kernel).Select(w => w.WordContent));
            }
            finally
            {
                kernel.UserDictionary = before;
            }
        }
    }
}
