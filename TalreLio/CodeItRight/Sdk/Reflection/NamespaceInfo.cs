/*
 * Captures a namespace as a serializable snapshot holding its fully qualified name and its project
 * infos, both read from a live INamespace at construction. Name is derived from the stored full
 * name rather than kept on its own. GetTypes maps the snapshot back to a live namespace through
 * CodeElementFactory and returns null when none matches.
 */
namespace TalreLio.CodeItRight.Sdk.Reflection
{
	using System;
	using System.Runtime.Serialization;

	using TalreLio.CodeItRight.Sdk.Core.Reflection;
	using TalreLio.Core.Services;

	using TalreLio.CodeObjectModel.Reflection;

	[Serializable]
	public class NamespaceInfo : CodeElementInfo, INamespaceInfo, ISerializable
	{
		string _fullyQualifiedName;
		IProjectInfo[] _projects;

		public NamespaceInfo(INamespace ns)
		{
			_fullyQualifiedName = ns.FullyQualifiedName;
			_projects = CodeElementInfoFactory.GetProjectInfoArray(ns.Projects.GetArray());
		}

		/// <summary>
		/// Reads the same two keys that GetObjectData writes; renaming a key on one side alone
		/// breaks deserialization.
		/// </summary>
		protected NamespaceInfo(SerializationInfo info, StreamingContext context)
		{
			_fullyQualifiedName = (string)info.GetValue("_fullyQualifiedName", typeof(string));
			_projects = (IProjectInfo[])info.GetValue("_projects", typeof(IProjectInfo[]));
		}

		public override string Name
		{
			get
			{
				if (_fullyQualifiedName == null)
					return null;
				// Returns the part after the last dot, so "A.B.C" gives "C"; a name with no dot is
				// returned whole.
				int index = _fullyQualifiedName.LastIndexOf('.');
				if (index >= 0)
					return _fullyQualifiedName.Substring(index + 1);
				return _fullyQualifiedName;
			}
			set
			{
				if (_fullyQualifiedName == null)
					_fullyQualifiedName = value;
				int index = _fullyQualifiedName.LastIndexOf('.');
				if (index < 0) {
					_fullyQualifiedName = value;
					return;
				}
				// Keeps the prefix through the last dot and swaps only the final part, so "A.B.C"
				// set to "D" becomes "A.B.D".
				_fullyQualifiedName = _fullyQualifiedName.Substring(0, index + 1) + value;
			}
		}

		public override string FullyQualifiedName
		{
			get { return _fullyQualifiedName; }
		}

		IProjectInfo[] INamespaceInfo.Projects
		{
			get { return _projects; }
		}

		public ITypeInfo[] GetTypes()
		{
			INamespace ns = CodeElementFactory.GetNamespace(this);
			if (ns != null) {
				IType[] types = ns.InnerTypes.GetArray();
				return CodeElementInfoFactory.GetTypeInfoArray(types);
			}
			return null;
		}

		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("_fullyQualifiedName", _fullyQualifiedName, typeof(string));
			info.AddValue("_projects", _projects, typeof(IProjectInfo[]));
		}

		/// <summary>
		/// Yields 0 only for another namespace info with an equal full name; every other case,
		/// including a different kind of element, yields -1.
		/// </summary>
		protected override int CompareTo(IElementInfo elementInfo)
		{
			INamespaceInfo nsInfo = elementInfo as INamespaceInfo;
			if (nsInfo != null) {
				if (_fullyQualifiedName != nsInfo.FullyQualifiedName)
					return -1;
				return 0;
			}
			return -1;
		}
	}
}
