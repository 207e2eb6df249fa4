// Example host standing in for Visual Studio (devenv): creates a package, gives it the IDE's services, runs its
// initialization, raises the end of the shell's load, opens a solution (telling the package's solution-event sinks, then
// pumping messages until the package's background load is done) and a file with the caret where asked, types text there
// through a text view when asked, invokes commands by their IDs through the package's IOleCommandTarget, then saves the
// open files.
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

namespace VisualStudio.StandIn.Host
{
    public static class VisualStudioHost
    {
        private const string Usage =
            "VisualStudioHost <package.dll> <package type> <solution.sln> [--caret <file>[:<line>[:<column>]] [--type <text>]] --group <command group guid> <command id>...";

        public static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }
            string caret = null, typed = null;
            Guid group = Guid.Empty;
            var commands = new System.Collections.Generic.List<uint>();
            for (int i = 3; i < args.Length; i++)
            {
                if (args[i] == "--caret")
                {
                    caret = args[++i];
                }
                else if (args[i] == "--type")
                {
                    typed = args[++i];
                }
                else if (args[i] == "--group")
                {
                    group = new Guid(args[++i]);
                }
                else
                {
                    commands.Add(uint.Parse(args[i], CultureInfo.InvariantCulture));
                }
            }

            var dte = new StandInDte();
            var shell = new StandInShell();
            object package;
            try
            {
                package = CreatePackage(args[0], args[1], dte, shell);
            }
            catch (TargetInvocationException error)
            {
                // As the IDE reports a package that failed to load: its commands stay unavailable.
                Console.Error.WriteLine("The package did not load: " + error.InnerException);
                return 3;
            }
            dte.Solution.Open(args[2]);
            var vsSolution = ((System.IServiceProvider)package).GetService(typeof(SVsSolution)) as StandInVsSolution;
            if (vsSolution != null)
            {
                vsSolution.RaiseAfterOpenSolution();
            }
            WaitForLoad(package);
            if (caret != null)
            {
                OpenAt(dte, caret);
                if (typed != null)
                {
                    // The file's window opens with a text view, which the text manager announces; the text is typed there.
                    var view = new StandInTextView(dte);
                    ((StandInTextManager)((System.IServiceProvider)package).GetService(typeof(SVsTextManager))).RegisterView(view);
                    view.Type(typed);
                }
            }
            int result = 0;
            foreach (uint command in commands)
            {
                result |= Invoke((IOleCommandTarget)package, group, command);
            }
            ((StandInDocuments)dte.Documents).SaveAll();
            return result;
        }

        /// <summary>
        /// Creates the package and sites it as the IDE does: the IDE's services are offered through the package's
        /// own service container (the managed package framework's siting needs the IDE's WPF dispatcher, which the
        /// stand-in has not), its Initialize runs, and the shell then leaves its zombie state.
        /// </summary>
        public static object CreatePackage(string assemblyPath, string typeName, StandInDte dte, StandInShell shell)
        {
            Type type = Assembly.LoadFrom(assemblyPath).GetType(typeName, true);
            // The IDE's joinable task context (the framework would ask the IDE's WPF dispatcher for it), as the package's tool windows need.
            FieldInfo tasks = typeof(Microsoft.VisualStudio.Shell.ThreadHelper).GetField("_joinableTaskContextCache", BindingFlags.Static | BindingFlags.NonPublic);
#pragma warning disable VSSDK005 // it is that singleton
            if (tasks.GetValue(null) == null) tasks.SetValue(null, new Microsoft.VisualStudio.Threading.JoinableTaskContext());
#pragma warning restore VSSDK005
            object package = Activator.CreateInstance(type);
            OfferServices(package, dte, shell);
            var services = (IServiceContainer)package;
            services.AddService(typeof(SVsRunningDocumentTable), new StandInRunningDocumentTable());
            services.AddService(typeof(SVsTrackProjectDocuments), new StandInTrackProjectDocuments());
            type.GetMethod("Initialize", BindingFlags.Instance | BindingFlags.NonPublic, null, Type.EmptyTypes, null).Invoke(package, null);
            shell.EndZombieState();
            return package;
        }

        /// <summary>
        /// The IDE lets a package's background load of the solution finish before a user can click: the UI thread's
        /// messages are pumped (the Pro documentation package's load hands on to it) while the package's solution listener
        /// reports its load pending, for at most a minute. A package without that listener goes on at once.
        /// </summary>
        public static void WaitForLoad(object package)
        {
            Type listener = package.GetType().Assembly.GetType("DocumentationMaintenance.SolutionEventListener");
            if (listener == null)
            {
                return;
            }
            object instance = listener.GetMethod("GetInstance").Invoke(null, null);
            MethodInfo pending = listener.GetMethod("IsLoadPending");
            for (DateTime limit = DateTime.Now.AddMinutes(1); (bool)pending.Invoke(instance, null) && DateTime.Now < limit;)
            {
                System.Windows.Forms.Application.DoEvents();
                System.Threading.Thread.Sleep(50);
            }
        }

        /// <summary>The IDE's services in the package's container, under each type the packages ask for.</summary>
        public static void OfferServices(object package, StandInDte dte, StandInShell shell)
        {
            var services = (IServiceContainer)package;
            var solution = new StandInVsSolution((StandInSolution)dte.Solution);
            // Only the managed package framework's container refuses a second service under the same GUID.
            var offered = package is Microsoft.VisualStudio.Shell.Package ? new HashSet<Guid>() : null;
            Offer(services, offered, typeof(SDTE), dte);
            Offer(services, offered, typeof(DTE), dte);
            Offer(services, offered, typeof(_DTE), dte);
            Offer(services, offered, typeof(DTE2), dte);
            Offer(services, offered, typeof(SVsShell), shell);
            Offer(services, offered, typeof(IVsShell), shell);
            Offer(services, offered, typeof(SVsSolution), solution);
            Offer(services, offered, typeof(IVsSolution), solution);
            Offer(services, offered, typeof(SVsTextManager), new StandInTextManager());
            var editors = new StandInUIShellOpenDocument(services);
            Offer(services, offered, typeof(SVsUIShellOpenDocument), editors);
            Offer(services, offered, typeof(SVsRegisterEditors), editors);
            object installDirectory;
            shell.GetProperty((int)__VSSPROPID.VSSPROPID_InstallDirectory, out installDirectory);
            Offer(services, offered, typeof(Microsoft.VisualStudio.ExtensionManager.SVsExtensionManager), new Microsoft.VisualStudio.ExtensionManager.StandInExtensionManager((string)installDirectory));
            shell.Loaded(package);
        }

        /// <summary>A managed-package-framework container keys its services by GUID (SDTE is also _DTE and DTE, SVsShell also
        /// IVsShell) and refuses a second one under the same GUID; there each GUID is offered once.</summary>
        private static void Offer(IServiceContainer services, ISet<Guid> offered, Type serviceType, object service)
        {
            if (offered == null || offered.Add(serviceType.GUID))
            {
                services.AddService(serviceType, service);
            }
        }

        /// <summary>Opens a file given as file[:line[:column]] and puts the caret there.</summary>
        public static void OpenAt(StandInDte dte, string caret)
        {
            string[] parts = caret.Split(':');
            int line = 1, column = 1, last = parts.Length;
            if (last > 2 && int.TryParse(parts[last - 1], out column) && int.TryParse(parts[last - 2], out line))
            {
                last -= 2;
            }
            else if (last > 1 && int.TryParse(parts[last - 1], out line))
            {
                column = 1;
                last -= 1;
            }
            else
            {
                line = 1;
                column = 1;
            }
            Document document = dte.Documents.Open(string.Join(":", parts, 0, last), "Auto", false);
            ((TextSelection)document.Selection).MoveToLineAndOffset(line, column, false);
        }

        /// <summary>
        /// Asks a command's status as a menu does, with room for the command's text (a menu item whose text changes
        /// is asked with an OLECMDTEXT buffer).
        /// </summary>
        public static OLECMDF QueryStatus(IOleCommandTarget target, Guid group, uint command, out int hr)
        {
            const int TextChars = 256;
            var status = new[] { new OLECMD { cmdID = command } };
            IntPtr text = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(OLECMDTEXT)) + TextChars * 2);
            try
            {
                Marshal.StructureToPtr(new OLECMDTEXT { cmdtextf = (uint)OLECMDTEXTF.OLECMDTEXTF_NAME, cwBuf = TextChars }, text, false);
                hr = target.QueryStatus(ref group, 1, status, text);
            }
            finally
            {
                Marshal.FreeHGlobal(text);
            }
            return (OLECMDF)status[0].cmdf;
        }

        /// <summary>Asks the command's status as a menu does and executes it when it is enabled.</summary>
        public static int Invoke(IOleCommandTarget target, Guid group, uint command)
        {
            int hr;
            OLECMDF flags = QueryStatus(target, group, command, out hr);
            Console.WriteLine("command {0}: status {1} ({2})", command, flags, hr);
            if (hr < 0 || (flags & OLECMDF.OLECMDF_ENABLED) == 0)
            {
                return 1;
            }
            hr = target.Exec(ref group, command, 0, IntPtr.Zero, IntPtr.Zero);
            Console.WriteLine("command {0}: executed ({1})", command, hr);
            return hr < 0 ? 1 : 0;
        }
    }
}
