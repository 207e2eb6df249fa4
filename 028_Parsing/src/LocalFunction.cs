using System;
using TalreLio.CodeObjectModel.Reflection;
using System.IO;

namespace Parsing
{
	/// <summary>
	/// Local function node
	/// </summary>
	internal class LocalFunction
		: CodeMethodBase
		, ILocalFunction
	{
		/// <summary>
		/// This is protected so that derived nodes can set the owner; the class itself never
		/// assigns it.
		/// </summary>
		protected IMember parentMember;

		public LocalFunction()
		{
		}

		/// <summary>
		/// Writes content into <see cref="System.IO.BinaryWriter"/> including open/close signature
		/// </summary>
		public override void WriteBinary(BinaryWriter writer)
		{
		}

		/// <summary>
		/// Gets and sets index in parent member
		/// </summary>
		public int Index
		{
			get
			{
				return index;
			}
			set
			{
				index = value;
			}
		}

		/// <summary>
		/// Gets parent member
		/// </summary>
		public IMember ParentMember
		{
			get
			{
				return parentMember;
			}
		}

		// index
		private int index;
	}
}
