/*
 * Wraps project, file and type objects from the code model so they can sit in sorted, displayed
 * lists, and holds one row of per-member metrics. Each wrapper keeps its model object and a name
 * string fixed at construction. ToString returns that string and CompareTo orders by it, so
 * wrappers sort by the text they show. MemberMetricsItem bundles the project and type wrappers, a
 * namespace, a member wrapper and four integer metrics, all settable after construction.
 */
using System;
using System.Text;

using TalreLio.CodeObjectModel;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Parser;

namespace TalreLio.CodeItRight.CodeMetrics
{
	public sealed class FileWrapper : IComparable
	{
		private IProjectFile _projectFile;
		/// <summary>
		/// Stays empty when the constructor is given a null file.
		/// </summary>
		private string _fileName = String.Empty;

		public FileWrapper(IProjectFile projectFile)
		{
			_projectFile = projectFile;
			if (projectFile != null)
			{
				_fileName = projectFile.Name;
			}
		}

		public IProjectFile ProjectFile
		{
			get
			{
				return _projectFile;
			}
		}

		public override string ToString()
		{
			return _fileName;
		}

		#region [ IComparable Members ]
		/// <summary>
		/// Compares this name with obj.ToString() using culture-sensitive string comparison, so obj
		/// may be another wrapper or a plain string; obj must not be null.
		/// </summary>
		int IComparable.CompareTo(object obj)
		{
			string compareValue = obj.ToString();
			int result = _fileName.CompareTo(compareValue);

			return result;
		}
		#endregion
	}

	public sealed class ProjectWrapper : IComparable
	{
		private IProject _project;
		private string _projectName = String.Empty;

		public ProjectWrapper(IProject project)
		{
			_project = project;
			if (_project != null)
			{
				_projectName = project.Name;
			}
		}

		public IProject Project
		{
			get
			{
				return _project;
			}
		}

		public override string ToString()
		{
			return _projectName;
		}

		/// <summary>
		/// Same ordering as the file wrapper: by name against obj.ToString().
		/// </summary>
		int IComparable.CompareTo(object obj)
		{
			string compareValue = obj.ToString();
			int result = _projectName.CompareTo(compareValue);

			return result;
		}
	}

	public sealed class TypeWrapper : IComparable
	{
		private IClassInterface _type;
		/// <summary>
		/// Stays empty unless a type, a project file and an ambience for that file are all present.
		/// </summary>
		private string _typeName = String.Empty;
		
		public TypeWrapper(IClassInterface type, IProjectFile projectFile)
		{
			_type = type;
			if (_type != null)
			{
				if (projectFile != null)
				{
					IAmbience ambience =
						TalreLio.Core.Services.AmbienceService.CurrentAmbience(projectFile);
					if (ambience != null)
					{
						// Requires the type to implement both IType and ITypeParameters, else the
						// casts throw; the name is the display name followed by the ambience's
						// text for the type parameters.
						_typeName = ((IType)_type).DisplayName + ambience.Convert(((ITypeParameters)_type).TypeParameters);
					}
				}
			}
		}

		public IClassInterface Type
		{
			get
			{
				return _type;
			}
		}

		public override string ToString()
		{
			return _typeName;
		}

		#region [ IComparable Members ]
		int IComparable.CompareTo(object obj)
		{
			string compareValue = obj.ToString();
			int result = _typeName.CompareTo(compareValue);

			return result;
		}
		#endregion
	}

	/// <summary>
	/// One row of member metrics; values are stored as given, with no range checks.
	/// </summary>
	public sealed class MemberMetricsItem
	{
		private string _ns;
		private MemberWrapper _memberWrapper;
		private TypeWrapper _typeWrapper;
		private ProjectWrapper _projectWrapper;
		private int _cyclomaticComplexity;
		private int _linesOfCodeCount;
		private int _statementsCount;
		private int _localsCount;

		public MemberMetricsItem(ProjectWrapper projectWrapper, string ns, TypeWrapper typeWrapper,
			MemberWrapper memberWrapper, int cyclomaticComplexity, int linesOfCode, int statementsCount, int localsCount)
		{
			_projectWrapper = projectWrapper;
			// A namespace that is null, empty or starts with '{' is dropped, leaving Namespace
			// null.
			if (ns != null)
			{
				if (ns.Length > 0)
				{
					if (ns[0] != '{')
					{
						_ns = ns;
					}
				}
			}
			_typeWrapper = typeWrapper;
			_memberWrapper = memberWrapper;
			_cyclomaticComplexity = cyclomaticComplexity;
			_linesOfCodeCount = linesOfCode;
			_statementsCount = statementsCount;
			_localsCount = localsCount;
		}

		public ProjectWrapper Project
		{
			get
			{
				return _projectWrapper;
			}
			set
			{
				_projectWrapper = value;
			}
		}

		public string Namespace
		{
			get
			{
				return _ns;
			}
			set
			{
				_ns = value;
			}
		}

		public TypeWrapper Type
		{
			get
			{
				return _typeWrapper;
			}
			set
			{
				_typeWrapper = value;
			}
		}

		public MemberWrapper Member
		{
			get
			{
				return _memberWrapper;
			}
			set
			{
				_memberWrapper = value;
			}
		}

		public int CyclomaticComplexity
		{
			get
			{
				return _cyclomaticComplexity;
			}
			set
			{
				_cyclomaticComplexity = value;
			}
		}

		public int LinesOfCode
		{
			get
			{
				return _linesOfCodeCount;
			}
			set
			{
				_linesOfCodeCount = value;
			}
		}

		public int StatementsCount
		{
			get
			{
				return _statementsCount;
			}
			set
			{
				_statementsCount = value;
			}
		}

		public int LocalsCount
		{
			get
			{
				return _localsCount;
			}
			set
			{
				_localsCount = value;
			}
		}
	}
}
