/*
 * Acts as a command-line proxy that loads the assembly at a "path" parameter and invokes Install
 * or Uninstall on a type inside it by reflection. Main first re-reads the process command line
 * through CommandLineParser, then turns the arguments into a case-insensitive table with
 * GetParameters. That same table is passed whole to the invoked method. A failed check along the
 * way is logged and ends the run quietly. Exceptions are logged and shown in a message box.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace TalreLio.GhostDoc.ActionProxy
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            try
            {
                LoggingSetup.Enabled = true;

                // If re-parsing throws, args keeps the array the runtime passed to Main, and the
                // run continues after the message box.
                try
                {
                    // try replace flawed parameters(backslash issue)
                    // with correct parameters
                    args = CommandLineParser.GetCommandLineArgs();
                }
                catch (Exception commandLineException)
                {
                    LoggingSetup.WriteError("TalreLio.GhostDoc.ActionProxy: ", commandLineException);

                    MessageBox.Show(string.Format(CultureInfo.CurrentCulture,
                        "Incorrect command line arguments: {1}{0}{1}{2}{1}{3}",
                        Environment.CommandLine, Environment.NewLine,
                        commandLineException.Message,
                        commandLineException.StackTrace),
                        "GhostDoc Setup");
                }

                // With fewer than three arguments the program ends without logging anything.
                if (args != null && args.Length > 2)
                {
                    string parametersString = string.Join(" ", args);
                    LoggingSetup.WriteInformation("TalreLio.GhostDoc.ActionProxy parameters: {0}", parametersString);

                    // get parameters
                    Hashtable parameters = GetParameters(args);

                    if (parameters == null)
                    {
                        LoggingSetup.WriteInformation("TalreLio.GhostDoc.ActionProxy parameters is Null");

                        return;
                    }
                    else if (!parameters.ContainsKey("path"))
                    {
                        LoggingSetup.WriteInformation("TalreLio.GhostDoc.ActionProxy parameters don't contain 'path' parameter");

                        return;
                    }

                    // create assembly name from path
                    string path = (string)parameters["path"];

                    // A missing file throws FileNotFoundException here, which is caught below
                    // together with its binding log.
                    AssemblyName assemblyName = AssemblyName.GetAssemblyName(path);

                    if (assemblyName == null)
                    {
                        LoggingSetup.WriteInformation("TalreLio.GhostDoc.ActionProxy cannot get Assembly name from path: '{0}'",
                            path);

                        return;
                    }

                    // load assembly from name
                    Assembly assembly = Assembly.Load(assemblyName);

                    if (assembly == null)
                    {
                        LoggingSetup.WriteInformation("TalreLio.GhostDoc.ActionProxy cannot load assembly from: '{0}'",
                            assemblyName.FullName);

                        return;
                    }

                    // get type from assembly
                    string sourceType = "TalreLio.GhostDoc.Package.UpdateInstaller";

                    // Passing true makes GetType throw TypeLoadException when the type is absent,
                    // so that case reaches the general catch instead of the null check.
                    Type type = assembly.GetType(sourceType, true);

                    if (type == null)
                    {
                        LoggingSetup.WriteInformation("TalreLio.GhostDoc.ActionProxy cannot find installer type name: '{0}'",
                            sourceType);

                        return;
                    }

                    // create instance
                    object instance = Activator.CreateInstance(type);

                    if (instance == null)
                    {
                        LoggingSetup.WriteInformation("TalreLio.GhostDoc.ActionProxy cannot create instance of type: '{0}'",
                            sourceType);

                        return;
                    }

                    // call install
                    switch (((string)parameters["action"]).ToLower(CultureInfo.InvariantCulture))
                    {
                        // The action value is lowercased with the invariant culture, so "Install"
                        // and "INSTALL" both match. If the table has no "action" entry, the cast
                        // yields null and ToLower throws NullReferenceException into the general
                        // catch. Any other value invokes nothing.
                        case "install":
                            LoggingSetup.WriteInformation("TalreLio.GhostDoc.ActionProxy run install action");

                            // The target method is found by name and must accept a single argument
                            // compatible with Hashtable. An exception thrown inside it arrives
                            // wrapped in TargetInvocationException, which is why the general catch
                            // also reports the inner exception.
                            type.InvokeMember("Install",
                                BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public,
                                null, instance, new object[] { parameters });

                            break;

                        // call uninstall
                        case "uninstall":
                            type.InvokeMember("Uninstall",
                                BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public,
                                null, instance, new object[] { parameters });

                            break;
                    }
                }
            }
            catch (FileNotFoundException fnfException)
            {
                LoggingSetup.WriteError("TalreLio.GhostDoc.ActionProxy: ", fnfException);
                // FusionLog holds the assembly binding log, if one was recorded.
                LoggingSetup.WriteInformation(fnfException.FusionLog);

                MessageBox.Show(string.Format(CultureInfo.CurrentCulture,
                     "FileNotFoundException was raised: {1}{0}{1}{2}{1}{3}",
                     Environment.CommandLine, Environment.NewLine,
                     fnfException.Message,
                     fnfException.StackTrace), "GhostDoc Setup");
            }
            catch (Exception exc)
            {
                LoggingSetup.WriteError("TalreLio.GhostDoc.ActionProxy: ", exc);

                string errorMessage = exc.Message;
                string stackTrace = exc.StackTrace;

                // Only one level of inner exception is appended to the message and stack trace.
                if (exc.InnerException != null)
                {
                    errorMessage += Environment.NewLine + exc.InnerException.Message;
                    stackTrace += Environment.NewLine + exc.InnerException.StackTrace;
                }

                MessageBox.Show(string.Format(CultureInfo.CurrentCulture,
                    "Exception was raised: {1}{0}{1}{2}{1}{3}",
                    Environment.CommandLine, Environment.NewLine, errorMessage, stackTrace),
                    "GhostDoc Setup");
            }
        }

        /// <summary>
        /// Builds the name/value table from arguments of the form name=value. An argument is kept
        /// only if splitting at '=' leaves exactly two non-empty pieces. For example,
        /// "/path=C:\a.dll" gives key "path" and value "C:\a.dll", while "a=b=c" and "flag" are
        /// skipped.
        /// </summary>
        private static Hashtable GetParameters(string[] args)
        {
            // Keys compare ignoring case, so "/PATH=x" is found under "path".
            Hashtable parameters =
                new Hashtable(StringComparer.InvariantCultureIgnoreCase);

            int count = args.Length;

            for (int i = 0; i < count; i++)
            {
                string parameter = args[i];

                if (parameter == null) continue;

                string[] splits = parameter.Split(new char[] { '=' },
                    StringSplitOptions.RemoveEmptyEntries);

                if (splits != null && splits.Length == 2)
                {
                    // A leading '/' is stripped from the key. Hashtable.Add throws
                    // ArgumentException on a repeated key, so "/path=a" together with "path=b"
                    // aborts parsing.
                    parameters.Add(splits[0][0] == '/' ?
                        splits[0].Substring(1) : splits[0], splits[1]);
                }
            }

            return parameters;
        }
    }
}
