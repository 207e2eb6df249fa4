/*
 * Base for parsed anonymous methods. It keeps links to the enclosing member, anonymous method and
 * expression, which subclasses set and callers read, plus a settable index.
 */
using System.IO;
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
	internal class ParsedMemberBase : MethodDeclaration2, IAnonymousMethod
	{
		protected IMember parentMember;
		protected IAnonymousMethod parentAnonymousMethod;
		protected IExpression parentExpression;

		private int index;

		public ParsedMemberBase()
		{
		}

		public int Index
		{
			get { return this.index; }
			set { this.index = value; }
		}

		public IMember ParentMember
		{
			get { return this.parentMember; }
		}

		public IAnonymousMethod ParentAnonymousMethod
		{
			get { return this.parentAnonymousMethod; }
		}

		public IExpression ParentExpression
		{
			get { return this.parentExpression; }
		}

		#region Serializing
		/// <summary>
		/// Writes nothing, so these members serialize no child data.
		/// </summary>
		public override void SerializeChildren(BinaryWriter writer)
		{
		}
		#endregion
	}
}
