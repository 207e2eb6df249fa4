// Stand-in for Visual Studio's wizard launch (EnvDTE._DTE.LaunchWizard, supplied by the IDE): the .vsz file names the
// wizard by its ProgId (Wizard=) and gives its custom parameters (Param= lines); the IDE creates that class and runs
// its IDTWizard.Execute with the context parameters. The class is found by its ProgId attribute among the loaded
// assemblies (the IDE creates it through COM, which finds the registered assembly).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using EnvDTE;

namespace VisualStudio.StandIn
{
    public partial class StandInDte
    {
        /// <summary>Runs the wizard the .vsz file names and gives its result.</summary>
        public wizardResult LaunchWizard(string VSZFile, ref object[] ContextParams)
        {
            string progId = null;
            var customParams = new List<object>();
            foreach (string line in File.ReadAllLines(VSZFile))
            {
                if (line.StartsWith("Wizard=", StringComparison.OrdinalIgnoreCase))
                {
                    progId = line.Substring("Wizard=".Length).Trim();
                }
                else if (line.StartsWith("Param=", StringComparison.OrdinalIgnoreCase))
                {
                    customParams.Add(line.Substring("Param=".Length).Trim().Trim('"'));
                }
            }
            Type type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(LoadableTypes)
                .First(t => t.GetCustomAttributes(typeof(ProgIdAttribute), false).Cast<ProgIdAttribute>().Any(a => a.Value == progId));
            var wizard = (IDTWizard)Activator.CreateInstance(type);
            object[] custom = customParams.ToArray();
            wizardResult result = wizardResult.wizardResultFailure;
            wizard.Execute(this, MainWindow.HWnd, ref ContextParams, ref custom, ref result);
            return result;
        }

        // The types of an assembly this runtime can load (under Mono the shared library's WPF types cannot).
        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }
    }
}
