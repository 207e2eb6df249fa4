using System;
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
    }
}
