/*
 * Abstract base for serializable member snapshots, holding the member's name and its declaring
 * type info. It supplies the name, the fully qualified name, custom serialization and a
 * name-and-parent comparison, which MemberInfo builds on.
 */
using System;
using System.Runtime.Serialization;

using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeObjectModel.Reflection;


namespace TalreLio.CodeItRight.Sdk.Reflection
{
	#region MemberCodeElementInfo
	[Serializable]
	public abstract class MemberCodeElementInfo : CodeElementInfo, TalreLio.CodeItRight.Sdk.Core.Reflection.ICodeElementInfo, ISerializable
	{
		protected internal string _name;
		protected internal TalreLio.CodeItRight.Sdk.Core.Reflection.ITypeInfo _parent;

		public MemberCodeElementInfo(IMember member) 
		{
			_name = member.Name;
			_parent = CodeElementInfoFactory.GetTypeInfo(member.Parent);
		}
		
		/// <summary>
		/// Reads the same keys that GetObjectData writes, so the two must be renamed together.
		/// </summary>
		protected MemberCodeElementInfo(SerializationInfo info, StreamingContext context)
		{
			_name = (string)info.GetValue("_name", typeof(string));
			_parent	= (TalreLio.CodeItRight.Sdk.Core.Reflection.ITypeInfo)info.GetValue("_parent", typeof(TalreLio.CodeItRight.Sdk.Core.Reflection.ITypeInfo));
		}

		#region ICodeElementInfo Member

		public override string Name 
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

		/// <summary>
		/// Reading Parent refreshes the cached parent first. With a parent named N.C and a member M
		/// the result is N.C.M. With no parent it is the bare name, and with a parent but no name
		/// it is null.
		/// </summary>
		public override string FullyQualifiedName 
		{
			get
			{
				if (Parent == null)
				{
					return _name;
				}
				else
				{
					if (_name == null)
					{
						return null;
					}
					return _parent.FullyQualifiedName + "." + _name;
				}
			}
		}

		public TalreLio.CodeItRight.Sdk.Core.Reflection.ITypeInfo Parent 
		{
			get
			{
				// Each read replaces the cached parent with what ChangedCodeElementInfoFactory
				// returns for it, so later uses of _parent see that result.
				_parent = ChangedCodeElementInfoFactory.GetChangedCodeElementInfo(_parent) as TalreLio.CodeItRight.Sdk.Core.Reflection.ITypeInfo;
				return _parent;
			}
		}
		#endregion
	
		#region ISerializable Member
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("_name", _name, typeof(System.String));
			info.AddValue("_parent", Parent, typeof(TalreLio.CodeItRight.Sdk.Core.Reflection.ITypeInfo));
		}
		#endregion

		#region IComparable Member

		protected override int CompareTo(IElementInfo elementInfo)
		{
			TalreLio.CodeItRight.Sdk.Core.Reflection.IMemberInfo member = elementInfo as TalreLio.CodeItRight.Sdk.Core.Reflection.IMemberInfo;
			if (member != null)
			{
				if (member.Name != Name)
				{
					return -1;
				}

				if (_parent != null)
				{
					int value = _parent.CompareTo(member.Parent);
					if (value != 0)
					{
						return value;
					}
				}

				return 0;
			}
			
			return -1;
		}

		#endregion
	}
	#endregion
}
