using System;
using System.Collections.Generic;
using System.Text;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.IO;
using Microsoft.VisualStudio.TextTemplating;

using TalreLio.CodeItRight.Sdk.Core;

namespace TalreLio.CodeItRight.Sdk.T4
{
	/// <summary>
	/// CodeItRight's implementation of the T4 template engine host.
	/// </summary>
	public class T4EngineHost : ITextTemplatingEngineHost
	{
		private string _templateFileValue;
		private CompilerErrorCollection _errorsValue;

		/// <summary>
		/// A collection of errors that are reported by the T4 template engine.
		/// </summary>
		public CompilerErrorCollection Errors
		{
			get
			{
				return _errorsValue;
			}
		}
		
		/// <summary>
		/// The path of the file with .TT extension that is currently being processed.
		/// </summary>
		public String TemplateFile
		{
			get
			{
				return _templateFileValue;
			}
			set
			{
				_templateFileValue = value;
			}
		}

		/// <summary>
		/// Every template compiles against these assemblies, which lets it reach its base class
		/// (the engine's own assembly), Context and the core types without an assembly directive.
		/// </summary>
		IList<string> ITextTemplatingEngineHost.StandardAssemblyReferences
		{
			get 
			{
				return new string[] { 
									typeof(System.Uri).Assembly.Location,
									typeof(TextTransformation).Assembly.Location,
									typeof(Constants).Assembly.Location,
									typeof(Context).Assembly.Location,
									};
			}
		}

		IList<string> ITextTemplatingEngineHost.StandardImports
		{
			get
			{
				return new string[] { 
									"System", 
									"TalreLio.CodeItRight.Sdk.Core.Reflection", 
									"TalreLio.CodeItRight.Sdk", 
									"TalreLio.CodeItRight.Sdk.T4",
									"TalreLio.CodeItRight.Sdk.Utils" };
			}
		}

		/// <summary>
		/// A path that exists as given, relative to the working directory, wins; otherwise a
		/// relative name is tried beside the template file.
		/// </summary>
		bool ITextTemplatingEngineHost.LoadIncludeText(string requestFileName, out string content, out string location)
		{
			content = String.Empty;
			location = String.Empty;
			
			if (File.Exists(requestFileName))
			{
				content = System.IO.File.ReadAllText(requestFileName);
				return true;
			}
			
			// Path.GetDirectoryName needs TemplateFile to be set before the engine asks for
			// includes.
			string path = Path.Combine(Path.GetDirectoryName(TemplateFile), requestFileName);
			if (!Path.IsPathRooted(requestFileName) && File.Exists(path))
			{
				content = System.IO.File.ReadAllText(path);
				return true;
			}

			return false;
		}

		object ITextTemplatingEngineHost.GetHostOption(string optionName)
		{
			object returnObject = null;
			
			switch (optionName)
			{
				// Cached assemblies stay loaded in the current AppDomain, because
				// ProvideTemplatingAppDomain returns that domain.
				case "CacheAssemblies":
					returnObject = true;
					break;

				default:
					returnObject = null;
					break;
			}
			
			return returnObject;
		}

		string ITextTemplatingEngineHost.ResolveAssemblyReference(string assemblyReference)
		{
			if (File.Exists(assemblyReference))
				return assemblyReference;
			
			string path = Path.Combine(Path.GetDirectoryName(_templateFileValue), assemblyReference);
			if (File.Exists(path))
				return path;
			
			// An empty string means the reference is unresolved.
			return String.Empty;
		}

		Type ITextTemplatingEngineHost.ResolveDirectiveProcessor(string processorName)
		{
			// No custom directive processors are supported; any processor directive fails the run.
			throw new Exception("Directive Processor not found");
		}

		string ITextTemplatingEngineHost.ResolvePath(string fileName)
		{
			if (fileName == null)
			{
				throw new ArgumentNullException("the file name cannot be null");
			}

			if (File.Exists(fileName))
			{
				return fileName;
			}
			
			// may be the full path has not been specified -
			// in this case assume it is in the same folder as 
			// the template file
			
			string path = Path.Combine(Path.GetDirectoryName(TemplateFile), fileName);
			
			if (File.Exists(path))
			{
				return path;
			}

			// file does not exists
			return fileName;
		}

		string ITextTemplatingEngineHost.ResolveParameterValue(string directiveId, string processorName, string parameterName)
		{
			if (directiveId == null)
			{
				throw new ArgumentNullException("the directiveId cannot be null");
			}
			
			if (processorName == null)
			{
				throw new ArgumentNullException("the processorName cannot be null");
			}
			
			if (parameterName == null)
			{
				throw new ArgumentNullException("the parameterName cannot be null");
			}

			// Templates get no parameter values from this host.
			return String.Empty;
		}

		void ITextTemplatingEngineHost.SetFileExtension(string extension)
		{
			// CodeItRight: we don't care :-)
		}

		void ITextTemplatingEngineHost.SetOutputEncoding(System.Text.Encoding encoding, bool fromOutputDirective)
		{
			// CodeItRight: we don't care :-)
		}

		void ITextTemplatingEngineHost.LogErrors(CompilerErrorCollection errors)
		{
			// Replaces rather than appends; Errors holds only the latest batch and is null until
			// the engine logs.
			_errorsValue = errors;
		}

		/// <summary>
		/// Gets the System.AppDomain that the generated code 
		/// will use when it executes and processes the host's request.
		/// </summary>
		/// <param name="content">
		/// The content of the generated class. The host can optionally use 
		/// this to extract information from the generated code that it uses 
		/// to provide a domain that is customized to the template’s needs.
		/// </param>
		/// <returns>The System.AppDomain that the generated code will use.</returns>
		public AppDomain ProvideTemplatingAppDomain(String content)
		{
			return AppDomain.CurrentDomain;
		}
	}
}
