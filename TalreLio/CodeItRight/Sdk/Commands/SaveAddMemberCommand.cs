/*
 * Inserts a member's source text into a type declaration inside an open IDE text document, then
 * reformats the inserted span and records an output line. ProcessCommand passes the fields set by
 * the constructors to the static AddMemberInIDEDocument, which asks GetNewMemberRegion for the
 * insertion point; that method may also prefix the text through its ref parameter. The text goes
 * before a given member if one is set, otherwise at the end of the type declaration, otherwise
 * after the last member of the class that lies in the same project file.
 */
using System;
using System.Collections.Specialized;

using EnvDTE;

using TalreLio.CodeItRight.Sdk.Core;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace TalreLio.CodeItRight.Sdk.Commands
{
	/// <summary>
	/// Save "AddMember" command worker.
	/// </summary>
	internal class SaveAddMemberCommand : SaveSingleFileAbstractCommand
	{
		private IType _type;
		private string _memberText;
		/// <summary>
		/// When null, the new member is placed at the end of the type instead of before an existing
		/// member.
		/// </summary>
		private IMember _memberToInsertBefore;

		/// <summary>
		/// Constructor.
		/// </summary>
		public SaveAddMemberCommand()
		{
			// Only the output messages are set here; the other constructors chain to this one so
			// every instance carries them.
			this._startOutputMessage = "\n" +
				"  ------ Add member operation started: ------\n\n";
			this._succeedOutputMessage = "\n" +
				"  ---------------------- Done ----------------------\n" +
				"  Add member operation was done successfully.\n";
			this._failedOutputMessage = "\n" +
				"  ---------------------- Done ----------------------\n" +
				"  Add member operation failed\n\n";
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="type">Type to add member.</param>
		/// <param name="memberText">Text to add in the type.</param>
		/// <param name="projectFile">Project file.</param>
		public SaveAddMemberCommand(IType type, string memberText, IProjectFile projectFile) :
			this()
		{
			this._projectFile = projectFile;
			this._type = type;
			this._memberText = memberText;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="type">Type to add member.</param>
		/// <param name="memberText">Text to add in the type.</param>
		/// <param name="projectFile">Project file.</param>
		/// <param name="memberToInsertBefore">Member to insert the new member before.</param>
		public SaveAddMemberCommand(IType type, string memberText, IProjectFile projectFile, IMember memberToInsertBefore) :
			this(type, memberText, projectFile)
		{
			this._memberToInsertBefore = memberToInsertBefore;
		}

		/// <summary>
		/// We process here the add member operation.
		/// </summary>
		/// <param name="textDocument">Opened document.</param>
		/// <param name="documentWasChanged">Document changed flag.</param>
		internal protected override void ProcessCommand(TextDocument textDocument, ref bool documentWasChanged)
		{
			AddMemberInIDEDocument(this._type, this._memberToInsertBefore, this._memberText, this._projectFile, this._outputStrings, textDocument, ref documentWasChanged);
		}

		/// <summary>
		/// Static, so it can run without a command instance. Null or empty text does nothing. A
		/// null region, as when the type has no declaration in this file, also leaves the document
		/// untouched and writes no output line.
		/// </summary>
		internal static void AddMemberInIDEDocument(IType type, IMember memberToInsertBefore, string memberText,
			IProjectFile projectFile, StringCollection outputStrings, TextDocument textDocument, ref bool documentWasChanged)
		{
			if(memberText != null && memberText.Length > 0)
			{
				IRegion regionToInsert = GetNewMemberRegion(type, projectFile, memberToInsertBefore, ref memberText);

				if(regionToInsert != null)
				{
					// Position is captured before insertion because the output line reports where
					// the member was added.
					int startLine = regionToInsert.StartLine;
					int startColumn = regionToInsert.StartColumn;

					EditPoint editPoint = textDocument.StartPoint.CreateEditPoint();
					EditPoint startEditPoint = textDocument.StartPoint.CreateEditPoint();
					editPoint.MoveToLineAndOffset(startLine, startColumn);
					startEditPoint.MoveToPoint(editPoint);

					try
					{
						// Before an existing member the text only needs a trailing newline so that
						// member starts on its own line; at the end of a type it is wrapped in
						// newlines on both sides.
						if(memberToInsertBefore != null)
							memberText += Environment.NewLine;
						else
							memberText = Environment.NewLine + memberText + Environment.NewLine;

						SaveDocumentIDEHelperDecoratorProxy.InsertTextInRegion(textDocument, editPoint, memberText);

						// Moving to the end of the last inserted line makes the formatting range
						// cover the whole inserted block from startEditPoint.
						editPoint.EndOfLine();
						IAmbienceAddInService ambienceAddInService =
							ServiceManager.Services.GetService(typeof(IAmbienceAddInService)) as IAmbienceAddInService;
						ambienceAddInService.FormatRegionInTextDocument(startEditPoint, editPoint);
					}
					finally
					{
						// Edit points are COM objects and are released even when insertion or
						// formatting throws.
						MemoryUtilProxy.ReleaseComObject<EditPoint>(ref editPoint);
						MemoryUtilProxy.ReleaseComObject<EditPoint>(ref startEditPoint);
					}
					outputStrings.Add(OutputViewService.PrepareOutputText("  Adding new member ...\n", projectFile.FullName, startLine, startColumn));
				}
			}
		}

		/// <summary>
		/// Returns null when the type has no declarations or none keyed by this file's full name;
		/// memberText is passed by ref so the fallback branch can prefix a newline.
		/// </summary>
		private static IRegion GetNewMemberRegion(IType type, IProjectFile projectFile, IMember memberToInsertBefore, ref string memberText)
		{
			IRegion regionToInsert = null;
			if(type.TypeDeclarations != null && type.TypeDeclarations.Count > 0)
			{
				ITypeDeclaration typeDeclaration = type.TypeDeclarations[projectFile.FullName];
				if(typeDeclaration != null)
				{
					if(memberToInsertBefore != null)
					{
						// Column 1 puts the text at the start of the member's line, before its
						// indentation; a member starting at 40:9 gives an insertion point of 40:1.
						regionToInsert = memberToInsertBefore.Region.Clone();
						regionToInsert.StartColumn = 1;
					}
					else if(typeDeclaration.Region != null)
					{
						regionToInsert = typeDeclaration.Region.Clone();
						// Collapses the region onto the end of the declaration; for an end of
						// 120:6, non-IL files insert at 120:5 and IL files at 120:1.
						regionToInsert.StartLine = regionToInsert.EndLine;
						regionToInsert.StartColumn = regionToInsert.EndColumn;
						// when language is IL we cannot add code for type in this andle
						if(projectFile.Project.Language.Equals(ProjectLanguage.IL))
							regionToInsert.StartColumn = 1;
						else
							regionToInsert.StartColumn -= 1;
					}
					else
					{
						IClassInterface classInterface = type as IClassInterface;
						if(classInterface != null)
						{
							MemberCollection members = classInterface.InnerMembers;
							// At least two inner members are required, because the backward scan
							// below never reaches index 0.
							if(members == null || members.Count <= 1)
								throw new CirCorrectException("Cannot insert member because there is no type declaration.");
							int memberCount = members.Count;
							// for skipping the out syntax tree discovered members move backward in collection
							for(int i = memberCount-1; i > 0; i--)
							{
								IMember member = members[i];
								if(member.ProjectFile == projectFile && member.Region != null)
								{
									regionToInsert = member.Region.Clone();
									regionToInsert.StartLine = regionToInsert.EndLine;
									regionToInsert.StartColumn = regionToInsert.EndColumn;
									memberText = Environment.NewLine + memberText;
									break;
								}
							}
						}
					}
				}
			}
			return regionToInsert;
		}

		/// <summary>
		/// Releases the managed resources.
		/// </summary>
		/// <param name="disposing">Dispose flag.</param>
		protected override void Dispose(bool disposing)
		{
			// References are cleared only on explicit disposal, after the base releases its own
			// state.
			if(disposing)
			{
				base.Dispose(disposing);
				this._type = null;
				this._memberText = null;
				this._memberToInsertBefore = null;
			}
		}
	}
}
