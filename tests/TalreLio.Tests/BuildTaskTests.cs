using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using NAnt.Core;
using NAnt.Core.Attributes;
using Xunit;

namespace TalreLio.Tests
{
    // The build tasks start TalreLio.CodeItRight.Cmd.exe from InstalledAppPath (the folder of TalreLio.dll), which
    // runs here through the CLI binfmt registration (.ci/run). The command line stops at its licence gate and
    // exits 0; without /out it exits with the usage error -1, which a POSIX exit status carries as 255, so the
    // tasks' mapping reads it as a count of violations and fails the build.
    public class BuildTaskTests
    {
        private static readonly string Solution = Path.Combine(Path.GetTempPath(), "Small.sln");

        // MSBuild's part: a project file loads the task by UsingTask and runs it (dotnet msbuild hosts the net48 task).
        private static string MsBuild(string attributes, out int exitCode)
        {
            string proj = Path.GetTempFileName();
            File.WriteAllText(proj, "<Project><UsingTask TaskName=\"TalreLio.CodeItRight.MSBuild.CirBuildTask\" AssemblyFile=\""
                + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TalreLio.CodeItRight.MSBuild.dll") + "\" /><Target Name=\"Build\">"
                + "<CirBuildTask " + attributes + " /></Target></Project>");
            var psi = new ProcessStartInfo("dotnet", "msbuild -nologo -noAutoResponse \"" + proj + "\"") { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process host = Process.Start(psi))
            {
                string output = host.StandardOutput.ReadToEnd();
                host.WaitForExit();
                File.Delete(proj);
                exitCode = host.ExitCode;
                return output;
            }
        }

        [Fact]
        public void MsBuildTaskRunsTheCommandLineAndMapsItsExitCode()
        {
            int exitCode;
            string output = MsBuild("Solution=\"" + Solution + "\" OutputXmlFile=\"out.xml\"", out exitCode);
            Assert.Equal(0, exitCode);
            Assert.DoesNotContain("CodeIt.Right MsBuild Task", output);
            // Ruleupdate alone misses the required /out: the tasks always add /quiet, so the command line's
            // exemption for a lone /ruleupdate does not apply.
            output = MsBuild("Ruleupdate=\"true\"", out exitCode);
            Assert.NotEqual(0, exitCode);
            Assert.Contains("warning : CodeIt.Right MsBuild Task: total violations 255.", output);
        }

        // NAnt's part: set the attributes a build file gives, by their TaskAttribute names, and run the task.
        private static Task FromBuildFile(string element)
        {
            XElement xml = XElement.Parse(element);
            var task = new TalreLio.CodeItRight.NAntBuild.CirBuildTask();
            foreach (PropertyInfo property in task.GetType().GetProperties())
            {
                var name = (TaskAttributeAttribute)Attribute.GetCustomAttribute(property, typeof(TaskAttributeAttribute));
                if (name != null && xml.Attribute(name.Name) != null)
                {
                    property.SetValue(task, xml.Attribute(name.Name).Value);
                }
            }
            return task;
        }

        private static string NAnt(string element)
        {
            Task task = FromBuildFile(element);
            var log = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(log);
            try
            {
                task.Execute();
            }
            catch (BuildException)
            {
                log.WriteLine("BuildException");
            }
            finally
            {
                Console.SetOut(console);
            }
            return log.ToString();
        }

        [Fact]
        public void NAntTaskRunsTheCommandLineAndMapsItsExitCode()
        {
            string log = NAnt("<CirBuildTask Solution=\"" + Solution + "\" OutputXmlFile=\"out.xml\" />");
            Assert.Contains("[Info] CodeIt.Right NAnt Task: solution: \"" + Solution + "\"", log);
            Assert.Contains("[Info] CodeIt.Right NAnt Task: succeeded", log);
            log = NAnt("<CirBuildTask Ruleupdate=\"true\" />");
            Assert.Contains("[Error] CodeIt.Right NAnt Task: total violations 255.", log);
            Assert.Contains("BuildException", log);
        }
    }
}
