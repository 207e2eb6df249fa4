/*
 * Loads the text templating engine and a host object for it through reflection, so the program can
 * run templates against whichever TextTemplating assembly version is present. EnsureHostLoaded
 * builds the host and binds delegates to its TemplateFile and Errors properties, and
 * EnsureEngineLoaded then creates the engine and binds its ProcessTemplate method. The host must
 * be loaded before the engine, because the host's runtime type is part of the ProcessTemplate
 * signature being looked up. All state is static and shared, so SetTemplateFile, ProcessTemplate,
 * GetErrors and RaiseErrors act on the single current host and engine.
 */
using System.Linq;
namespace DocumentationMaintenance
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq.Expressions;
    using System.Reflection;
    using Microsoft.VisualStudio.TextTemplating;
    using TalreLio.Core;
    using TalreLio.Core.ExceptionHandling;

    /// <summary>
    /// Every member is static and the constructor does nothing, so any instance shares the one host
    /// and engine held in the fields below.
    /// </summary>
    internal class EngineBridge
    {
        /// <summary>
        /// Last path passed to SetTemplateFile, kept so FindTextTemplatingAssembly can reapply it
        /// to a host it rebuilds.
        /// </summary>
        private static string templateFile;
        private static System.Object host;
        private static System.Object engine;
        private static System.Type hostType;
        private static System.Reflection.MethodInfo processTemplateMethod;
        /// <summary>
        /// Typed at runtime from ProcessTemplate's signature, so it can only be called through
        /// DynamicInvoke.
        /// </summary>
        private static System.Delegate processTemplateDelegate;
        /// <summary>
        /// These three delegates are bound to the host instance that existed when they were created
        /// and must be rebuilt whenever the host is replaced.
        /// </summary>
        private static System.Action<System.String> setTemplateFile;
        private static System.Func<System.CodeDom.Compiler.CompilerErrorCollection> getErrors;
        private static System.Action<System.CodeDom.Compiler.CompilerErrorCollection> setErrors;

        public EngineBridge()
        {
        }

        /// <summary>
        /// Returns at once if a host already exists, so repeated calls keep the same host and its
        /// state.
        /// </summary>
        internal static void EnsureHostLoaded()
        {
            if (EngineBridge.host != null)
                return;
            Assembly assembly = EngineBridge.LoadTextTemplatingInterfaces();
            EngineBridge.hostType = new EngineHostFactory().CreateEngineHostType(assembly.GetType("Microsoft.VisualStudio.TextTemplating.ITextTemplatingEngineHost"));
            EngineBridge.host = Activator.CreateInstance(EngineBridge.hostType);
            // The host type needs a public string TemplateFile property with a public setter;
            // without one, GetSetMethod yields null and CreateDelegate fails.
            MethodInfo setProc = EngineBridge.hostType.GetProperty("TemplateFile", BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty, (Binder) null, typeof (string), Type.EmptyTypes, (ParameterModifier[]) null).GetSetMethod();
            EngineBridge.setTemplateFile = (Action<string>) Delegate.CreateDelegate(typeof (Action<string>), EngineBridge.host, setProc);
            // Errors needs both a public getter and a public setter, since one delegate is bound
            // to each.
            PropertyInfo getProc = EngineBridge.hostType.GetProperty("Errors", BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty, (Binder) null, typeof (CompilerErrorCollection), Type.EmptyTypes, (ParameterModifier[]) null);
            EngineBridge.getErrors = (Func<CompilerErrorCollection>) Delegate.CreateDelegate(typeof (Func<CompilerErrorCollection>), EngineBridge.host, getProc.GetGetMethod());
            EngineBridge.setErrors = (Action<CompilerErrorCollection>) Delegate.CreateDelegate(typeof (Action<CompilerErrorCollection>), EngineBridge.host, getProc.GetSetMethod());
        }

        /// <summary>
        /// Same binding as EnsureHostLoaded, but unconditional and from a caller-supplied assembly;
        /// it replaces any existing host and does not carry over the template path.
        /// </summary>
        internal static void LoadHostFromAssembly(Assembly assembly)
        {
            EngineBridge.hostType = new EngineHostFactory().CreateEngineHostType(assembly.GetType("Microsoft.VisualStudio.TextTemplating.ITextTemplatingEngineHost"));
            EngineBridge.host = Activator.CreateInstance(EngineBridge.hostType);
            MethodInfo setProc = EngineBridge.hostType.GetProperty("TemplateFile", BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty, (Binder) null, typeof (string), Type.EmptyTypes, (ParameterModifier[]) null).GetSetMethod();
            EngineBridge.setTemplateFile = (Action<string>) Delegate.CreateDelegate(typeof (Action<string>), EngineBridge.host, setProc);
            PropertyInfo getProc = EngineBridge.hostType.GetProperty("Errors", BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty, (Binder) null, typeof (CompilerErrorCollection), Type.EmptyTypes, (ParameterModifier[]) null);
            EngineBridge.getErrors = (Func<CompilerErrorCollection>) Delegate.CreateDelegate(typeof (Func<CompilerErrorCollection>), EngineBridge.host, getProc.GetGetMethod());
            EngineBridge.setErrors = (Action<CompilerErrorCollection>) Delegate.CreateDelegate(typeof (Action<CompilerErrorCollection>), EngineBridge.host, getProc.GetSetMethod());
        }

        /// <summary>
        /// Relies on hostType already being set by EnsureHostLoaded.
        /// </summary>
        internal static void EnsureEngineLoaded()
        {
            if (EngineBridge.engine != null)
                return;
            // If this lookup falls through to FindTextTemplatingAssembly's last resort, hostType
            // is replaced before the GetMethod call below, so the lookup uses the rebuilt host's
            // type.
            Type type1 = EngineBridge.GetTextTemplatingAssembly(Constants.Version).GetType("Microsoft.VisualStudio.TextTemplating.Engine", false, false);
            EngineBridge.engine = Activator.CreateInstance(type1);
            EngineBridge.processTemplateMethod = type1.GetMethod("ProcessTemplate", BindingFlags.Instance | BindingFlags.Public, null, new Type[2]
            {
        typeof (string),
        EngineBridge.hostType
            }, null);
            // The delegate type is built from parameter types plus return type; for (string,
            // hostType) returning string this gives a Func taking string and the host type and
            // returning string.
            List<Type> list = Enumerable.ToList<Type>(Enumerable.Select<ParameterInfo, Type>((IEnumerable<ParameterInfo>) EngineBridge.processTemplateMethod.GetParameters(), (Func<ParameterInfo, Type>) (p => p.ParameterType)));
            list.Add(EngineBridge.processTemplateMethod.ReturnType);
            // The final true makes a signature mismatch throw here rather than return null.
            EngineBridge.processTemplateDelegate = Delegate.CreateDelegate(Expression.GetDelegateType(list.ToArray()), (object) EngineBridge.engine, (MethodInfo) EngineBridge.processTemplateMethod, true);
        }

        /// <summary>
        /// The path is stored before the host setter runs, so a later host rebuild can reapply it.
        /// </summary>
        internal static void SetTemplateFile(string path)
        {
            EngineBridge.templateFile = path;
            EngineBridge.setTemplateFile(path);
        }

        /// <summary>
        /// Passes the collection to the Errors setter of the current host.
        /// </summary>
        internal static void RaiseErrors(CompilerErrorCollection errors)
        {
            EngineBridge.setErrors(errors);
        }

        /// <summary>
        /// Both EnsureHostLoaded and EnsureEngineLoaded must have run; arguments follow the bound
        /// signature (template text, then host), and a non-string result becomes null through the
        /// "as" cast.
        /// </summary>
        internal static string ProcessTemplate(string text)
        {
            return EngineBridge.processTemplateDelegate.DynamicInvoke(new object[2]
            {
        text,
        EngineBridge.host
            }) as string;
        }

        internal static CompilerErrorCollection GetErrors()
        {
            return EngineBridge.getErrors();
        }

        /// <summary>
        /// A failed load of the 10.0 interfaces assembly is swallowed, and the assembly holding
        /// TextTransformation, referenced at compile time, is used instead.
        /// </summary>
        private static Assembly LoadTextTemplatingInterfaces()
        {
            Assembly textTemplating = null;
            try
            {
                textTemplating = Assembly.Load("Microsoft.VisualStudio.TextTemplating.Interfaces.10.0, Version=10.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");
            }
            catch (Exception)
            {
            }
            if (textTemplating == null)
                textTemplating = typeof (TextTransformation).Assembly;
            // When the assembly is null, the concatenation produces just "Loaded: ".
            UnhandledExceptionManager.LogHandler("Loaded: " + (textTemplating != null ? textTemplating.ToString() : null));
            return textTemplating;
        }

        /// <summary>
        /// Marked as non-user code, so the debugger steps over it and its caught load exceptions.
        /// </summary>
        [DebuggerNonUserCode]
        internal static Assembly GetTextTemplatingAssembly(string version)
        {
            UnhandledExceptionManager.LogHandler("GetTextTemplating: " + version);
            Assembly assembly = null;
            if (version == "16.0")
            {
                try
                {
                    assembly = Assembly.Load("Microsoft.VisualStudio.TextTemplating, Version=17.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");
                }
                catch (Exception)
                {
                    UnhandledExceptionManager.LogHandler("Cannot load Microsoft.VisualStudio.TextTemplating, Version=17.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");
                }
                if (assembly == null)
                {
                    try
                    {
                        assembly = Assembly.Load("Microsoft.VisualStudio.TextTemplating.15.0, Version=15.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            else if (version == "15.0")
            {
                try
                {
                    assembly = Assembly.Load("Microsoft.VisualStudio.TextTemplating.15.0, Version=15.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");
                }
                catch (Exception)
                {
                }
            }
            else if (version == "14.0")
            {
                try
                {
                    assembly = Assembly.Load("Microsoft.VisualStudio.TextTemplating.14.0, Version=14.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");
                }
                catch (Exception)
                {
                }
            }
            else if (version == "12.0")
            {
                try
                {
                    assembly = Assembly.Load("Microsoft.VisualStudio.TextTemplating.12.0, Version=12.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");
                }
                catch (Exception)
                {
                }
            }
            else if (version == "10.0")
            {
                try
                {
                    assembly = Assembly.Load("Microsoft.VisualStudio.TextTemplating.10.0, Version=10.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");
                }
                catch (Exception)
                {
                }
            }
            // An unmatched version string or a failed load both lead to a full probe; for example,
            // "14.0" with the 14.0 assembly missing probes from 17.0 downward and may return a
            // newer assembly than was asked for.
            if (assembly == null)
                assembly = EngineBridge.FindTextTemplatingAssembly();
            return assembly;
        }

        /// <summary>
        /// Tries the known assembly names from newest to oldest and keeps the first that loads.
        /// </summary>
        private static Assembly FindTextTemplatingAssembly()
        {
            Assembly textTemplating = null;
            try
            {
                textTemplating = Assembly.Load("Microsoft.VisualStudio.TextTemplating, Version=17.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");
            }
            catch (Exception)
            {
            }
            if (textTemplating == null)
            {
                try
                {
                    textTemplating = Assembly.Load("Microsoft.VisualStudio.TextTemplating.15.0, Version=15.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");
                }
                catch (Exception)
                {
                }
            }
            if (textTemplating == null)
            {
                try
                {
                    textTemplating = Assembly.Load("Microsoft.VisualStudio.TextTemplating.14.0, Version=14.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");
                }
                catch (Exception)
                {
                }
            }
            if (textTemplating == null)
            {
                try
                {
                    textTemplating = Assembly.Load("Microsoft.VisualStudio.TextTemplating.12.0, Version=12.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");
                }
                catch (Exception)
                {
                }
            }
            if (textTemplating == null)
            {
                try
                {
                    textTemplating = Assembly.Load("Microsoft.VisualStudio.TextTemplating.10.0, Version=10.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");
                }
                catch (Exception)
                {
                }
            }
            // As a last resort, the compile-time TextTransformation assembly is used, and a new
            // host is built from it.
            if (textTemplating == null)
            {
                textTemplating = typeof (TextTransformation).Assembly;
                if (textTemplating != null)
                {
                    EngineBridge.LoadHostFromAssembly(textTemplating);
                    // The new host lacks the earlier path, so the stored templateFile is set on it
                    // again.
                    EngineBridge.SetTemplateFile(EngineBridge.templateFile);
                }
            }
            // The log message is written for whichever assembly was chosen, including the
            // last-resort one.
            UnhandledExceptionManager.LogHandler("Loaded: " + (textTemplating != null ? textTemplating.ToString() : null));
            return textTemplating;
        }
    }
}
