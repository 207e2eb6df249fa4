/*
 * Replaces the written underlying type of an enumeration in one document. The constructor records
 * the enumeration's integral type region and the requested .NET type. ProcessCommand asks the
 * project's language ambience to render that type's full name, then writes the result over the
 * region when the region passes a bounds check. It also records an output message at the region's
 * start.
 */
using System;
using EnvDTE;

using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;

using TalreLio.CodeItRight.Sdk.Core.Utils;

namespace TalreLio.CodeItRight.Sdk.Commands
{
	/// <summary>SaveSetIntegralTypeCommand</summary>
	internal class SaveSetIntegralTypeCommand : SaveSingleFileAbstractCommand
	{
		/// <summary>
		/// Taken from the enumeration once, at construction.
		/// </summary>
		private IRegion _integralTypeRegion;
		private Type _newIntegralType;

		/// <summary>Constructor for SaveSetIntegralTypeCommand.</summary>
		public SaveSetIntegralTypeCommand (IEnum enumeration, IProjectFile projectFile, Type newIntegralType)
		  : base ()
		{
			_projectFile = projectFile;
			_integralTypeRegion = enumeration.IntegralTypeRegion;
			_newIntegralType = newIntegralType;

			_startOutputMessage = "\n  ------ Set integral type operation started: ------\n\n";
			_succeedOutputMessage = "\n  ---------------------- Done ----------------------\n" +
									"  Set integral type operation was done successfully.\n";
			_failedOutputMessage = "\n  ---------------------- Done ----------------------\n" +
									"  Set integral type operation failed\n\n";
		}
		/// <summary>ProcessCommand</summary>
		protected internal override void ProcessCommand (TextDocument textDocument, ref bool documentWasChanged)
		{
			IAmbience ambience = AmbienceService.CurrentAmbience (_projectFile);
			// The ambience converts the type's full name, such as "System.Int16", into its form
			// for the project's language.
			string integralTypeName = ambience.ConvertToPartType (_newIntegralType.FullName);

			// A null or empty rendering leaves the document unchanged.
			if (integralTypeName != null && integralTypeName.Length > 0)
			{
				if (_integralTypeRegion != null)
				{
					if (_integralTypeRegion.StartLine <= _integralTypeRegion.EndLine &&
						_integralTypeRegion.EndColumn >= _integralTypeRegion.StartColumn)
					{
						int beginLine = _integralTypeRegion.StartLine;
						int beginColumn = _integralTypeRegion.StartColumn;
						int endLine = _integralTypeRegion.EndLine;
						int endColumn = _integralTypeRegion.EndColumn;

						// The existing type text in the region is replaced, not inserted before.
						SaveDocumentIDEHelperDecoratorProxy.ReplaceTextInRegion (textDocument, integralTypeName, beginLine, beginColumn, endLine, endColumn, ref documentWasChanged);

						_outputStrings.Add (OutputViewService.PrepareOutputText ("  Setting new integral type ...\n", _projectFile.FullName, beginLine, beginColumn));
					}
				}
			}
		}

		#region Dispose Member
		/// <summary>Dispose</summary>
		/// <remarks>
		/// This is the actual dispose method. When disposing is true, the object
		/// has been called by the user and managed resources are disposed;
		/// else the object is invoked by the finalize method, and only unmanaged
		/// resources are disposed.
		/// </remarks>
		protected override void Dispose (bool disposing)
		{
			if (disposing)
			{
				// Call base class Dispose()
				base.Dispose(disposing);

				// Both fields are cleared only on an explicit dispose.
				_integralTypeRegion = null;
				_newIntegralType = null;
			}
		}
		#endregion
	}
}
