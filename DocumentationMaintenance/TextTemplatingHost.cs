using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Microsoft.VisualStudio.TextTemplating;

namespace DocumentationMaintenance
{
    /// <summary>
    /// The host the T4 engine runs the rules' templates in: templates see the T4 engine, the
    /// rule engine and this package (TalreLio.GhostDoc.T4.Context) and run in the current
    /// AppDomain, so the context the comment builders fill is the one the template reads.
    /// </summary>
    public class TextTemplatingHost : ITextTemplatingEngineHost
    {
        public string TemplateFile { get; set; }

        public CompilerErrorCollection Errors { get; set; }

        IList<string> ITextTemplatingEngineHost.StandardAssemblyReferences
        {
            get
            {
                return new string[]
                {
                    typeof(Uri).Assembly.Location,
                    typeof(TextTransformation).Assembly.Location,
                    typeof(TalreLio.GhostDoc.Rule).Assembly.Location,
                    typeof(TextTemplatingHost).Assembly.Location,
                };
            }
        }

        IList<string> ITextTemplatingEngineHost.StandardImports
        {
            get { return new string[] { "System", "TalreLio.GhostDoc", "TalreLio.GhostDoc.T4" }; }
        }

        bool ITextTemplatingEngineHost.LoadIncludeText(string requestFileName, out string content, out string location)
        {
            content = string.Empty;
            location = ResolvePath(requestFileName);
            if (!File.Exists(location))
            {
                return false;
            }
            content = File.ReadAllText(location);
            return true;
        }

        object ITextTemplatingEngineHost.GetHostOption(string optionName)
        {
            // Compiled templates stay loaded in the current AppDomain.
            return optionName == "CacheAssemblies" ? true : null;
        }

        string ITextTemplatingEngineHost.ResolveAssemblyReference(string assemblyReference)
        {
            string path = ResolvePath(assemblyReference);
            return File.Exists(path) ? path : assemblyReference;
        }

        Type ITextTemplatingEngineHost.ResolveDirectiveProcessor(string processorName)
        {
            throw new ArgumentException("Directive processor not found: " + processorName);
        }

        public string ResolvePath(string path)
        {
            // A relative path is looked up beside the template file first.
            if (!File.Exists(path) && !Path.IsPathRooted(path) && !string.IsNullOrEmpty(TemplateFile))
            {
                string local = Path.Combine(Path.GetDirectoryName(TemplateFile), path);
                if (File.Exists(local))
                {
                    return local;
                }
            }
            return path;
        }

        string ITextTemplatingEngineHost.ResolveParameterValue(string directiveId, string processorName, string parameterName)
        {
            return string.Empty;
        }

        void ITextTemplatingEngineHost.SetFileExtension(string extension)
        {
        }

        void ITextTemplatingEngineHost.SetOutputEncoding(Encoding encoding, bool fromOutputDirective)
        {
        }

        void ITextTemplatingEngineHost.LogErrors(CompilerErrorCollection errors)
        {
            Errors = errors;
        }

        AppDomain ITextTemplatingEngineHost.ProvideTemplatingAppDomain(string content)
        {
            return AppDomain.CurrentDomain;
        }
    }
}
