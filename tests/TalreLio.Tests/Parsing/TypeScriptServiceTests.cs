using System;
using System.Collections;
using System.Linq;
using Microsoft.Win32;
using Moq;
using System.Threading.Tasks;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Parser.Services;
using Xunit;

namespace TalreLio.Tests.Parsing
{
    // TypeScriptParser hands a .ts file's text to TypeScriptService, which runs its node server
    // script in the folder where .ci/run installs the typescript package and returns the syntax
    // tree as JSON. The service looks for node beside the IDE folder, which outside the IDE comes
    // from the InstallDir the machine registry gives for the IDE (see the README's core section).
    [Collection("ServiceManager")]
    public class TypeScriptServiceTests : IDisposable
    {
        public void Dispose()
        {
            ServiceManager.Services.UnloadAllServices();
        }

        private static string Ask(Func<TypeScriptService, string> call)
        {
            using (RegistryKey vs = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\VisualStudio\8.0"))
            {
                vs.SetValue("InstallDir", AppDomain.CurrentDomain.BaseDirectory);
            }
            TypeScriptService service = new TypeScriptService();
            try
            {
                // The service retries a server that does not come up without end; a minute is plenty.
                Task<string> answer = Task.Run(() => call(service));
                Assert.True(answer.Wait(TimeSpan.FromSeconds(60)), "no answer from the node server");
                return answer.Result;
            }
            finally
            {
                service.UnloadService();
            }
        }

        [Fact]
        public void GivesTheSyntaxTreeOfATypeScriptFile()
        {
            string json = Ask(service => service.GetSyntaxKind() + "\n" +
                service.GetAST("class Counter { private count: number; add(step: number): void { } }"));

            Assert.Contains("\"ClassDeclaration\":\"", json);
            Assert.Contains("\"escapedText\":\"Counter\"", json);
            Assert.Contains("\"escapedText\":\"step\"", json);
        }

        // The parser service loads a file whose default-exported class has no name, with the
        // declarations around it.
        [Fact]
        public void ADefaultClassWithoutANameIsLoadedWithTheFile()
        {
            var projects = new Mock<IProjectService>();
            projects.SetupGet(p => p.TypeScriptSupportedExtensions).Returns(new Hashtable { { ".ts", null } });
            ServiceManager.Services.AddService(projects.As<IService>().Object);
            var parser = new ParserService();
            ServiceManager.Services.AddService(parser);
            ServiceManager.Services.InitializeServices();
            string source = "export default class {\n    run(): void { }\n}\n\nexport class Named { }\n";
            var file = new Mock<IProjectFile> { DefaultValue = DefaultValue.Mock };
            file.SetupGet(f => f.FullName).Returns(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "Default.ts"));
            file.SetupGet(f => f.Key).Returns("Default.ts");
            file.Setup(f => f.GetText(It.IsAny<System.Text.StringBuilder>())).Callback<System.Text.StringBuilder>(sb => sb.Append(source));

            string names = Ask(service =>
            {
                ServiceManager.Services.AddService(service);
                var types = ((ITypeScriptCompilationUnit)parser.ParseFile(file.Object, Languages.TypeScript).CompilationUnit).Types;
                return string.Join(",", types.Select(t => t.Name));
            });

            Assert.Equal(",Named", names);
        }
    }
}
