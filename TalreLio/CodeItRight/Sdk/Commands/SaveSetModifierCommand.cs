/*
 * Writes a modifier list onto a type or member declaration in one document. The constructor
 * locates the modifiers region and the file to edit, and adjusts the requested flags. For a type
 * it prefers the declaration in the given file, and otherwise takes the first declaration that has
 * a modifiers region, switching _projectFile to that declaration's file. Private is dropped for
 * modules and their members, and in Visual Basic also when it is combined with Protected.
 * ProcessCommand renders the flags with the language ambience. It inserts the result when the
 * region is empty and replaces the region's text otherwise.
 */
using EnvDTE;

using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;

using TalreLio.CodeItRight.Sdk.Core.Utils;

namespace TalreLio.CodeItRight.Sdk.Commands
{
	/// <summary>SaveSetModifierCommand</summary>
	internal class SaveSetModifierCommand : SaveSingleFileAbstractCommand
	{
		private IDecoration	_codeElement;
		private IRegion _modifiersRegion;
		private MemberModifiers _modifiers;

		/// <summary>Constructor for SaveSetModifierCommand.</summary>
		public SaveSetModifierCommand (IDecoration codeElement, IProjectFile projectFile, MemberModifiers modifiers)
		  : base ()
		{
			_projectFile = projectFile;
			_codeElement = codeElement;
			_modifiers = modifiers;
			
			IType type = codeElement as IType;
			if (type != null && type.TypeDeclarations != null && type.TypeDeclarations.Count > 0)
			{
				// Looks up the type's declaration in the given file by its full name.
				ITypeDeclaration typeDeclaration = type.TypeDeclarations[projectFile.FullName];
				if (typeDeclaration != null)
					_modifiersRegion = typeDeclaration.ModifiersRegion;
				
				// When that file has no declaration with a modifiers region, the first declaration
				// that has one is used, and the edit moves to that declaration's file.
				if (_modifiersRegion == null)
				{
					TypeDeclarationListDictionary typeDeclarations = type.TypeDeclarations;
					int typeDeclarationsCount = typeDeclarations.Count;
					for (int i=0; i < typeDeclarationsCount; i++)
					{
						ITypeDeclaration tempTypeDeclaration = typeDeclarations[i];
						if (tempTypeDeclaration.ModifiersRegion != null)
						{
							_projectFile = tempTypeDeclaration.ProjectFile;
							_modifiersRegion = tempTypeDeclaration.ModifiersRegion;
							break;
						}
					}
				}

				// The check guarantees Private is set, so XOR clears it. For example,
				// Public|Private becomes Public.
				if (type is IModule && (_modifiers & MemberModifiers.Private) == MemberModifiers.Private)
					_modifiers = _modifiers ^ MemberModifiers.Private;
			}
			
			IMember member = codeElement as IMember;
			if (member != null)
			{
				// For a member, its own modifiers region is used and replaces any region found
				// above.
				_modifiersRegion = member.ModifiersRegion;
				
				if (member.Parent is IModule && (_modifiers & MemberModifiers.Private) == MemberModifiers.Private)
				{
					_modifiers = _modifiers ^ MemberModifiers.Private;
				}
				else if (projectFile != null && projectFile.Project != null)
				{
					// In Visual Basic, Private combined with Protected is reduced to Protected
					// alone.
					if (projectFile.Project.Language == ProjectLanguage.VisualBasic)
					{
						if ((_modifiers & MemberModifiers.Private) == MemberModifiers.Private &&
							(_modifiers & MemberModifiers.Protected) == MemberModifiers.Protected)
						{
							_modifiers = _modifiers ^ MemberModifiers.Private;
						}
					}
				}
			}

			_startOutputMessage = "\n  ------ Set modifiers operation started: ------\n\n";
			_succeedOutputMessage = "\n  ---------------------- Done ----------------------\n" +
									"  Set modifiers operation was done successfully.\n";
			_failedOutputMessage = "\n  ---------------------- Done ----------------------\n" +
									"  Set modifiers operation failed\n\n";
		}
		/// <summary>ProcessCommand</summary>
		protected internal override void ProcessCommand (TextDocument textDocument, ref bool documentWasChanged)
		{
			// When the project has no ambience, nothing is edited.
			IAmbience ambience = AmbienceService.CurrentAmbience (_projectFile);
			if (ambience != null)
			{
				string modifierstString = ambience.ConvertModifiers (_modifiers);
				if (modifierstString != null && modifierstString.Length > 0)
				{
					int beginLine = _modifiersRegion.StartLine;
					int beginColumn = _modifiersRegion.StartColumn;

					// An empty region means the declaration has no modifiers yet. The text is
					// inserted with a trailing space, so "class C" becomes "public class C".
					if (!IsModifiersExists ())
					{
						modifierstString = modifierstString + " ";
						SaveDocumentIDEHelperDecoratorProxy.InsertTextInRegion (textDocument, modifierstString, beginLine, beginColumn, ref documentWasChanged);
					}
					else
					{
						// Existing modifiers are overwritten as a whole by the new rendering.
						int endLine = _modifiersRegion.EndLine;
						int endColumn = _modifiersRegion.EndColumn;

						SaveDocumentIDEHelperDecoratorProxy.ReplaceTextInRegion (textDocument, modifierstString, beginLine, beginColumn, endLine, endColumn, ref documentWasChanged);
					}

					_outputStrings.Add (OutputViewService.PrepareOutputText ("  Setting new modifiers ...\n", _projectFile.FullName, beginLine, beginColumn));
				}
			}
		}
		/// <summary>IsModifiersExists</summary>
		private bool IsModifiersExists ()
		{
			if (_modifiersRegion.StartLine == _modifiersRegion.EndLine && _modifiersRegion.StartColumn < _modifiersRegion.EndColumn)
				return true;
			else if (_modifiersRegion.EndLine > _modifiersRegion.StartLine)
				return true;
					
			return false;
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

				// Fields are cleared only on an explicit dispose.
				_codeElement = null;
				_modifiersRegion = null;
			}
		}
		#endregion
	}
}
