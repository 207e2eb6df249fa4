/*
 * Runs a save-time command on one project file. ProcessCommand looks up the open text document for
 * _projectFile. Only when one is open does it pass that document to the virtual overload and then
 * reparse the file.
 */
using TalreLio.Core.Utils;  
using TalreLio.CodeItRight.Sdk.Core;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Sdk.Commands
{
	/// <summary>
	/// Summary description for SaveSingleFileAbstractCommand.
	/// </summary>
	internal class SaveSingleFileAbstractCommand : SaveAbstractCommand
	{
		#region Fields (1) 

		protected internal IProjectFile _projectFile;

		#endregion Fields 

		#region Constructors (1) 

		public SaveSingleFileAbstractCommand()
		{
		}

		#endregion Constructors 

		#region Methods (3) 

		protected internal override void ProcessCommand(ref bool documentWasChanged)
		{
			EnvDTE.TextDocument textDocument = SaveDocumentIDEHelperDecoratorProxy.GetOpenedTextDocument(_projectFile);
			if (textDocument != null)
			{
				ProcessCommand(textDocument, ref documentWasChanged);
				ParseFile(_projectFile);
			}
		}

		/// <summary>
		/// Does nothing here. Subclasses override it to edit the text and set documentWasChanged,
		/// before ParseFile runs.
		/// </summary>
		protected internal virtual void ProcessCommand(EnvDTE.TextDocument textDocument, ref bool documentWasChanged)
		{
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				base.Dispose(disposing);
				_projectFile = null;
			}
		}

		#endregion Methods 
	}
}
