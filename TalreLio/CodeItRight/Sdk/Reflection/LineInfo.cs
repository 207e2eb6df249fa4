/*
 * Tracks a span of text in a project file that can move as the file is edited. At construction it
 * stores the region as an info object and asks the AmbienceAddInService for edit points at the
 * span's start and end. The Region getter then reads the current positions back from those edit
 * points. The edit points are NonSerialized, so after deserialization Region returns the stored
 * values until CreateEditPoint rebuilds them; ClearEditPoint releases them as COM objects.
 */
using System;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeItRight.Sdk.Core.Reflection;

namespace TalreLio.CodeItRight.Sdk.Reflection
{
	[Serializable]
	public class LineInfo : ElementInfo, ILineInfo
	{
		#region Variables

		private IProjectFileInfo _projectFileInfo;
		private IRegionInfo _regionInfo;
		[NonSerialized]
		private object _startEditPoint;
		[NonSerialized]
		private object _endEditPoint;

		#endregion

		#region Constructors

		/// <summary>
		/// A null region skips both the region snapshot and the creation of edit points.
		/// </summary>
		public LineInfo(IRegion region, IProjectFile projectFile)
		{
			_projectFileInfo = CodeElementInfoFactory.GetProjectFileInfo(projectFile);

			if(region != null)
			{
				_regionInfo = CodeElementInfoFactory.GetRegionInfo(region);

				AmbienceAddInService ambiener = (AmbienceAddInService)ServiceManager.Services.GetService(typeof(AmbienceAddInService));

				if(ambiener != null)
				{
					_startEditPoint = ambiener.CreateEditPoint(projectFile, region.StartLine, region.StartColumn);
					_endEditPoint = ambiener.CreateEditPoint(projectFile, region.EndLine, region.EndColumn);
				}
			}
		}

		#endregion

		#region Properties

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

				// A negative line or column from the service is ignored and the stored value kept:
				// with a stored start line of 10, a reported 12 gives 12, but -1 leaves 10.
				if(_startEditPoint != null)
				{
					AmbienceAddInService ambiener = (AmbienceAddInService)ServiceManager.Services.GetService(typeof(AmbienceAddInService));

					if(ambiener != null)
					{
						int line = ambiener.GetLineFromEditPoint(_startEditPoint);

						if(line >= 0)
						{
							startLine = line;
						}

						int column = ambiener.GetColumnFromEditPoint(_startEditPoint);

						if(column >= 0)
						{
							startColumn = column;
						}
					}
				}

				// The refreshed values are written back into the stored region info, so it holds
				// the latest positions for later reads once the edit points are gone.
				_regionInfo.StartLine = startLine;
				_regionInfo.StartColumn = startColumn;

				if(_endEditPoint != null)
				{
					AmbienceAddInService ambiener = (AmbienceAddInService)ServiceManager.Services.GetService(typeof(AmbienceAddInService));

					if(ambiener != null)
					{
						int line = ambiener.GetLineFromEditPoint(_endEditPoint);

						if(line >= 0)
						{
							endLine = line;
						}

						int column = ambiener.GetColumnFromEditPoint(_endEditPoint);

						if(column >= 0)
						{
							endColumn = column;
						}
					}
				}

				_regionInfo.EndLine = endLine;
				_regionInfo.EndColumn = endColumn;

				return _regionInfo;
			}
		}

		#endregion

		#region Methods

		public void CreateEditPoint()
		{
			AmbienceAddInService ambiener = (AmbienceAddInService)ServiceManager.Services.GetService(typeof(AmbienceAddInService));

			if(ambiener != null)
			{
				IProjectFile projectFile = CodeElementFactory.GetProjectFile(_projectFileInfo);
				IRegion region = CodeElementFactory.GetRegion(_regionInfo);

				// Edit points are rebuilt only when both the project file and the region can be
				// resolved from their info objects.
				if(projectFile != null && region != null)
				{
					_startEditPoint = ambiener.CreateEditPoint(projectFile, region.StartLine, region.StartColumn);
					_endEditPoint = ambiener.CreateEditPoint(projectFile, region.EndLine, region.EndColumn);
				}
			}
		}

		public void ClearEditPoint()
		{
			MemoryUtilProxy.ReleaseComObject(ref _startEditPoint);
			MemoryUtilProxy.ReleaseComObject(ref _endEditPoint);
		}

		protected override int CompareTo(IElementInfo compValue)
		{
			return 0;
		}

		#endregion
	}
}
