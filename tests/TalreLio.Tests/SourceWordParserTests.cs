using System.Collections.Generic;
using System.IO;
using System.Text;
using Moq;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Spelling;
using TalreLio.Spelling.Parsers;
using TalreLio.Spelling.Parsers.Filters;
using TalreLio.Spelling.Parsers.Generators;
using Xunit;

namespace TalreLio.Tests
{
    public class SourceWordParserTests : System.IDisposable
    {
        public void Dispose()
        {
            ServiceManager.Services.UnloadAllServices();
        }

        /// <summary>
        /// A C# file no project holds is read by its extension: the words of its comments, XML
        /// comment content, strings and identifiers (split at capitals) come out; keywords, XML
        /// tags, URLs, e-mail addresses and words with digits do not.
        /// </summary>
        [Fact]
        public void ReadsTheWordsToCheckFromACSharpFile()
        {
            if (ServiceManager.Services.GetService(typeof(IProjectService)) == null)
            {
                ServiceManager.Services.AddService(new Mock<IProjectService>().As<IService>().Object);
            }
            string sample = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Data", "SpellingSample.cs.txt");
            FilteringWordStream[] filters =
            {
                new EmailAddress(), new Url(), new BreakOnPunctuation(), new BreakOnCamelCase(),
                new IgnoreWordsWithNumbers(), new IgnoreNonLettersAtWordBoundaries(), new IgnoreEmailAddresses(), new IgnoreUrls(), new IgnoreXmlTags()
            };

            SourceWordParser parser = new SourceWordParser(new FileInfo(Path.ChangeExtension(sample, null)), new StringBuilder(File.ReadAllText(sample)), null, filters);

            ICollection<string> words = parser.NamedWords.Keys;
            Assert.Subset(new HashSet<string>(words), new HashSet<string> { "confguration", "compny", "wrnog", "Sample", "Helper", "mesage", "Plese", "Get", "Custmer", "Count" });
            foreach (string absent in new[] { "summary", "public", "class", "GetCustmerCount", "exampel", "www", "jon", "Zorbl2", "Zorbl" })
            {
                Assert.DoesNotContain(absent, words);
            }
        }
    }
}
