using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.References;
using Xunit;

namespace TalreLio.Tests
{
    // RemoteLoader reads assemblies of this build through the metadata reader (042 joined with 022).
    // No rule type of the rule assemblies compiles yet, so the rule listing is checked against
    // reflection on whatever the built rule assembly holds.
    public class RemoteLoaderTests : IDisposable
    {
        private readonly string log = Path.GetTempFileName();
        private readonly RemoteLoader loader = new RemoteLoader();

        private static string Out(string file)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "out", "TalreLio.dll")))
            {
                dir = Path.GetDirectoryName(dir);
            }
            return Path.Combine(dir, "out", file);
        }

        private static readonly string RuleAssembly = Out("TalreLio.CodeItRight.Rules.General.dll");
        private static readonly string Sdk = Out("TalreLio.dll");

        public void Dispose()
        {
            File.Delete(log);
        }

        [Fact]
        public void ReadsTheIdentityOfARuleAssembly()
        {
            AssemblyName name = AssemblyName.GetAssemblyName(RuleAssembly);
            Assert.Equal(name.FullName, loader.GetAssemblyFullName(RuleAssembly, log));
            Assert.Equal(name.Version.ToString(), loader.GetAssemblyVersion(RuleAssembly, log));
        }

        [Fact]
        public void DerivesThePublicKeyTokenOfASignedAssembly()
        {
            string signed = typeof(FactAttribute).Assembly.Location;
            Assert.Equal(AssemblyName.GetAssemblyName(signed).GetPublicKeyToken(), loader.GetAssemblyPublicKeyToken(signed, log));
        }

        [Fact]
        public void ReturnsAnEmbeddedResource()
        {
            Assert.Equal("Embedded text the metadata reader returns.",
                loader.GetManifestResourceStream(typeof(RemoteLoaderTests).Assembly.Location, "ReaderResource.txt", log));
        }

        [Fact]
        public void ListsTheRuleTypesWithTheirCategories()
        {
            ArrayList duplicates;
            Hashtable found = loader.FindUpdateRuleTypes(Sdk, Sdk, new ArrayList(), new ArrayList { RuleAssembly }, log, out duplicates);

            var expected = Assembly.LoadFrom(RuleAssembly).GetExportedTypes()
                .Where(t => t.IsClass && !t.IsAbstract && typeof(IRule).IsAssignableFrom(t)).ToList();
            Assert.Equal(expected.Count, found.Count);
            foreach (Type rule in expected)
            {
                var category = (CategoryAttribute)Attribute.GetCustomAttribute(rule, typeof(CategoryAttribute));
                Assert.Equal(category == null ? "Other" : category.Category.Substring("TalreLio.".Length), found[rule.FullName]);
            }
            Assert.Empty(duplicates);
        }

        [Fact]
        public void TheProxyCreatesTheLoaderByItsAssemblyName()
        {
            string signed = typeof(FactAttribute).Assembly.Location;
            Assert.Equal(AssemblyName.GetAssemblyName(signed).GetPublicKeyToken(), RemoteLoaderProxy.GetAssemblyPublicKeyToken(signed));
        }

        [Fact]
        public void WritesTheDataAndCacheFiles()
        {
            string data = Path.GetTempFileName(), cache = Path.GetTempFileName();
            File.Delete(data);
            File.Delete(cache);
            try
            {
                loader.LoadAssembly(RuleAssembly, data, cache, log);
                Assert.True(new FileInfo(data).Length > 0);
                using (var reader = new BinaryReader(File.OpenRead(cache)))
                {
                    Assert.Equal(File.GetLastWriteTime(RuleAssembly), DateTime.FromBinary(reader.ReadInt64()));
                    Assert.True(reader.ReadUInt32() > 0);
                }
            }
            finally
            {
                File.Delete(data);
                File.Delete(cache);
            }
        }

        [Fact]
        public void AFileThatIsNotAnAssemblyGivesNothing()
        {
            string text = Path.GetTempFileName();
            File.WriteAllText(text, "not an assembly");
            try
            {
                Assert.Equal(string.Empty, loader.GetAssemblyFullName(text, log));
                Assert.Contains("RemoteLoader->Loading assembly '" + text + "'", File.ReadAllText(log));
            }
            finally
            {
                File.Delete(text);
            }
        }
    }
}
