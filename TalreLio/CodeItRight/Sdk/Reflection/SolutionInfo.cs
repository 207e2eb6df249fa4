/*
 * Holds only a solution's name. It reads the location from whichever solution the project service
 * currently has open, and gets the projects through CodeElementFactory. Equality compares name and
 * location.
 */
using System;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.Core.Services;

namespace TalreLio.CodeItRight.Sdk.Reflection
{
	/// <include file='Documentation/SdkRefManDoc.xml' path='Documentation/Members[@name="SolutionInfo"]/ClassInfo/*' />
	[Serializable()]
	public class SolutionInfo: ElementInfo, ISolutionInfo
	{
		private String			_name			= null;

		/// <summary>
		/// Initializes an instance of the class from a solution.
		/// </summary>
		/// <param name="solution">The solution to use for initialization.</param>
		public SolutionInfo(ISolution solution)
		{
			_name = solution.Name;
		}

		#region Public Properties

		string ISolutionInfo.Name 
		{
			get
			{
				return _name;
			}
		}

		string ISolutionInfo.Location 
		{
			get
			{
				IProjectService service = (IProjectService)ServiceManager.Services.GetService(
					typeof(IProjectService));
				// String.Empty is returned when no solution is open, not null.
				if (service.CurrentOpenSolution != null)
				{
					return service.CurrentOpenSolution.Location;
				}
				return String.Empty;
			}
		}
	
		#endregion Public Properties

		#region Public Methods

		IProjectInfo[] ISolutionInfo.GetProjects()
		{
			ISolution solution = CodeElementFactory.GetSolution(this);
			// Null means this info couldn't be resolved back to a solution.
			if (solution != null)
			{
				return CodeElementInfoFactory.GetProjectInfoArray(solution.Projects.GetArray());
			}
			return null;
		}

		protected override int CompareTo(IElementInfo elementInfo)
		{
			ISolutionInfo compValue = elementInfo as ISolutionInfo;
			if (compValue != null)
			{
				// Both checks use ordinal, case-sensitive string equality. When the other side is
				// also a SolutionInfo, both locations come from the same open solution, so the
				// name decides.
				if (_name != compValue.Name)
				{
					return -1;
				}
				if (((ISolutionInfo)this).Location != compValue.Location)
				{
					return -1;
				}
				return 0;
			}
			return -1;
		}

		#endregion Public Methods
	}
}
