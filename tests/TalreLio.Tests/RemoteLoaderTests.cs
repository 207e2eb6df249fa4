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
    // The rule listing runs on the built General rule assembly; the update by modification date on
    // two versions of a rule assembly the test compiles against the built SDK (TalreLio.dll).
    public class RemoteLoaderTests : IDisposable
    {
        private readonly string log = Path.GetTempFileName();
        private readonly RemoteLoader loader = new RemoteLoader();

        internal static string Out(string file)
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
        public void GivesTheStandardTokenForTheEcmaKey()
        {
            string corlib = typeof(object).Assembly.Location;
            Assert.Equal(new byte[] { 0xb7, 0x7a, 0x5c, 0x56, 0x19, 0x34, 0xe0, 0x89 }, loader.GetAssemblyPublicKeyToken(corlib, log));
        }

        [Fact]
        public void ReturnsAnEmbeddedResource()
        {
            Assert.Equal("Embedded text the metadata reader returns.",
                loader.GetManifestResourceStream(typeof(RemoteLoaderTests).Assembly.Location, "ReaderResource.txt", log));
        }

        private static string TypeName(Type type)
        {
            return type == typeof(void) ? "void" : "global::" + (type.IsByRef ? type.GetElementType() : type).FullName.Replace('+', '.');
        }

        private static string Compile(string source, params string[] references)
        {
            var options = new System.CodeDom.Compiler.CompilerParameters(references.Concat(new[] { "System.dll", "System.Xml.dll" }).ToArray(), Path.GetTempFileName() + ".dll");
            var result = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(options, source);
            Assert.Empty(result.Errors);
            return options.OutputAssembly;
        }

        // A rule SDK as the real one is built: an abstract base implementing IRule, and Mid under it.
        private static readonly Lazy<string> RuleSdk = new Lazy<string>(() =>
        {
            var source = new System.Text.StringBuilder("namespace Fixture { public abstract class Base : global::TalreLio.CodeItRight.Sdk.Core.Rules.IRule {");
            foreach (Type i in new[] { typeof(IRule) }.Concat(typeof(IRule).GetInterfaces()))
            {
                foreach (PropertyInfo p in i.GetProperties())
                    source.Append(TypeName(p.PropertyType) + " " + TypeName(i) + "." + p.Name + " {" + (p.CanRead ? " get { throw null; }" : "") + (p.CanWrite ? " set { }" : "") + " }");
                foreach (MethodInfo m in i.GetMethods().Where(m => !m.IsSpecialName))
                    source.Append(TypeName(m.ReturnType) + " " + TypeName(i) + "." + m.Name + "(" + string.Join(", ", m.GetParameters().Select(a => (a.IsOut ? "out " : "") + TypeName(a.ParameterType) + " " + a.Name)) + ") { throw null; }");
            }
            return Compile(source.Append("} public abstract class Mid : Base { } }").ToString(), Sdk);
        });

        // A rule assembly deriving from the rule SDK: RuleA (category, given date), RuleB (no
        // category) and the abstract RuleC.
        private static string CompileRules(string ruleADate)
        {
            const string Rules = "global::TalreLio.CodeItRight.Sdk.Core.Rules.";
            return Compile("namespace Fixture { [" + Rules + "Category(\"TalreLio.Naming\"), " + Rules + "ModificationDate(\"" + ruleADate + "\")] public class RuleA : Mid { }"
                + " [" + Rules + "ModificationDate(\"01/01/2019\")] public class RuleB : Mid { } public abstract class RuleC : Mid { } }", Sdk, RuleSdk.Value);
        }

        [Fact]
        public void ListsTheRuleTypesOfABuiltRuleAssemblyWithTheirCategories()
        {
            ArrayList duplicates;
            Hashtable found = loader.FindUpdateRuleTypes(Sdk, Sdk, new ArrayList(), new ArrayList { RuleAssembly }, log, out duplicates);
            Assert.Equal("General", found["TalreLio.CodeItRight.Rules.General.SourceFileNameShouldBePascalCased"]);
            Assert.DoesNotContain("TalreLio.CodeItRight.Rules.General.TalreLioGeneralRuleBase", found.Keys.Cast<string>());
            Assert.Empty(duplicates);
        }

        [Fact]
        public void OnlyARuleWithANewerModificationDateIsAnUpdate()
        {
            ArrayList duplicates;
            Hashtable found = loader.FindUpdateRuleTypes(RuleSdk.Value, Sdk, new ArrayList { CompileRules("01/01/2019") }, new ArrayList { CompileRules("05/01/2020") }, log, out duplicates);
            Assert.Equal(new[] { "Fixture.RuleA" }, found.Keys.Cast<string>());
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
                loader.LoadAssembly(Sdk, data, cache, log);
                Assert.True(new FileInfo(data).Length > 0);
                using (var reader = new BinaryReader(File.OpenRead(cache)))
                {
                    Assert.Equal(File.GetLastWriteTime(Sdk), DateTime.FromBinary(reader.ReadInt64()));
                    Assert.True(reader.ReadUInt32() > 0);
                }
            }
            finally
            {
                File.Delete(data);
                File.Delete(cache);
            }
        }

        // The same loader then reads a file that is no assembly: the first one's types are not written for it.
        [Fact]
        public void AFileThatFailsToReadAfterAnAssemblyWritesNoFiles()
        {
            string data = Path.GetTempFileName(), cache = Path.GetTempFileName(), text = Path.GetTempFileName();
            File.WriteAllText(text, "no assembly");
            loader.LoadAssembly(Sdk, data, cache, log);
            File.Delete(data);
            File.Delete(cache);
            loader.LoadAssembly(text, data, cache, log);
            File.Delete(text);
            Assert.False(File.Exists(data) || File.Exists(cache));
        }

        [Fact]
        public void AModuleWithoutAManifestGivesTheReadersOwnError()
        {
            var options = new System.CodeDom.Compiler.CompilerParameters { OutputAssembly = Path.GetTempFileName() + ".netmodule", CompilerOptions = "-target:module" };
            var result = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(options, "public class M { }");
            Assert.Empty(result.Errors);
            Assert.Equal(string.Empty, loader.GetAssemblyFullName(options.OutputAssembly, log));
            Assert.Contains("ERROR0001: " + options.OutputAssembly, File.ReadAllText(log));
        }
    }
}
