/*
 * Captures a code block as a serializable snapshot of its statement type, member, parent statement
 * and position, from which CodeElementFactory.GetBlock later finds the live block again. The
 * constructor works out the position once. Region and GetStatements resolve the live block on
 * every call and wrap what they find as info objects. Comment passes the resolved block and the
 * member's project file to SaveCommentedCodeCommand, and CompareTo matches blocks on the same four
 * captured values.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Sdk.Commands;
using TalreLio.CodeItRight.Sdk.Core.Reflection;

namespace TalreLio.CodeItRight.Sdk.Reflection
{
	[Serializable]
	public class BlockInfo : ElementInfo, IBlockInfo
	{
		#region Variables

		private StatementType _statementType;
		private IMemberInfo _memberInfo;
		private IStatementInfo _parent;
		private int _index;

		#endregion

		#region Constructors

		/// <summary>
		/// A null block leaves every field at its default, so Index is 0 and Member and Parent are
		/// null.
		/// </summary>
		public BlockInfo(IBlock block)
		{
			if(block != null)
			{
				_statementType = block.StatementType;
				_memberInfo = CodeElementInfoFactory.GetMemberInfo(block.Member);

				if(block.Parent != null)
				{
					_parent = CodeElementInfoFactory.GetStatementInfo(block.Parent);
				}

				// The index is the block's position in its parent's statements or, with no parent,
				// in the member's body; it stays 0 when the block is not an IStatement or no
				// collection applies.
				_index = 0;

				if(block.Parent != null)
				{
					IStatement stmt = block as IStatement;

					if(stmt != null && block.Parent.Statements != null)
					{
						_index = block.Parent.Statements.IndexOf(stmt);
					}
				}
				else if(block.Member != null)
				{
					IMethod method = block.Member as IMethod;

					if(method != null)
					{
						IStatement stmt = block as IStatement;

						if(stmt != null)
						{
							if(method.Block != null && method.Block.Statements != null)
							{
								_index = method.Block.Statements.IndexOf(stmt);
							}
						}
					}

					IPropertyBase property = block.Member as IPropertyBase;

					if(property != null)
					{
						// Getter and setter statements are joined into one list, getter first, so
						// a block that is the first setter statement after two getter statements
						// gets index 2; events below join add and remove statements the same way.
						StatementCollection stmts = new StatementCollection();

						if(property.GetBlock != null)
						{
							stmts.AddRange(property.GetBlock.Statements);
						}
						if(property.SetBlock != null)
						{
							stmts.AddRange(property.SetBlock.Statements);
						}

						IStatement stmt = block as IStatement;

						if(stmt != null)
						{
							_index = stmts.IndexOf(stmt);
						}
					}

					IEvent e = block.Member as IEvent;

					if(e != null)
					{
						StatementCollection stmts = new StatementCollection();

						if(e.AddBlock != null)
						{
							stmts.AddRange(e.AddBlock.Statements);
						}
						if(e.RemoveBlock != null)
						{
							stmts.AddRange(e.RemoveBlock.Statements);
						}

						IStatement stmt = block as IStatement;

						if(stmt != null)
						{
							_index = stmts.IndexOf(stmt);
						}
					}
				}
			}
		}

		#endregion

		#region Properties

		int IBlockInfo.Index
		{
			get
			{
				return _index;
			}
		}

		StatementType IBlockInfo.StatementType
		{
			get
			{
				return _statementType;
			}
		}

		IMemberInfo IBlockInfo.Member
		{
			get
			{
				return _memberInfo;
			}
		}

		IStatementInfo IBlockInfo.Parent
		{
			get
			{
				return _parent;
			}
		}

		IRegionInfo IBlockInfo.Region
		{
			get
			{
				IBlock block = CodeElementFactory.GetBlock(this);

				if(block != null && block.Region != null)
				{
					return CodeElementInfoFactory.GetRegionInfo(block.Region);
				}

				return null;
			}
		}

		#endregion

		#region Methods

		IStatementInfo[] IBlockInfo.GetStatements()
		{
			IBlock block = CodeElementFactory.GetBlock(this);

			if(block != null && block.Statements != null)
			{
				return CodeElementInfoFactory.GetStatementInfoArray(block.Statements);
			}

			return null;
		}

		void IBlockInfo.Comment()
		{
			IProjectFile projectFile;
			object value;

			// The project file is found through the member this block belongs to, and nothing is
			// saved when either it or the live block cannot be found.
			CodeElementInfo.FindCodeElementAndProjectFile(_memberInfo, out value, out projectFile);

			IBlock block = CodeElementFactory.GetBlock(this);

			if(block != null && projectFile != null)
			{
				using(SaveCommentedCodeCommand cmd = new SaveCommentedCodeCommand(block, projectFile))
				{
					cmd.Run();
				}
			}
		}

		/// <summary>
		/// Statement type and index must match exactly or the result is -1; member and parent are
		/// compared only when this instance has them.
		/// </summary>
		protected override int CompareTo(IElementInfo elementInfo)
		{
			IBlockInfo blockInfo = elementInfo as IBlockInfo;

			if(blockInfo != null)
			{
				if(_statementType != blockInfo.StatementType)
				{
					return -1;
				}

				if(_index != blockInfo.Index)
				{
					return -1;
				}

				if(_memberInfo != null)
				{
					int value = _memberInfo.CompareTo(blockInfo.Member);

					if(value != 0)
					{
						return value;
					}
				}

				if(_parent != null)
				{
					return _parent.CompareTo(blockInfo.Parent);
				}

				return 0;
			}

			return -1;
		}

		#endregion
	}
}
