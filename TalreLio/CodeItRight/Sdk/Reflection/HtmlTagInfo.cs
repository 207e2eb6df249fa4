/*
 * Snapshots a tag's type, name, region, project file and position within a tag collection into a
 * serializable record whose properties can all be set, except Region, which is read-only. The
 * region and project file are stored as info objects from CodeElementInfoFactory. The Region
 * getter returns the stored region info object itself, so a caller that changes it changes this
 * record.
 */
using System;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Reflection;

namespace TalreLio.CodeItRight.Sdk.Reflection
{
	[Serializable]
	public class HtmlTagInfo : ElementInfo, IHtmlTagInfo
	{
		#region Variables

		private IProjectFileInfo _projectFileInfo;
		private IRegionInfo _regionInfo;
		private string _name;
		private int _index;
		private int _type;

		#endregion

		#region Constructors

		/// <summary>
		/// A null tag leaves all fields at their defaults; a null collection leaves the index at 0
		/// while the other values are still copied from the tag.
		/// </summary>
		public HtmlTagInfo(ITag tag, TagCollection tags)
		{
			if(tag != null)
			{
				_type = tag.Type;
				_regionInfo = CodeElementInfoFactory.GetRegionInfo(tag.Region);
				_projectFileInfo = CodeElementInfoFactory.GetProjectFileInfo(tag.ProjectFile);
				if(tags != null)
				{
					_index = tags.IndexOf(tag);
				}
				_name = tag.Name;
			}
		}

		#endregion

		#region Properties

		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				_name = value;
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

		public int Type
		{
			get
			{
				return _type;
			}
			set
			{
				_type = value;
			}
		}

		public IProjectFileInfo ProjectFile
		{
			get
			{
				return _projectFileInfo;
			}
			set
			{
				_projectFileInfo = value;
			}
		}

		public IRegionInfo Region
		{
			get
			{
				int startLine = _regionInfo.StartLine;
				int startColumn = _regionInfo.StartColumn;
				int endLine = _regionInfo.EndLine;
				int endColumn = _regionInfo.EndColumn;

				_regionInfo.StartLine = startLine;
				_regionInfo.StartColumn = startColumn;
				_regionInfo.EndLine = endLine;
				_regionInfo.EndColumn = endColumn;

				return _regionInfo;
			}
		}

		#endregion

		#region Methods

		public void CreateEditPoint()
		{
			AmbienceAddInService ambServ = (AmbienceAddInService)ServiceManager.Services.GetService(typeof(AmbienceAddInService));

			if(ambServ != null)
			{
				IProjectFile projectFile = CodeElementFactory.GetProjectFile(_projectFileInfo);
				IRegion region = CodeElementFactory.GetRegion(_regionInfo);
			}
		}

		public void ClearEditPoint()
		{
		}

		#endregion

		#region IComparable Members

		protected override int CompareTo(IElementInfo compValue)
		{
			return 0;
		}

		#endregion
	}
}
