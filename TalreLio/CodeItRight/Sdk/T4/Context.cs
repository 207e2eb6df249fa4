/*
 * Holds the state of one template run in static fields, which T4 templates read through the
 * properties and helper methods. Initialize calls Clear first, then fills the fields from a
 * Hashtable of named parameters, so each run starts from defaults. Most helpers fetch
 * IGhostDocService from ServiceManager on every call and pass it the stored rule arguments, rule
 * and configuration. Those are only set when Initialize receives a code element, so the helpers
 * presume such a run. The state is static and shared by every caller in the process.
 */
using System;
using System.Collections;
using System.Text;
using System.Collections.Generic;
using System.IO;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.Core.Services;

namespace TalreLio.CodeItRight.Sdk.T4
{
	public static class Context
	{
		/// <summary>
		/// These strings start as String.Empty, but Initialize assigns them with "as string", so a
		/// missing or non-string parameter leaves them null.
		/// </summary>
		private static string _solutionName = String.Empty;
		private static string _projectName = String.Empty;
		private static string _assemblyName = String.Empty;
		private static string _destinationFilePath = String.Empty;
		private static CodeElement _codeElement = null;
		private static string _fileHeaderCopyrightText = String.Empty;
		private static string _fileHeaderFileAttributeValue = String.Empty;
		private static string _fileHeaderCompanyAttributeValue = String.Empty;
		private static string _fileHeaderSummaryText = String.Empty;
		
		/// <summary>
		/// Opaque objects produced by IGhostDocService during Initialize and handed back to it
		/// unchanged by the helpers; Context never inspects them.
		/// </summary>
		private static object _ruleArgs = null;
		private static object _rule = null;
		private static object _ruleConfiguration = null;
		
		private static bool _isFileHeader = false;
		private static bool _fileHeaderHasCopyright = false;
		private static bool _fileHeaderHasFileAttribute = false;
		private static bool _fileHeaderHasCompanyAttribute = false;
		private static bool _fileHeaderHasSummary = false;
		
		/// <summary>
		/// Set together with _exceptionsDictionary by GetRuleArgsExceptions; only its count is read
		/// here, by HasExceptions.
		/// </summary>
		private static Dictionary<string, string> _exceptions = null;
		
		private static Dictionary<string, ICollection<string>> _exceptionsDictionary = null;
		
		public static CodeElement CurrentCodeElement
		{
			// Non-null after Initialize, which falls back to an empty CodeElement, but null after
			// Clear alone.
			get { return _codeElement; }
		}

		public static object RuleArgs
		{
			get { return _ruleArgs; }
		}
		
		public static string AssemblyName
		{
			get { return _assemblyName; }
		}
		
		public static string DestinationFile
		{
			get { return _destinationFilePath; }
		}
		
		public static DateTime DestinationFileCreationDateTime
		{
			get 
			{
				// File.Exists is false for a null or empty path, so an uninitialized context
				// yields DateTime.MinValue rather than throwing.
				if (File.Exists(_destinationFilePath))
					return File.GetCreationTime(_destinationFilePath);
				
				return DateTime.MinValue;
			}	
		}
		
		public static DateTime DestinationFileModificationDateTime
		{
			get 
			{
				if (File.Exists(_destinationFilePath))
					return File.GetLastWriteTime(_destinationFilePath);
				
				return DateTime.MinValue;
			}	
		}

		public static string SolutionName
		{
			get { return _solutionName; }
		}
		
		public static string ProjectName
		{
			get { return _projectName; }
		}
		
		public static Dictionary<string, ICollection<string>> ExceptionDictionary
		{
			get { return _exceptionsDictionary; }
		}
		
		public static bool HasExistingTagText(string tag)
		{
			// Passes -1 as the index unchanged; how it is read is up to the service.
			return HasExistingTagText(tag, -1);
		}
		
		public static bool HasExistingTagText(string tag, int index)
		{
			IGhostDocService service = (IGhostDocService) ServiceManager.Services.GetService(typeof (IGhostDocService));
			
			string text = service.GetExistingTagText(_codeElement, tag, index, _ruleArgs);
			
			// Both a null and an empty result count as no existing text.
			return (text != null && text.Length > 0);
		}
		
		public static string GetExistingTagText(string tag)
		{
			return GetExistingTagText(tag, -1);
		}

		public static string GetExistingTagText(string tag, int index)
		{
			IGhostDocService service = (IGhostDocService) ServiceManager.Services.GetService(typeof (IGhostDocService));
			
			return service.GetExistingTagText(_codeElement, tag, index, _ruleArgs);
		}
		
		public static string GetExistingExceptionTagText(string exceptionType)
		{
			IGhostDocService service = (IGhostDocService) ServiceManager.Services.GetService(typeof (IGhostDocService));
			
			return service.GetExistingExceptionTagText(_ruleArgs, exceptionType);
		}
		
