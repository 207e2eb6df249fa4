using System;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Reflection;

namespace TalreLio.CodeItRight.Sdk.Reflection
{
	/// <include file='Documentation/SdkRefManDoc.xml' path='Documentation/Members[@name="RegionInfo"]/ClassInfo/*' />
	[Serializable()]
	public class RegionInfo : IRegionInfo
	{
		/// <summary>
		/// Supporting member for <seealso cref="StartLine">StartLine</seealso> property.
		/// </summary>
		private int			_startLine			= 0;
		/// <summary>
		/// Supporting member for <seealso cref="StartColumn">StartColumn</seealso> property.
		/// </summary>
		private int			_startColumn		= 0;
		/// <summary>
		/// Supporting member for <seealso cref="StartOffset">StartOffset</seealso> property.
		/// </summary>
		private int			_startOffset		= 0;
		/// <summary>
		/// Supporting member for <seealso cref="EndLine">EndLine</seealso> property.
		/// </summary>
		private int			_endLine			= 0;
		/// <summary>
		/// Supporting member for <seealso cref="EndColumn">EndColumn</seealso> property.
		/// </summary>
		private int			_endColumn			= 0;
		/// <summary>
		/// Supporting member for <seealso cref="EndOffset">EndOffset</seealso> property.
		/// </summary>
		private int			_endOffset			= 0;

		/// <summary>
		/// Initializes an instance of the class from start and end positions.
		/// </summary>
		/// <param name="startLine">The start line of the region.</param>
		/// <param name="startColumn">The start column of the region.</param>
		/// <param name="endLine">The end line of the region.</param>
		/// <param name="endColumn">The end column of the region.</param>
		public RegionInfo(int startLine, int startColumn, int endLine, int endColumn) 
		{
			_startLine = startLine;
			_startColumn = startColumn;
			_endLine = endLine;
			_endColumn = endColumn;
		}

		/// <summary>
		/// Initializes an instance of the class from a IRegion object.
		/// </summary>
		/// <param name="region">A region object that represents
		/// the start and the end of a block of code.</param>
		/// <include file='Documentation/SdkRefManDoc.xml' path='Documentation/Members[@name="RegionInfo"]/Constructor[1]/*' />
		public RegionInfo(IRegion region)
		{
			_startLine = region.StartLine;
			_startColumn = region.StartColumn;
			_startOffset = region.StartOffset;
			_endLine = region.EndLine;
			_endColumn = region.EndColumn;
			_endOffset = region.EndOffset;
		}

		int IRegionInfo.StartLine 
		{
			get 
			{
				return _startLine;
			}
			set
			{
				_startLine = value;
			}
		}

		int IRegionInfo.StartColumn 
		{
			get 
			{
				return _startColumn;
			}
			set
			{
				_startColumn = value;
			}
		}

		int IRegionInfo.StartOffset 
		{
			get 
			{
				return _startOffset;
			}
			set
			{
				_startOffset = value;
			}
		}
			
		int IRegionInfo.EndLine
		{
			get 
			{
				return _endLine;
			}
			set
			{
				_endLine = value;
			}
		}

		int IRegionInfo.EndColumn 
		{
			get 
			{
				return _endColumn;
			}
			set
			{
				_endColumn = value;
			}
		}

		int IRegionInfo.EndOffset 
		{
			get 
			{
				return _endOffset;
			}
			set
			{
				_endOffset = value;
			}
		}

		/// <summary>
		/// A shallow copy is enough because every field is an int.
		/// </summary>
		object ICloneable.Clone()
		{
			return this.MemberwiseClone();
		}

		int IComparable.CompareTo(object value)
		{
			// A non-region argument becomes null and compares as -1.
			return this.CompareTo(value as IRegionInfo);
		}

		/// <summary>
		/// Tests whether one IRegionInfo instance covers the same lines and 
		/// columns as another IRegionInfo instance.
		/// </summary>
		/// <param name="compValue">An IRegionInfo object to compare</param>
		/// <returns>
		/// 0 if the current instance is equal to the value parameter, otherwise -1.
		/// </returns>
		protected virtual int CompareTo(IRegionInfo compValue)
		{
			if (compValue != null)
			{
				if (_startLine != compValue.StartLine)
				{
					return -1;
				}
				if (_startColumn != compValue.StartColumn)
				{
					return -1;
				}
				if (_endLine != compValue.EndLine)
				{
					return -1;
				}
				if (_endColumn != compValue.EndColumn)
				{
					return -1;
				}
				return 0;
			}
			return -1;
		}
	}
}
