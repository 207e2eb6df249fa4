using System;
using TalreLio.CodeObjectModel.Reflection;
using System.IO;

namespace Parsing
{
	/// <summary>
	/// Anonymous method node
	/// </summary>
	internal class AnonymousMethod
		: CodeMethodBase
		, IAnonymousMethod
	{
		public AnonymousMethod()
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

		/// <summary>
		/// Gets parent anonymous method
		/// </summary>
		public IAnonymousMethod ParentAnonymousMethod
		{
			get
			{
				return parentAnonymousMethod;
			}
		}

		/// <summary>
		/// Gets parent expression
		/// </summary>
		public IExpression ParentExpression
		{
			get
			{
				return parentExpression;
			}
		}

		/// <summary>
		/// The parent fields are set only by derived types; in this class they stay null.
		/// </summary>
		protected IMember parentMember;
		protected IAnonymousMethod parentAnonymousMethod;
		protected IExpression parentExpression;

		// index
		private int index;
	}
}
