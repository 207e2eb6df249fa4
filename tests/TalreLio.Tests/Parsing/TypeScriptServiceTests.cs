using System;
using Microsoft.Win32;
using System.Threading.Tasks;
using TalreLio.Core.Services;
using Xunit;

namespace TalreLio.Tests.Parsing
{
    // TypeScriptParser hands a .ts file's text to TypeScriptService, which runs its node server
    // script in the folder where .ci/run installs the typescript package and returns the syntax
    // tree as JSON. The service looks for node beside the IDE folder, which outside the IDE comes
    // from the InstallDir the machine registry gives for the IDE (see the README's core section).
    public class TypeScriptServiceTests
    {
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
    }
}
