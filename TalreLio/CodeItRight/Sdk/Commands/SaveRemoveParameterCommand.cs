/*
 * Deletes parameters from method declarations in documents open in the IDE, in one of two modes
 * chosen by the constructor. The single-method mode removes one parameter, by position, from one
 * method. The batch mode walks per-file sets of parameter regions and removes the parameters at
 * the given positions from each set. In both modes a deleted parameter takes one adjoining
 * separator with it: the text up to the next parameter's start, or, for the last parameter, the
 * text from the previous parameter's end. Each edited file is reparsed, and an output message
 * holding the file and start position is recorded for every removal.
 */
using EnvDTE;

using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;

using TalreLio.CodeItRight.Sdk.Core.Utils;

namespace TalreLio.CodeItRight.Sdk.Commands
{
	/// <summary>SaveRemoveParameterCommand</summary>
	internal class SaveRemoveParameterCommand : SaveAbstractCommand
	{
		/// <summary>
		/// Per-file sets of parameter regions for batch mode. When this is non-empty, Run uses it
		/// in preference to _method.
		/// </summary>
		private ProjectFileMemberRegionsListDictionary _projectFileMemberRegionsList;
		private IProjectFile _projectFile;
		/// <summary>
		/// Parameter positions to remove in batch mode. They are applied to every region set and
		/// walked from last to first.
		/// </summary>
		private int[] _newIndexes;

		private IMethod _method;
		/// <summary>
		/// Zero-based position in _method.Parameters. It is used as an index without a range check.
		/// </summary>
		private int _parameterIndex;

		/// <summary>Constructor for SaveRemoveParameterCommand. Its generate command for removeing parameter from method.</summary>
		public SaveRemoveParameterCommand (IMethod method, int parameterIndex)
		  : base ()
		{
			// This constructor does not set _projectFileMemberRegionsList, so Run removes only the
			// parameter at parameterIndex from the method's declaration for commands built this way.
			_projectFile = method.ProjectFile;

			_method = method;
			_parameterIndex = parameterIndex;

			_startOutputMessage = "\n  ------ Remove parameter operation started: ------\n\n";
			_succeedOutputMessage = "\n  ---------------------- Done ----------------------\n" +
									"  Remove parameter operation was done successfully.\n";
			_failedOutputMessage = "\n  ---------------------- Done ----------------------\n" +
									"  Remove parameter operation failed\n\n";
		}

