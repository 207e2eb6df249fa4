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
    // The build tasks start TalreLio.CodeItRight.Cmd.exe from InstalledAppPath (the folder of TalreLio.dll).
    // The command line (013) does not build as an exe yet, so what runs is the tasks' own path when the
    // tool cannot be started: each reports it as an error and fails the build.
    public class BuildTaskTests
    {
        private static readonly string Solution = Path.Combine(Path.GetTempPath(), "Small.sln");

        // MSBuild's part: a project file loads the task by UsingTask and runs it (dotnet msbuild hosts the net48 task).
        [Fact]
        public void MsBuildTaskReportsAToolThatCannotStartAsAnError()
        {
            string proj = Path.GetTempFileName();
            File.WriteAllText(proj, "<Project><UsingTask TaskName=\"TalreLio.CodeItRight.MSBuild.CirBuildTask\" AssemblyFile=\""
                + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TalreLio.CodeItRight.MSBuild.dll") + "\" /><Target Name=\"Build\">"
                + "<CirBuildTask Solution=\"" + Solution + "\" OutputXmlFile=\"out.xml\" /></Target></Project>");
            var psi = new ProcessStartInfo("dotnet", "msbuild -nologo -noAutoResponse \"" + proj + "\"") { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process host = Process.Start(psi))
            {
                string output = host.StandardOutput.ReadToEnd();
                host.WaitForExit();
                File.Delete(proj);
                Assert.NotEqual(0, host.ExitCode);
                Assert.Contains("error : CodeIt.Right MsBuild Task: ", output);
                Assert.Contains("TalreLio.CodeItRight.Cmd.exe", output);
            }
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

        [Fact]
        public void NAntTaskFailsTheBuildWhenTheToolCannotStart()
        {
            Task task = FromBuildFile("<CirBuildTask Solution=\"" + Solution + "\" OutputXmlFile=\"out.xml\" />");
            var log = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(log);
            try
            {
                Assert.Throws<BuildException>(() => task.Execute());
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("[Info] CodeIt.Right NAnt Task: solution: \"" + Solution + "\"", log.ToString());
            Assert.Contains("[Error] CodeIt.Right NAnt Task: ", log.ToString());
            Assert.DoesNotContain("succeeded", log.ToString());
        }
    }
}
