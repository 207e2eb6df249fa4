/*
 * A concrete using member storing its parent, fully qualified name and key; the two-argument
 * constructor gives an empty key.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
	sealed class UsingMember:UsingMemberBase
	{
		public UsingMember(IUsing parent, string fullQualifiedName)
			:this(parent,fullQualifiedName,String.Empty)
		{
		}

		public UsingMember(IUsing parent, string fullQualifiedName, string key)
		{
			this.parent = parent;
			this.fullyQualifiedName = fullQualifiedName;
			this.key = key;
		}
	}
}
