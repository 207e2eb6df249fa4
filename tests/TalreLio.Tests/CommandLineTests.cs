using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Xunit;

namespace TalreLio.Tests
{
    // The command-line program's Main, before the licence gate: an unknown switch ends the run with
    // the program's message, its help text and the InvalidArgument exit code (-2).
    public class CommandLineTests
    {
        [Fact]
        public void AnUnknownSwitchGivesTheProgramsMessageAndExitCode()
        {
            Type program = Type.GetType("CommandLine.CommandLineProgram, TalreLio.CodeItRight.Cmd", true);
            MethodInfo main = program.GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            int exitCode;
            try
            {
                exitCode = (int)main.Invoke(null, new object[] { new string[] { "/foo" } });
            }
            finally
            {
                Console.SetOut(console);
            }

            Assert.Equal(-2, exitCode);
            Assert.Contains("Switch '/foo' is an unknown switch.", output.ToString());
            Assert.Contains("More help on command-line options:", output.ToString());
            Assert.Contains("CodeIt.Right Command Line v3.3.18070", output.ToString());
        }

        // The program started by mono, as a build task starts it (a child's exit code arrives as 0..255: -1 is 255).
        // A bad /severityThreshold is read behind the registry gate: it ends there like every run (exit 0, banner only).
        [Theory]
        [InlineData("", 0, "More help on command-line options:")]
        [InlineData("/?", 0, "/dateafter  [/d]")]
        [InlineData("report.xml", 255, "Argument specified without a corresponding switch : 'report.xml'")]
        [InlineData("/solution:a.sln /out:a.xml /metrics:Lines", 255, "Value 'Lines' for switch 'metrics' is invalid.")]
        [InlineData("/solution:a.sln", 255, "Switch 'out' required but not provided.")]
        [InlineData("@{0}", 254, "Switch '/foo' is an unknown switch.")]
        [InlineData("/quiet /foo", 254, null)]
        public void MainAnswersEachSwitchBeforeTheGate(string arguments, int exitCode, string message)
        {
            string responseFile = Path.GetTempFileName();
            File.WriteAllText(responseFile, "/solution:a.sln  /foo\n");
            var psi = new ProcessStartInfo("mono", "\"" + RemoteLoaderTests.Out("TalreLio.CodeItRight.Cmd.exe") + "\" " + string.Format(arguments, responseFile)) { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process program = Process.Start(psi))
            {
                string output = program.StandardOutput.ReadToEnd();
                program.WaitForExit();
                File.Delete(responseFile);
                Assert.Equal(exitCode, program.ExitCode);
                if (message == null)
                    Assert.Equal(string.Empty, output);
                else
                    Assert.Contains(message, output);
            }
        }
    }
}
