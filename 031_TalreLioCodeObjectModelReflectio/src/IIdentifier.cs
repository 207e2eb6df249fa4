/*
 * Defines an identifier: read-only name and namespace, settable region, type flags, definition and
 * parent, plus cloning.
 */
#region Using Directives

using System;

#endregion // Using Directives

namespace TalreLio.CodeObjectModel.Reflection
{
	public interface IIdentifier : ISerializable, ICloneable
	{
		string Name
		{
			get;
		}

		string NameSpace
		{
			get;
		}

		IRegion Region
		{
			get;
			set;
		}

		IdentifierType Type
		{
			get;
			set;
		}

		object Definition
		{
			get;
			set;
		} 
		object Parent
		{
			get;
			set;
		}
	}
}
