/*
 * Replaces the written return type of a member, parameter or variable with a new name in one
 * document. The constructor takes the project file from whichever kind the element is. It also
 * records the region running from the first to the last declaration identifier of the return type.
 * ProcessCommand later replaces that region with the new name and records an output message at its
 * start.
 */
using EnvDTE;

using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;

using TalreLio.CodeItRight.Sdk.Core.Utils;

namespace TalreLio.CodeItRight.Sdk.Commands
{
	/// <summary>SaveRenameMemberReturnTypeCommand</summary>
	internal class SaveRenameMemberReturnTypeCommand : SaveSingleFileAbstractCommand
	{
		/// <summary>
		/// Null when the return type has no declaration identifiers. In that case ProcessCommand
		/// makes no edit.
		/// </summary>
		private IRegion _returnTypeRegion;
		private string _newName;

		/// <summary>Constructor for SaveRenameMemberReturnTypeCommand.</summary>
		public SaveRenameMemberReturnTypeCommand (IReturnTypeContent codeElement, string newName)
		  : base ()
		{
			// The three casts are checked in order, and a later match overwrites the file set by
			// an earlier one. Parameters and variables take their file from their Parent.
			IParameter parameter = codeElement as IParameter;
			if (parameter != null)
				_projectFile = parameter.Parent.ProjectFile;
			
			IMember member = codeElement as IMember;
			if (member != null)
				_projectFile = member.ProjectFile;

			IVariable variable = codeElement as IVariable;
			if (variable != null)
				_projectFile = variable.Parent.ProjectFile;

			_newName = newName;

			IReturnTypeContent returnTypeContent = codeElement;
			if (returnTypeContent != null && returnTypeContent.ReturnType != null && returnTypeContent.ReturnType.DeclarationIdentifiers != null && returnTypeContent.ReturnType.DeclarationIdentifiers.Count > 0)
			{
				IdentifierCollection identifiers = returnTypeContent.ReturnType.DeclarationIdentifiers;

				// The region starts from the first identifier and is widened to the last one's
				// end. With three identifiers, it spans from the first one's start to the third
				// one's end.
				_returnTypeRegion = identifiers[0].Region.Clone();
				_returnTypeRegion.EndColumn = identifiers.LastItem.Region.EndColumn;
				_returnTypeRegion.EndLine = identifiers.LastItem.Region.EndLine;
			}
		
			_startOutputMessage = "\n  ------ Rename member return type operation started: ------\n\n";
			_succeedOutputMessage = "\n  ---------------------- Done ----------------------\n" +
									"  Rename member return type operation was done successfully.\n";
			_failedOutputMessage = "\n  ---------------------- Done ----------------------\n" +
									"  Rename member return type operation failed\n\n";
		}
		/// <summary>ProcessCommand</summary>
		protected internal override void ProcessCommand (TextDocument textDocument, ref bool documentWasChanged)
		{
			// An empty new name leaves the document untouched rather than deleting the return type
			// text.
			if (_returnTypeRegion != null && _newName.Length > 0)
			{
				int beginLine = _returnTypeRegion.StartLine;
				int beginColumn = _returnTypeRegion.StartColumn;
				int endLine = _returnTypeRegion.EndLine;
				int endColumn = _returnTypeRegion.EndColumn;

				// The whole span, across lines if needed, is replaced by the new name.
				SaveDocumentIDEHelperDecoratorProxy.ReplaceTextInRegion (textDocument, _newName, beginLine, beginColumn, endLine, endColumn, ref documentWasChanged);

				_outputStrings.Add (OutputViewService.PrepareOutputText ("  Renaming member return type ...\n", _projectFile.FullName, beginLine, beginColumn));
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
			// No fields are cleared here beyond what the base class does.
			if (disposing)
			{
				// Call base class Dispose()
				base.Dispose(disposing);
			}
		}
		#endregion
	}
}
