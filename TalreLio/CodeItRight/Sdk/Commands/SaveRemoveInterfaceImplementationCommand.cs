/*
 * Removes an interface from a type's base lists in the documents open in the IDE and comments out
 * the type's members that implement that interface. ProcessCommand runs in two stages. When the
 * type is an IClassInterface, it first comments out each event, property, indexer and method whose
 * implemented members include one belonging to the interface. It then walks every declaration of
 * the type, deletes each base entry that resolves to the interface along with one adjoining
 * separator, and reparses that declaration's file. Both fields are set once in the constructor and
 * cleared in Dispose.
 */
using System;
using EnvDTE;

using TalreLio.Core.Services;

using TalreLio.CodeObjectModel.Reflection;

using TalreLio.CodeItRight.Sdk.Core.Utils;

namespace TalreLio.CodeItRight.Sdk.Commands
{
	/// <summary>SaveRemoveInterfaceImplementationCommand</summary>
	internal class SaveRemoveInterfaceImplementationCommand : SaveAbstractCommand
	{
		/// <summary>
		/// The type being edited. The methods below read it as IClassInterface when commenting
		/// members and as IClassBase when resolving base identifiers.
		/// </summary>
		private IType _type;
		/// <summary>
		/// The interface to remove. Base identifiers are resolved against it, and implementing
		/// members are matched by comparing their Parent with it.
		/// </summary>
		private IClassInterface _interfaceType;

