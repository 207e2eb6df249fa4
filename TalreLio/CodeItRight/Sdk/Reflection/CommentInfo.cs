/*
 * Identifies a comment by its index and project file rather than holding the comment itself, and
 * fetches the live comment through CodeElementFactory.GetComment whenever its text is read or it
 * is renamed. Rename passes the new line to SaveCommentCommand, which is disposed after it runs.
 * Comparison orders by project file first, then requires equal indexes.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Sdk.Commands;
using TalreLio.CodeItRight.Sdk.Core.Reflection;

namespace TalreLio.CodeItRight.Sdk.Reflection
{
	[Serializable]
	public class CommentInfo : ElementInfo, ICommentInfo
	{
		#region Variables

        private int _index;
        private IProjectFileInfo _projectFileInfo;
		private string _invalidWord;

		#endregion

		#region Constructors

		public CommentInfo(IComment comment, int index, IProjectFile projectFile)
		{
			_index = index;
			_projectFileInfo = CodeElementInfoFactory.GetProjectFileInfo(projectFile);
		}

		#endregion

		#region Properties

		public int Index
		{
			get
			{
				return _index;
			}
		}

		/// <summary>
		/// Returns an empty string, not null, when the live comment can no longer be found.
		/// </summary>
		public string Text
		{
			get
			{
				IComment comment = CodeElementFactory.GetComment(this);

				if (comment != null)
				{
					return comment.Text;
				}

				return string.Empty;
			}
		}

		public IProjectFileInfo ProjectFile
		{
			get
			{
				return _projectFileInfo;
			}
		}

		/// <summary>
		/// Get or sets the invalid word found with the checking of the word.
		/// </summary>
		public string InvalidWord
		{
			get
			{
				return _invalidWord;
			}
			set
			{
				_invalidWord = value;
			}
		}

		#endregion

		#region Methods

		void ICommentInfo.Rename(string newCommentLine)
		{
			IComment comment = CodeElementFactory.GetComment(this);
			IProjectFile projectFile = CodeElementFactory.GetProjectFile(_projectFileInfo);

			// Nothing is written unless both the comment and its project file can still be
			// resolved.
			if (comment != null && projectFile != null)
			{
				using(SaveCommentCommand cmd = new SaveCommentCommand(comment, projectFile, newCommentLine))
				{
					cmd.Run();
				}
			}
		}

		protected override int CompareTo(IElementInfo elementInfo)
		{
			ICommentInfo commentInfo = elementInfo as ICommentInfo;

			if (commentInfo != null)
			{
				// Requires _projectFileInfo to be non-null, as it is dereferenced without a check.
				int value = _projectFileInfo.CompareTo(commentInfo.ProjectFile);

				if (value != 0)
				{
					return value;
				}

				if (_index != commentInfo.Index)
				{
					return -1;
				}

				return 0;
			}

			return -1;
		}

		#endregion
	}
}