		/// <summary>
		/// One argument is returned as is; zero or several are joined with "or" on its own line and
		/// wrapped in newlines. For {"a","b"} the result is NewLine, "a", NewLine, "or", NewLine,
		/// "b", NewLine.
		/// </summary>
		public static string GetExceptionTagText(ICollection<string> exceptionArguments)
		{
			StringBuilder sb = new StringBuilder();
			
			if (exceptionArguments != null)
			{
				if (exceptionArguments.Count == 1)
				{
					foreach (string exceptionArgument in exceptionArguments)
					{
						sb.Append(exceptionArgument);
						// ICollection has no indexer, so the loop reads the single element and
						// stops.
						break;
					}
				}
				else
				{
					StringBuilder sbOr = new StringBuilder();
					
					foreach (string exceptionArgument in exceptionArguments)
					{
						if (sbOr.Length > 0)
						{
							sbOr.Append(Environment.NewLine);
							sbOr.Append("or");
							sbOr.Append(Environment.NewLine);
						}

						sbOr.Append(exceptionArgument);
					}
					
					sb.Append(Environment.NewLine);
					sb.Append(sbOr.ToString());
					sb.Append(Environment.NewLine);
				}
			}
			
			// Null, empty and whitespace-only input all end here; an empty collection produces
			// just two newlines, which trim to nothing, so the default sentence is returned.
			if (sb.ToString().Trim().Length == 0)
				return "The exception.";
			
			return sb.ToString();
		}
		
		public static string GetNonGeneratedExceptionTags()
		{
			IGhostDocService service = (IGhostDocService) ServiceManager.Services.GetService(typeof (IGhostDocService));
			
			return service.GetNonGeneratedExceptionTags(_ruleArgs);
		}
		
		public static bool HasExceptions
		{
			get { return (_exceptions != null && _exceptions.Count > 0); }
		}
		
		/// <summary>
		/// Linear search with case-sensitive equality; the first matching name wins, and no match
		/// or a null array gives an empty string.
		/// </summary>
		public static string GetGlobalProperty(string propertyName)
		{
			IPropertyService service = (IPropertyService) ServiceManager.Services.GetService(typeof (IPropertyService));
		
			GlobalProperty[] properties = service.GetGlobalProperties();
		
			if (properties != null)
			{
				int n = properties.Length;
				for (int i = 0; i < n; i++)
				{
					GlobalProperty prop = properties[i];
					if (prop.Name == propertyName)
						return prop.Value;
				}
			}
			
			return string.Empty;
		}
		
		public static string ExecMacro(string macroName)
		{
			IGhostDocService service = (IGhostDocService) ServiceManager.Services.GetService(typeof (IGhostDocService));
			
			// Reads _codeElement.Name, so it needs Initialize to have run; after Clear alone the
			// element is null and this throws.
			return service.ExecMacro(macroName,
				                     _ruleConfiguration,
			    				     _rule,
			    				     _ruleArgs,
			    				     _codeElement.Name);
		}
		
		public static string ExecMacro(string name, string macroName)
		{
			return ExecMacro(name, macroName, null);
		}
		
		/// <summary>
		/// Like the single-name overload, but passes a display name and an optional parameter
		/// through to the service.
		/// </summary>
		public static string ExecMacro(string name, string macroName, string parameter)
		{
			IGhostDocService service = (IGhostDocService) ServiceManager.Services.GetService(typeof (IGhostDocService));
			
			return service.ExecMacro(name,
				                     macroName,
									 parameter,
				                     _ruleConfiguration,
			    				     _rule,
			    				     _ruleArgs,
			    				     _codeElement.Name);
		}
		
		public static string GetNonGeneratedTags()
		{
			IGhostDocService service = (IGhostDocService) ServiceManager.Services.GetService(typeof (IGhostDocService));
			
			return service.GetNonGeneratedTags(_rule, _ruleArgs);
		}
		
		/// <summary>
		/// Names must match exactly; any other name gives false.
		/// </summary>
		public static bool GetFileHeaderProperty(string propertyName)
		{
			switch (propertyName)
			{
				case "FileHeaderHasCopyright":
					return _fileHeaderHasCopyright;

				case "FileHeaderHasFileAttribute":
					return _fileHeaderHasFileAttribute;
				
				case "FileHeaderHasCompanyAttribute":
					return _fileHeaderHasCompanyAttribute;
				
				case "FileHeaderHasSummary":
					return _fileHeaderHasSummary;
			}

			return false;
		}
		
		/// <summary>
		/// Names must match exactly; any other name gives an empty string.
		/// </summary>
		public static string GetFileHeaderPropertyValue(string propertyName)
		{
			switch (propertyName)
			{
				case "FileHeaderCopyrightText":
					return _fileHeaderCopyrightText;

				case "FileHeaderFileAttributeValue":
					return _fileHeaderFileAttributeValue;
				
				case "FileHeaderCompanyAttributeValue":
					return _fileHeaderCompanyAttributeValue;
				
				case "FileHeaderSummaryText":
					return _fileHeaderSummaryText;
			}

			return string.Empty;
		}
		