		/// <summary>SaveRemoveInterfaceImplementationCommand</summary>
		public SaveRemoveInterfaceImplementationCommand (IType type, IClassInterface interfaceType)
		{
			_type = type;

			_interfaceType = interfaceType;

			_startOutputMessage = "\n  ------ Remove interface implementation operation started: ------\n\n";
			_succeedOutputMessage = "\n  ---------------------- Done ----------------------\n" +
									"  Remove interface implementation operation was done successfully.\n";
			_failedOutputMessage = "\n  ---------------------- Done ----------------------\n" +
									"  Remove interface implementation operation failed\n\n";
		}
		/// <summary>ProcessCommand</summary>
		protected internal override void ProcessCommand (ref bool documentWasChanged)
		{
			// Holds one entry per declaration of the type. It is read by position here and by file
			// full name in other commands.
			TypeDeclarationListDictionary typeDeclarations = _type.TypeDeclarations;

			if (typeDeclarations != null)
			{
				int typeDeclarationsCount = typeDeclarations.Count;
				if (typeDeclarationsCount > 0)
				{
					// Every declaration is handled with the case sensitivity and language of the
					// project that owns the first declaration.
					IProject project = typeDeclarations.FirstDeclaration.ProjectFile.Project;

					// Runs once per command, before any declaration's base list is edited.
					CommentInterfaceImeplementedMembers (project.CaseSensitive, ref documentWasChanged);
					
					for (int i=0; i<typeDeclarationsCount; i++)
					{
						ITypeDeclaration type = typeDeclarations[i];
						IProjectFile projectFile = type.ProjectFile;

						IdentifierCollectionList identifiersList = type.BaseIdentifiers;
						if (identifiersList != null)
						{
							int identifiersListCount = identifiersList.Count;
							if (identifiersListCount > 0)
							{
								// Base entries are visited from last to first. Deleting a later
								// entry's text then leaves the line and column regions of earlier
								// entries unchanged.
								for (int ili=identifiersListCount-1; ili >= 0; ili--)
								{
									IdentifierCollection identifiers = identifiersList[ili];

									// An entry may hold several identifiers, and only the last one
									// is resolved against the interface.
									IIdentifier identifier = identifiers.LastItem;
									if (RefactoringWrapper.ResolveTypeIdentifier (identifier, type.NamespaceDeclaration, _type as IClassBase, _interfaceType))
									{
										// Edits happen only in a file that is open in the IDE. A
										// match in a file that is not open is skipped without
										// notice.
										TextDocument textDocument = SaveDocumentIDEHelperDecoratorProxy.GetOpenedTextDocument (projectFile);
										if (textDocument != null)
											RemoveInterfaceImplementationInIDEDocument (textDocument, identifiersList, ili, type, project.Language, ref documentWasChanged);
									}
								}
							}
						}

						// Each declaration's file is reparsed after its entries are processed,
						// even when nothing matched.
						ParseFile (projectFile);
					}
				}
			}
		}
		/// <summary>RemoveInterfaceImplementationInIDEDocument</summary>
		private void RemoveInterfaceImplementationInIDEDocument (TextDocument textDocument, IdentifierCollectionList identifiersList, int index, ITypeDeclaration typeDeclaration, ProjectLanguage language, ref bool documentWasChanged)
		{
			// The region starts as the entry's full span, from its first identifier's start to its
			// last identifier's end.
			IdentifierCollection identifiersStart = identifiersList[index];

			IRegion region = identifiersStart.FirstItem.Region.Clone();
			region.EndLine = identifiersStart.LastItem.Region.EndLine;
			region.EndColumn = identifiersStart.LastItem.Region.EndColumn;

			// When a later entry follows, the deletion runs to that entry's start, so the trailing
			// separator goes too. For example, "A, IFoo, B" loses "IFoo, " and leaves "A, B".
			if (index < identifiersList.Count-1)
			{
				IdentifierCollection identifiersEnd = identifiersList[index+1];
				
				region.EndLine = identifiersEnd.FirstItem.Region.StartLine;
				region.EndColumn = identifiersEnd.FirstItem.Region.StartColumn;
			}
			else if (index > 0 && (index == identifiersList.Count-1))
			{
				// For the last of several entries, the deletion starts at the previous entry's
				// end, so the leading separator goes. For example, "A, IFoo" becomes "A".
				IdentifierCollection identifiersEnd = identifiersList[index-1];
				
				region.StartLine = identifiersEnd.LastItem.Region.EndLine;
				region.StartColumn = identifiersEnd.LastItem.Region.EndColumn;
			}
			else if (index == 0 && index == identifiersList.Count-1)
			{
				// For the only entry, the whole base clause must go. In C# the deletion starts
				// right after the type's name, so "class C : IFoo" becomes "class C".
				if (language.Equals (ProjectLanguage.CSharp))
				{
					region.StartLine = typeDeclaration.DeclarationIdentifier.Region.EndLine;
					region.StartColumn = typeDeclaration.DeclarationIdentifier.Region.EndColumn;

					// For a generic parent, the start moves to one column past the last type
					// parameter in this file. That keeps the closing bracket, so "class C<T> :
					// IFoo" becomes "class C<T>".
					IClassInterface parentClassInterface = typeDeclaration.Parent as IClassInterface;
					if (parentClassInterface != null && parentClassInterface.TypeParameters != null && parentClassInterface.TypeParameters.Count > 0)
					{
						ITypeParameter typeParameter = parentClassInterface.TypeParameters[parentClassInterface.TypeParameters.Count-1] as ITypeParameter;
						if (typeParameter != null)
						{
							ITypeDeclaration typeDeclaration2 = typeParameter.TypeDeclarations[typeDeclaration.ProjectFile.FullName];
							if (typeDeclaration2 != null && typeDeclaration.ProjectFile != null)
							{
								region.StartLine = typeDeclaration2.DeclarationIdentifier.Region.EndLine;
								region.StartColumn = typeDeclaration2.DeclarationIdentifier.Region.EndColumn + 1;
							}
						}
					}
				}
				else if (language.Equals (ProjectLanguage.VisualBasic))
				{
					// In Visual Basic the deletion starts at column 1 of the entry's line, so the
					// keyword before the name on that line is removed as well.
					region.StartColumn = 1;
				}
			}

			if (region != null)
				SaveDocumentIDEHelperDecoratorProxy.DeleteTextInRegion (textDocument, region.StartLine, region.StartColumn, region.EndLine, region.EndColumn, ref documentWasChanged);
		}
		/// <summary>CommentInterfaceImeplementedMembers</summary>
		private void CommentInterfaceImeplementedMembers (bool caseSensitive, ref bool documentWasChanged)
		{
			// A type that is not an IClassInterface has no members commented here.
			IClassInterface classInterface = _type as IClassInterface;
			if (classInterface != null)
			{
				// Refreshes the model's base types and members, so the implemented-member lists
				// read below reflect the current code.
				_parserService.UpdateClassInterfaceBaseTypesAndMembers (classInterface, caseSensitive, true);
				
				// Events, properties, indexers and methods are scanned in turn with the same
				// matching rule.
				EventCollection events = classInterface.Events;
				int eventsCount = events.Count;
				for (int ei=0; ei < eventsCount; ei++)
				{
					IEvent eventMember = events[ei];
					
					CommentMembers (eventMember, eventMember.ImplementInterfaceMembers, _interfaceType, ref documentWasChanged);
				}

				PropertyCollection properties = classInterface.Properties;
				int propertiesCount = properties.Count;
				for (int pi=0; pi < propertiesCount; pi++)
				{
					IProperty property = properties[pi];
					
					CommentMembers (property, property.ImplementInterfaceMembers, _interfaceType, ref documentWasChanged);
				}

				IndexerCollection indexers = classInterface.Indexers;
				int indexersCount = indexers.Count;
				for (int ii=0; ii < indexersCount; ii++)
				{
					IIndexer indexer = indexers[ii];
					
					CommentMembers (indexer, indexer.ImplementInterfaceMembers, _interfaceType, ref documentWasChanged);
				}

				MethodCollection methods = classInterface.Methods;
				int methodsCount = methods.Count;
				for (int mi=0; mi < methodsCount; mi++)
				{
					IMethod method = methods[mi];
					
					CommentMembers (method, method.ImplementInterfaceMembers, _interfaceType, ref documentWasChanged);
				}
			}
		}
		/// <summary>CommentMembers</summary>
		private static void CommentMembers (IMember parentMember, MemberCollection members, IClassInterface interfaceType, ref bool documentWasChanged)
		{
			// A null list means the member implements nothing, and it is left alone.
			if (members != null)
			{
				int implementInterfaceMembersCount = members.Count;
				for (int i=0; i<implementInterfaceMembersCount; i++)
				{
					IMember member = members[i];
					// Returns at the first match, so a member that implements several members of
					// the interface is commented only once.
					if (member != null && member.Parent.Equals (interfaceType))
					{
						CommentMember (parentMember, ref documentWasChanged);
						return;
					}
				}
			}
		}
		/// <summary>CommentMember</summary>
		private static void CommentMember (IMember member, ref bool documentWasChanged)
		{
			IProjectFile projectFile = member.ProjectFile;
			TextDocument textDocument = SaveDocumentIDEHelperDecoratorProxy.GetOpenedTextDocument (projectFile);

			IAmbience ambience = AmbienceService.CurrentAmbience (projectFile);
			// The comment marker text comes from the ambience of the member's language.
			string declaration = ambience.ConvertToComment ();

			// A null region means the member's lines cannot be located, and nothing is inserted.
			IRegion region = SaveCommentedCodeCommand.GetCommentRegion (member, projectFile);
			if (region != null)
			{
				for (int l=region.EndLine; l >= region.StartLine; l--)
					SaveDocumentIDEHelperDecoratorProxy.InsertTextInRegion (textDocument, declaration, l, 1, ref documentWasChanged);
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
			// Fields are cleared only on an explicit dispose, after the base class has disposed.
			if (disposing)
			{
				// Call base class Dispose()
				base.Dispose(disposing);

				_type = null;
				_interfaceType = null;
			}
		}
		#endregion
	}
}