		/// <summary>Constructor for SaveRemoveParameterCommand. Its generate command for removeing parameter from delegate or from other methods.</summary>
		public SaveRemoveParameterCommand (ProjectFileMemberRegionsListDictionary projectFileMemberRegions, int[] newIndexes)
		  : base ()
		{
			// This constructor sets neither _method, _projectFile nor the output messages.
			_newIndexes = newIndexes;

			_projectFileMemberRegionsList = projectFileMemberRegions;
		}
		/// <summary>Run</summary>
		public override void Run()
		{
			// Batch mode runs when the dictionary has entries; otherwise the single-method mode
			// runs when _method is set. With neither set, Run does nothing.
			if (_projectFileMemberRegionsList != null && _projectFileMemberRegionsList.Count > 0)
			{
				int projectFilesCount = _projectFileMemberRegionsList.Count;

				for (int pfi=0; pfi < projectFilesCount; pfi++)
				{
					ProjectFileMemberRegions projectFileMemberRegions = _projectFileMemberRegionsList[pfi];
					IProjectFile projectFile = projectFileMemberRegions.ProjectFile;
					MemberRegionCollection regionCollection = projectFileMemberRegions.MemberRegions;

					if (regionCollection != null && regionCollection.Count > 0)
					{
						// Files that are not open in the IDE are skipped and not reparsed.
						TextDocument textDocument = SaveDocumentIDEHelperDecoratorProxy.GetOpenedTextDocument (projectFile);
						if (textDocument != null)
						{
							// A fresh change flag is used for each file.
							bool documentWasChanged = false;
							RemoveParametersInIDEDocument (projectFile, textDocument, regionCollection, ref documentWasChanged);

							ParseFile (projectFile);
						}
					}
				}
			}
			else if (_method != null)
			{
				TextDocument textDocument = SaveDocumentIDEHelperDecoratorProxy.GetOpenedTextDocument (_projectFile);
				if (textDocument != null)
				{
					bool documentWasChanged = false;
					ProcessCommand (textDocument, ref documentWasChanged);

					ParseFile (_projectFile);
				}
			}
		}
		/// <summary>ProcessCommand</summary>
		private void ProcessCommand (TextDocument textDocument, ref bool documentWasChanged)
		{
			int parametersCount = _method.Parameters.Count;

			IRegion paramterRegion = _method.Parameters[_parameterIndex].Region;

			int beginLine = -1;
			int beginColumn = -1;
			int endLine = -1;
			int endColumn = -1;

			// For a parameter followed by another, the deletion runs from its start to the next
			// parameter's start. For example, removing a from "(int a, int b)" leaves "(int b)".
			if (_parameterIndex < parametersCount-1)
			{
				IRegion afterParamterRegion = _method.Parameters[_parameterIndex+1].Region;

				int offsetDelete = afterParamterRegion.StartOffset - paramterRegion.StartOffset;

				beginLine = paramterRegion.StartLine;
				beginColumn = paramterRegion.StartColumn;
				endLine = afterParamterRegion.StartLine;
				endColumn = afterParamterRegion.StartColumn;
			}
			else
			{
				// For the last of several parameters, the deletion starts at the previous
				// parameter's end. For example, removing b from "(int a, int b)" leaves "(int a)".
				if (_parameterIndex > 0)
				{
					IRegion beforParamterRegion = _method.Parameters[_parameterIndex-1].Region;

					int offsetDelete = paramterRegion.EndOffset - beforParamterRegion.EndOffset;
					
					beginLine = beforParamterRegion.EndLine;
					beginColumn = beforParamterRegion.EndColumn;
				}
				else	// if after paramter region is not exist then only remove paramter region
				{
					// For the only parameter, just its own span is deleted.
					int offsetDelete = paramterRegion.EndOffset - paramterRegion.StartOffset;

					beginLine = paramterRegion.StartLine;
					beginColumn = paramterRegion.StartColumn;
				}

				endLine = paramterRegion.EndLine;
				endColumn = paramterRegion.EndColumn;
			}

			SaveDocumentIDEHelperDecoratorProxy.DeleteTextInRegion (textDocument, beginLine, beginColumn, endLine, endColumn, ref documentWasChanged);

			// The message records the start of the deleted span, which can be the previous
			// parameter's end.
			_outputStrings.Add (OutputViewService.PrepareOutputText ("  Removing parameter  ...\n", _projectFile.FullName, beginLine, beginColumn));
		}
		/// <summary>RemoveParametersInIDEDocument</summary>
		private void RemoveParametersInIDEDocument (IProjectFile projectFile, TextDocument textDocument, MemberRegionCollection memberRegionsList, ref bool documentWasChanged)
		{
			// The start point is a COM object and is released in the finally block, even when an
			// edit throws.
			TextPoint textStartPoint = null;

			try
			{
				textStartPoint = textDocument.StartPoint;
				int memberRegionsCount = memberRegionsList.Count;

				// Region sets are processed in reverse order. With sets stored in text order,
				// deleting in later methods leaves the regions of earlier ones valid.
				for (int mi=memberRegionsCount-1; mi >= 0; mi--)
				{
					RegionCollection methodParamRegions = memberRegionsList[mi];
					if (methodParamRegions != null && methodParamRegions.Count > 0)
					{
						EditPoint textEditPoint = textStartPoint.CreateEditPoint ();
						textEditPoint.MoveToLineAndOffset (methodParamRegions[0].StartLine, methodParamRegions[0].StartColumn);

						_outputStrings.Add (OutputViewService.PrepareOutputText ("  Removing parameter  ...\n", projectFile.FullName, methodParamRegions[0].StartLine, methodParamRegions[0].StartColumn));

						int methodParamRegionsCount = methodParamRegions.Count;
						int newIndexesCount = _newIndexes.Length;
						// Positions are applied from last to first so that each deletion happens
						// after the regions still to be used.
						for (int mpri=newIndexesCount-1; mpri >= 0; mpri--)
						{
							int newIndex = _newIndexes[mpri];

							// Positions at or beyond the current remaining count are skipped.
							if (newIndex < methodParamRegionsCount)
							{
								IRegion paramterRegion = methodParamRegions[newIndex];

								int beginLine = -1;
								int beginColumn = -1;
								int endLine = -1;
								int endColumn = -1;

								if (newIndex < methodParamRegionsCount-1)
								{
									IRegion afterParamterRegion = methodParamRegions[newIndex+1];

									int offsetDelete = afterParamterRegion.StartOffset - paramterRegion.StartOffset;

									beginLine = paramterRegion.StartLine;
									beginColumn = paramterRegion.StartColumn;
									endLine = afterParamterRegion.StartLine;
									endColumn = afterParamterRegion.StartColumn;
								}
								else
								{
									if (newIndex > 0)
									{
										IRegion beforParamterRegion = methodParamRegions[newIndex-1];

										int offsetDelete = paramterRegion.EndOffset - beforParamterRegion.EndOffset;
										
										beginLine = beforParamterRegion.EndLine;
										beginColumn = beforParamterRegion.EndColumn;
									}
									else	// if after paramter region is not exist then only remove paramter region
									{
										int offsetDelete = paramterRegion.EndOffset - paramterRegion.StartOffset;

										beginLine = paramterRegion.StartLine;
										beginColumn = paramterRegion.StartColumn;
									}

									endLine = paramterRegion.EndLine;
									endColumn = paramterRegion.EndColumn;
								}

								SaveDocumentIDEHelperDecoratorProxy.DeleteTextInRegion (textDocument, beginLine, beginColumn, endLine, endColumn, ref documentWasChanged);

								// Shrinking the count lets the now-last remaining parameter be
								// handled as last. With three parameters a, b, c and positions {1,
								// 2}, removing c deletes ", c" and the count drops to 2. Position
								// 1 is then last, so ", b" is deleted, leaving "(a)".
								methodParamRegionsCount--;
							}
						}
					}
				}
			}
			finally
			{
				// The COM reference is released through a local copy passed by reference.
				EnvDTE.TextPoint tempTextPoint = textStartPoint;
				TalreLio.Core.Win32.MemoryUtil.ReleaseComObject<EnvDTE.TextPoint>(ref tempTextPoint);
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

				// Only _method is cleared on an explicit dispose.
				_method = null;
			}
		}
		#endregion
	}
}