		public static bool IsFileHeader
		{
			get { return _isFileHeader; }
		}
		
		/// <summary>
		/// Restores every field to its default, leaving _codeElement null until the next
		/// Initialize.
		/// </summary>
		public static void Clear()
		{
			_codeElement = null;
			
			_solutionName = String.Empty;
			_projectName = String.Empty;
			
			_assemblyName = String.Empty;
			
			_destinationFilePath = String.Empty;
		
			_ruleArgs = null;
			_rule = null;
			_ruleConfiguration = null;
			
			_exceptions = null;
			
			_exceptionsDictionary = null;
			
			_isFileHeader = false;
			_fileHeaderHasCopyright = false;
			_fileHeaderCopyrightText = string.Empty;
			_fileHeaderHasFileAttribute = false;
			_fileHeaderFileAttributeValue = string.Empty;
			_fileHeaderHasCompanyAttribute = false;
			_fileHeaderCompanyAttributeValue = string.Empty;
			_fileHeaderHasSummary = false;
			_fileHeaderSummaryText = string.Empty;
		}
		
		public static void Initialize(Hashtable parameters)
		{
			// Clearing first stops values from an earlier run surviving when this run's parameters
			// omit a key.
			Clear();
			
			if (parameters != null)
			{
				// prepare CodeElement
				ICodeElementInfo codeElement = parameters["CodeElement"] as ICodeElementInfo;
				
				if (codeElement != null)
				{
					// Wraps the incoming element; anything under "CodeElement" that is not an
					// ICodeElementInfo is ignored here.
					_codeElement = new CodeElement(codeElement);
				}
				
				// initialize variables
				_assemblyName = parameters["AssemblyName"] as string;
				
				_solutionName = parameters["SolutionName"] as string;
				_projectName = parameters["ProjectName"] as string;	
			
				_destinationFilePath = parameters["DestinationFilePath"] as string;
			
				// get rule arguments
				object code = null;
				
				if (codeElement != null)
				{
					// A type is tried before a member; if it is neither, code stays null and the
					// service still receives null as the element.
					ITypeInfo type = codeElement as ITypeInfo;
					if (type != null)
					{
						code = CodeElementFactory.GetType(type);
					}
					else
					{
						IMemberInfo member = codeElement as IMemberInfo;
						if (member != null)
						{
							code = CodeElementFactory.GetMember(member);
						}
					}
			
					string existingXmlComments = parameters["ExistingXmlComments"] as string;
				
					// get rule arguments
					IGhostDocService ghostDocService = (IGhostDocService) ServiceManager.Services.GetService(typeof (IGhostDocService));
				
					// Rule arguments must come first, because the rule and the exception lists are
					// derived from them.
					_ruleArgs = ghostDocService.GetRuleArgs(code, existingXmlComments);
			
					// get doc rule
					_rule = ghostDocService.GetRule(_ruleArgs);

					// get rule configuration
					_ruleConfiguration = ghostDocService.GetRuleConfiguration();

					// get exceptions
					_exceptions = ghostDocService.GetRuleArgsExceptions(_ruleArgs, out _exceptionsDictionary);
				}
			
				// Tests the raw parameter, so it runs whether or not the element passed the
				// ICodeElementInfo cast above.
				if (parameters["CodeElement"] is IProjectFileInfo)
				{
					_isFileHeader = true;
					
					// Each flag must be present and its ToString must be "True" or "False" in any
					// case, or ToString or Boolean.Parse throws and Initialize stops partway.
					_fileHeaderHasCopyright = Boolean.Parse(parameters["FileHeaderHasCopyright"].ToString());
					_fileHeaderCopyrightText = parameters["FileHeaderCopyrightText"] as string;
					
					_fileHeaderHasFileAttribute = Boolean.Parse(parameters["FileHeaderHasFileAttribute"].ToString());
					_fileHeaderFileAttributeValue = parameters["FileHeaderFileAttributeValue"] as string;
					
					_fileHeaderHasCompanyAttribute = Boolean.Parse(parameters["FileHeaderHasCompanyAttribute"].ToString());
					_fileHeaderCompanyAttributeValue = parameters["FileHeaderCompanyAttributeValue"] as string;
					
					_fileHeaderHasSummary = Boolean.Parse(parameters["FileHeaderHasSummary"].ToString());
					_fileHeaderSummaryText = parameters["FileHeaderSummaryText"] as string;
				}
			}
			
			// Guarantees a non-null element even with null parameters, as ValidateTemplate passes,
			// so CurrentCodeElement can be used without checks.
			if (_codeElement == null)
			{
				_codeElement = new CodeElement();
			}
		}
	}
}
