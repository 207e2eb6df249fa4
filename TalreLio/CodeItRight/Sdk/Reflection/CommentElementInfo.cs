/*
 * Holds a live comment with its index and project file so it can be compared with other comment
 * elements; all three fields are NonSerialized, so after deserialization the comment and project
 * file are null and the index is 0.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Reflection;

namespace TalreLio.CodeItRight.Sdk.Reflection
{
	[Serializable]
	public class CommentElementInfo : ElementInfo, ICommentElementInfo
	{
		#region Variables

		[NonSerialized]
		private IComment _comment;
		[NonSerialized]
		private int _index;
		[NonSerialized]
		private IProjectFile _projectFile;

		#endregion

		#region Properties

		public IComment Comment
		{
			get
			{
				return _comment;
			}
			set
			{
				_comment = value;
			}
		}

		public int Index
		{
			get
			{
				return _index;
			}
			set
			{
				_index = value;
			}
		}

		public IProjectFile ProjectFile
		{
			get
			{
				return _projectFile;
			}
			set
			{
				_projectFile = value;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Against another comment element, the project file is compared by reference, and a
		/// difference in it or in the index yields -1.
		/// </summary>
		protected override int CompareTo(IElementInfo elementInfo)
		{
			ICommentElementInfo commentElementInfo = elementInfo as ICommentElementInfo;

			if(commentElementInfo != null)
			{
				if(_projectFile != commentElementInfo.ProjectFile)
				{
					return -1;
				}
				if(_index != commentElementInfo.Index)
				{
					return -1;
				}
			}

			return 0;
		}

		#endregion
	}
}
