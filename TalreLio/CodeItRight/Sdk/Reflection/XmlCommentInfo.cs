/*
 * Identifies an XML documentation comment by index and project file, and looks up the live comment
 * through CodeElementFactory.GetXmlComment whenever its text is read or it is renamed. Rename
 * writes the new line with SaveCommentCommand and disposes the command after it runs. Comparison
 * orders by project file first and then requires equal indexes.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Sdk.Commands;
using TalreLio.CodeItRight.Sdk.Core.Reflection;

namespace TalreLio.CodeItRight.Sdk.Reflection
{
	[Serializable]
	public class XmlCommentInfo : ElementInfo, IXmlCommentInfo
	{
		#region Variables

		private int _index;
		private IProjectFileInfo _projectFileInfo;
		private string _invalidWord;

		#endregion

		#region Constructors

		public XmlCommentInfo(IComment comment, int index, IProjectFile projectFile)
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
		/// An XML comment that cannot be resolved yields an empty string rather than null.
		/// </summary>
		public string Text
		{
			get
			{
				IComment xmlComment = CodeElementFactory.GetXmlComment(this);

				if(xmlComment != null)
				{
					return xmlComment.Text;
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

		void IXmlCommentInfo.Rename(string newCommentLine)
		{
			IComment comment = CodeElementFactory.GetXmlComment(this);
			IProjectFile projectFile = CodeElementFactory.GetProjectFile(_projectFileInfo);

			// The save runs only when both the comment and its project file still resolve.
			if(comment != null && projectFile != null)
			{
				using(SaveCommentCommand cmd = new SaveCommentCommand(comment, projectFile, newCommentLine))
				{
					cmd.Run();
				}
			}
		}

		protected override int CompareTo(IElementInfo elementInfo)
		{
			IXmlCommentInfo xmlCommentInfo = elementInfo as IXmlCommentInfo;

			if(xmlCommentInfo != null)
			{
				// _projectFileInfo must be non-null here, as it is dereferenced without a check.
				int value = _projectFileInfo.CompareTo(xmlCommentInfo.ProjectFile);

				if(value != 0)
				{
					return value;
				}

				if(_index != xmlCommentInfo.Index)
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
