/*
 * Replaces the text of a method's parameter list in an open document with the text that the
 * current ambience produces for a new parameter collection. ProcessCommand converts the collection
 * to source text, asks GetParametersRegion for the span that the existing parameters occupy,
 * overwrites that span and records an output line pointing at its start.
 */
using System;

using EnvDTE;
using EnvDTE80;

using TalreLio.CodeItRight.Sdk.Core;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace TalreLio.CodeItRight.Sdk.Commands
{
	/// <summary>
	/// Save "Change parameters list" command worker.
	/// </summary>
	internal class SaveChangeParametersListCommand : SaveSingleFileAbstractCommand
	{
		private IMethod _method;
		private ParameterCollection _parameters;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="method">Method to change parameters.</param>
		/// <param name="parameters">Updated parameters list.</param>
		public SaveChangeParametersListCommand(IMethod method, ParameterCollection parameters)
		{
			this._projectFile = method.ProjectFile;
			this._method = method;
			this._parameters = parameters;

			this._startOutputMessage = "\n" +
				"  ------ Change parameters list operation started: ------\n\n";
			this._succeedOutputMessage = "\n" +
				"  ---------------------- Done ----------------------\n" +
				"  Change parameters list operation was done successfully.\n";
			this._failedOutputMessage = "\n" +
				"  ---------------------- Done ----------------------\n" +
				"  Change parameters list operation failed\n\n";
		}

		/// <summary>
		/// We proces here the change parameters list operation.
		/// </summary>
		/// <param name="textDocument">Opened document.</param>
		/// <param name="documentWasChanged">Document changed flag.</param>
		internal protected override void ProcessCommand(TextDocument textDocument, ref bool documentWasChanged)
		{
			// The ambience is chosen for this project file, so the generated text follows that
			// file's language.
			IAmbience ambience = AmbienceService.CurrentAmbience(this._projectFile);
			string parameterList = ambience.Convert(this._parameters);
			// An empty conversion result leaves the document unchanged and adds no output line.
			if(parameterList != null && parameterList.Length > 0)
			{
				IRegion regionToReplace = GetParametersRegion(this._method);
				// Coordinates are read before replacement so the output line reports where the old
				// list began.
				int startLine = regionToReplace.StartLine;
				int startColumn = regionToReplace.StartColumn;
				int endLine = regionToReplace.EndLine;
				int endColumn = regionToReplace.EndColumn;

				SaveDocumentIDEHelperDecoratorProxy.ReplaceTextInRegion(textDocument, parameterList, startLine, startColumn, endLine, endColumn, ref documentWasChanged);
				this._outputStrings.Add(OutputViewService.PrepareOutputText("  Changing parameters list ...\n", this._projectFile.FullName, startLine, startColumn));
			}
		}

		/// <summary>
		/// Spans from the start of the first parameter to the end of the last; a first parameter at
		/// 10:20 and a last one ending at 11:15 give 10:20 to 11:15. A method with no parameters
		/// uses its ParameterRegion directly.
		/// </summary>
		private static IRegion GetParametersRegion(IMethod method)
		{
			ParameterCollection parameters = method.Parameters;
			if(parameters == null || parameters.Count == 0)
				return method.ParameterRegion;
			IRegion parametersRegion = null;
			parametersRegion = parameters[0].Region.Clone();
			parametersRegion.EndLine = parameters[parameters.Count-1].Region.EndLine;
			parametersRegion.EndColumn = parameters[parameters.Count-1].Region.EndColumn;
			return parametersRegion;
		}

		/// <summary>
		/// Releases the managed resources.
		/// </summary>
		/// <param name="disposing">Dispose flag.</param>
		protected override void Dispose(bool disposing)
		{
			// Only explicit disposal clears the method and parameter references, after the base
			// has been disposed.
			if(disposing)
			{
				base.Dispose(disposing);
				this._method = null;
				this._parameters = null;
			}
		}
	}
}
