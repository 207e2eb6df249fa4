/*
 * Writes a comment block, either XML documentation or plain, above a type or a member. It either
 * replaces an existing comment region or inserts the block at column 1 of the line where the
 * element's first attribute section or its declaration starts. ProcessCommand chooses the comment
 * marker and passes the content to PrepareComment, which prefixes each line. GetCommentRegion
 * finds the anchor and throws CirCorrectException when a member shares its line with another
 * declaration. ReplaceComment swaps the /// and ''' markers on lines already written for the other
 * language.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using EnvDTE;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeItRight.Sdk.Utils;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace TalreLio.CodeItRight.Sdk.Commands
{
	/// <summary>
	/// Represents an add comment operation in source code file.
	/// </summary>
	internal class SaveAddCommentsCommand : SaveSingleFileAbstractCommand
	{
		/// <summary>
		/// Only IClassBase and IMember elements produce a region; for any other object
		/// GetCommentRegion returns null and nothing is written.
		/// </summary>
		private object _codeElement;
		private string _commentContent = string.Empty;
		private bool _isXmlComment;
		/// <summary>
		/// When set, this region is replaced instead of new text being inserted.
		/// </summary>
		private IRegion _existingCommentsRegion;

		#region Constructors
		/// <summary>
		/// Constructor for SaveAddCommentCommand class.
		/// </summary>
		public SaveAddCommentsCommand(object codeElement, IProjectFile projectFile, string commentContent,
			IRegion existingCommentsRegion, bool isXmlComment)
		{
			_projectFile = projectFile;
			_codeElement = codeElement;
			_commentContent = commentContent;
			_isXmlComment = isXmlComment;
			_existingCommentsRegion = existingCommentsRegion;
			
			_startOutputMessage = "\n  ------ Commenting code operation started: ------\n\n";
			_succeedOutputMessage = "\n  ---------------------- Done ----------------------\n  Commenting code operation was done successfully.\n";
			_failedOutputMessage = "\n  ---------------------- Done ----------------------\n  Commenting code operation failed\n\n";
		}
		#endregion //Constructors

		#region Methods
		/// <summary>
		/// Save the code command.
		/// </summary>
		protected internal override void ProcessCommand(TextDocument textDocument, ref bool documentWasChanged)
		{
			IAmbience ambience = AmbienceService.CurrentAmbience(_projectFile);
			string commentString = string.Empty;
			// The XML marker follows the project language; for any other language it stays empty,
			// and because every line starts with "", XML lines are then left as they are, apart
			// from marker swaps.
			if(_isXmlComment)
			{
				if(_projectFile.Project.Language == ProjectLanguage.VisualBasic)
					commentString = "'''";
				else if(_projectFile.Project.Language == ProjectLanguage.CSharp)
					commentString = "///";
			}
			else
				commentString = ambience.ConvertToComment();
			string newCommentString = PrepareComment(_commentContent, commentString);
			// Computed even when replacing: a null anchor skips writing entirely, and the
			// same-line checks can throw here.
			IRegion region = GetCommentRegion(_codeElement, _projectFile);
			if(region != null)
			{
				if(_existingCommentsRegion != null)
				{
					region = _existingCommentsRegion;
					int endLine = _existingCommentsRegion.EndLine;
					int endColumn = _existingCommentsRegion.EndColumn;
					// An empty char array trims trailing whitespace; PrepareComment keeps a final
					// empty line, which ends the text with a newline, and that newline is removed
					// here so the replaced span gains no extra line break.
					newCommentString = newCommentString.TrimEnd(new char[] {});
					_outputStrings.Add(OutputViewService.PrepareOutputText("  Commenting code ...\n",
						_projectFile.FullName, region.StartLine, region.StartColumn));
					// The replacement starts at column 1 of the existing region's first line, so
					// that line's indentation is replaced as well.
					SaveDocumentIDEHelperDecoratorProxy.ReplaceTextInRegion(textDocument, newCommentString,
						_existingCommentsRegion.StartLine, 1, endLine, endColumn, true, ref documentWasChanged);
				}
				else
				{
					_outputStrings.Add(OutputViewService.PrepareOutputText("  Commenting code ...\n",
						_projectFile.FullName, region.StartLine, region.StartColumn));
					// Inserting at column 1 of the anchor line pushes the attributes or the
					// declaration down below the comment.
					SaveDocumentIDEHelperDecoratorProxy.InsertTextInRegion(textDocument, newCommentString,
						region.StartLine, 1, true, ref documentWasChanged);
				}
			}
		}

		/// <summary>
		/// Gets the position of comment for the specified code element in specified project file.
		/// </summary>
		internal static IRegion GetCommentRegion(object codeElement, IProjectFile projectFile)
		{
			// For a type, the anchor is its declaration in this file, or the first attribute
			// section whose file matches, so the comment goes above the attributes.
			IRegion commentRegion = null;
			IClassBase iClassBase = codeElement as IClassBase;
			if(iClassBase != null)
			{
				ITypeDeclaration iTypeDeclaration = iClassBase.TypeDeclarations[projectFile.FullName];
				if(iTypeDeclaration != null)
				{
					commentRegion = iTypeDeclaration.Region.Clone();
					AttributeSectionCollection attributeSections = iClassBase.Attributes;
					if(attributeSections != null && attributeSections.Count > 0)
					{
						int sectionsCount = attributeSections.Count;
						for(int i = 0; i < sectionsCount; i++)
						{
							IAttributeSection attributeSection = attributeSections[i];
							if(attributeSection.ProjectFile == projectFile && attributeSection.Region != null)
							{
								commentRegion = attributeSection.Region.Clone();
								break;
							}
						}
					}
				}
			}
			IMember iMember = codeElement as IMember;
			if(iMember != null)
			{
				commentRegion = iMember.Region.Clone();
				IType iType = iMember.Parent;
				if(iType != null && iMember.ProjectFile != null && iType.TypeDeclarations != null &&
					iType.TypeDeclarations.Count > 0)
				{
					ITypeDeclaration iTypeDeclaration = iType.TypeDeclarations[iMember.ProjectFile.FullName];
					// A type declaration that starts on the member's line means that line holds
					// more than one declaration, so the operation is refused.
					if(iTypeDeclaration != null && iTypeDeclaration.Region != null &&
						iTypeDeclaration.Region.StartLine == iMember.Region.StartLine)
						throw new CirCorrectException("XML comments can't be added to the member \"" +
							iMember.Name + "\" because of multiple code element declarations on the same line.");
				}
				ICompilationUnit iCompilationUnit = iMember.Unit;
				if(iCompilationUnit != null)
				{
					MemberCollectionDictionary memberCollectionDictionary = iCompilationUnit.TypeMembersTable;
					if(memberCollectionDictionary != null && memberCollectionDictionary.Count > 0)
					{
						// Only the first member collection of the unit is scanned; a member at
						// index 0 has no predecessor, and a predecessor that starts on the same
						// line causes a throw.
						MemberCollection memberCollection = memberCollectionDictionary[0];
						int aaMemberCollectionCount = memberCollection.Count;
						for(int aMemberCollectionIndex = 0; aMemberCollectionIndex < aaMemberCollectionCount; aMemberCollectionIndex++)
						{
							IMember aMember = memberCollection[aMemberCollectionIndex];
							if(aMember == iMember)
							{
								if(aMemberCollectionIndex <= 0)
									break;
								IMember previousMember = memberCollection[aMemberCollectionIndex - 1];
								if(previousMember == null || previousMember.Region == null ||
									previousMember.Region.StartLine != iMember.Region.StartLine)
									break;
								throw new CirCorrectException("XML comments can't be added to the member \"" +
									iMember.Name + "\" because of multiple member declarations on the same line.");
							}
						}
					}
				}
				AttributeSectionCollection attributeSections = iMember.Attributes;
				if(attributeSections != null && attributeSections.Count > 0)
				{
					IAttributeSection attributeSection = attributeSections[0];
					// The first attribute section becomes the anchor when the member region
					// compares at or after it, placing the comment above the attributes.
					if(attributeSection.Region != null && commentRegion.CompareTo(attributeSection.Region) >= 0)
						commentRegion = attributeSection.Region.Clone();
				}
			}
			return commentRegion;
		}

		/// <summary>
		/// Splits on Environment.NewLine, which contains no regex metacharacters. A blank final
		/// piece is skipped but stays in the array: "Summary\r\n" with "///" becomes "///
		/// Summary\r\n". For XML, blank lines stay unprefixed, lines already marked are kept, and
		/// the other language's marker is swapped; the language comes from a ".vb" extension. For
		/// plain comments every line is prefixed, blank lines included. Null or empty content
		/// returns "".
		/// </summary>
		private string PrepareComment(string commentContent, string commentString)
		{
			if(commentContent != null && commentContent.Length > 0)
			{
				string[] splitStrings = Regex.Split(commentContent, Environment.NewLine);
				if(splitStrings != null)
				{
					int splitStringsLength = splitStrings.Length;
					for(int splitStringIndex = 0; splitStringIndex < splitStringsLength; splitStringIndex++)
					{
						string aSplittedString = splitStrings[splitStringIndex];
						if(aSplittedString != null)
						{
							if(splitStringIndex == splitStringsLength - 1 && aSplittedString.Trim().Length == 0)
								break;
							if(_isXmlComment)
							{
								if(aSplittedString.Trim().Length > 0)
								{
									ProjectLanguage language = ProjectLanguage.CSharp;
									if(_projectFile != null && _projectFile.FullName != null &&
										Path.GetExtension(_projectFile.FullName).ToLower(CultureInfo.InvariantCulture) == ".vb")
										language = ProjectLanguage.VisualBasic;
									if(language == ProjectLanguage.CSharp)
									{
										// Lines already prefixed in the other language have only
										// the leading marker swapped, after any indentation.
										if(aSplittedString.Trim().StartsWith("'''"))
											splitStrings[splitStringIndex] = ReplaceComment(aSplittedString,
												"'''", "///");
										else if(!aSplittedString.Trim().StartsWith(commentString))
											splitStrings[splitStringIndex] = commentString + " " + aSplittedString;
									}
									else if(language == ProjectLanguage.VisualBasic)
									{
										if(aSplittedString.Trim().StartsWith("///"))
											splitStrings[splitStringIndex] = ReplaceComment(aSplittedString,
												"///", "'''");
										else if(!aSplittedString.Trim().StartsWith(commentString))
											splitStrings[splitStringIndex] = commentString + " " + aSplittedString;
									}
								}
							}
							else
								splitStrings[splitStringIndex] = commentString + " " + aSplittedString;
						}
					}
					return string.Join(Environment.NewLine, splitStrings);
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Replaces only the first occurrence of oldCommentString, so indented lines keep their
		/// indentation.
		/// </summary>
		private static string ReplaceComment(string content, string oldCommentString, string newCommentString)
		{
			// Replace with a start index and count touches only that span: "    ''' text" becomes
			// "    /// text".
			StringBuilder sb = new StringBuilder(content);
			int markerIndex = content.IndexOf(oldCommentString, StringComparison.Ordinal);
			if(markerIndex >= 0)
				sb.Replace(oldCommentString, newCommentString, markerIndex, oldCommentString.Length);
			return sb.ToString();
		}

		/// <summary>
		/// Releases unmanaged and - optionally - managed resources.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Clears the held element and content only when disposing is true.
			if(disposing)
			{
				base.Dispose(disposing);
				_codeElement = null;
				_commentContent = null;
			}
		}
		#endregion //Methods
	}
}
