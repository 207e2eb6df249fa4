using System;
using System.Text;
using System.Security.Permissions;
using System.Runtime.Serialization;
using System.Diagnostics.CodeAnalysis;
using TalreLio.Util;

namespace TalreLio.CodeObjectModel.Reflection
{
	/// <summary>
	/// Exception wrapper.
	/// </summary>
	[Serializable()]
	public sealed class ParserException : Exception
	{
		/// <summary>
		/// Local storage of the exception line.
		/// </summary>
		private int _line = -1;
		/// <summary>
		/// Local storage of the exception column.
		/// </summary>
		private int _column = -1;
		/// <summary>
		/// Local storage of the exception file name.
		/// </summary>
		private string _fileName = string.Empty;
		/// <summary>
		/// Local storage of the exception line string.
		/// </summary>
		private string _lineString = string.Empty;
		/// <summary>
		/// Local storage of the exception inner call stack.
		/// </summary>
		private string _innerCallStack = string.Empty;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="ParserException"/> class.
		/// </summary>
		public ParserException()
		{
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="ParserException"/> class.
		/// </summary>
		/// <param name="text">The text of the message.</param>
		public ParserException(string text) : base(text)
		{
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="ParserException"/> class.
		/// </summary>
		/// <param name="text">The exception message.</param>
		/// <param name="ex">The inner exception.</param>
		public ParserException(string text, Exception ex) : base(text, ex)
		{
		}
		
		/// <summary>
		/// Deserialization.
		/// </summary>
		/// <param name="info">The serialization information.</param>
		/// <param name="context">The streaming context.</param>
		protected ParserException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ParserException"/> class.
		/// </summary>
		/// <param name="message">The exception message.</param>
		/// <param name="unit">The compilation unit.</param>
		public ParserException(string message, ICompilationUnit unit) : base(message)
		{
			// Without a compilation unit the position fields keep their defaults of -1 and the
			// file name and line text stay empty.
			if (unit != null)
			{
				// Any exception thrown while reading the unit is swallowed, so building this
				// exception never throws itself; fields already assigned before the failure keep
				// their values.
				try
				{
					// Line and column come from the token after the failure point, so they mark
					// where the parser stopped rather than where the faulty construct began.
					if (unit.NextToken != null)
					{
						_line   = unit.NextToken.Region.StartLine;
						_column = unit.NextToken.Region.StartColumn;
					}
					if (unit.ProjectFile != null)
					{
						_fileName = unit.ProjectFile.FullName;
					}
					// This may store null, which ToString checks for.
					_lineString = unit.ProjectItemLine;
				}
				catch
				{
				}
			}
		}

		#region Properties
		
		/// <summary>
		/// Returns the exception line.
		/// </summary>
		public int Line
		{
			get
			{
				return _line;
			}
		}
		
		/// <summary>
		/// Returns the exception column.
		/// </summary>
		public int Column
		{
			get
			{
				return _column;
			}
		}
		
		/// <summary>
		/// Returns the exception file name. 
		/// NULL if the exception isn't related to a file.
		/// </summary>
		public string FileName
		{
			get
			{
				return _fileName;
			}
		}
		
		/// <summary>
		/// Returns the source code representation of the line of the exception.
		/// </summary>
		public string LineString
		{
			get  
			{ 
				return _lineString;
			}
		}

		/// <summary>
		/// The stack trace where the exception occured.
		/// </summary>
		public string InnerCallStack
		{
			get
			{
				return _innerCallStack;
			}
			set
			{
				_innerCallStack = value;
			}
		}
		#endregion
	
		#region ISerializable Members

		/// <summary>
		/// Extends the serialization information by information about the exception.
		/// </summary>
		/// <param name="info">The serialization information to extend.</param>
		/// <param name="context">The streaming context with information about the source and/or destination of the serialized stream associated with exception.</param>
		[SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Only the base data is written, so line, column, file name, line text and inner call
			// stack are lost on a serialization round trip.
			base.GetObjectData(info, context);
		}
		
		#endregion

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents the exception.
		/// </summary>
		///	<returns>
		/// A <see cref="System.String"/> that represents the exception.
		/// </returns>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(base.ToString());

			// A null or empty file name adds nothing, so the text shows only the position and line
			// text that are known.
			if (_fileName != null)
			{
				if (_fileName.Length > 0)
				{
					sb.AppendFormat(", FileName: {0}\r\n", _fileName);
				}
			}
			// -1 means the position was never set; for example line 12 with column -1 prints
			// "Line: 12" and no column.
			if (_line != -1)
			{
				// Formatted with a fixed culture so the number reads the same whatever the user's
				// locale.
				sb.AppendFormat("Line: {0}", _line.ToString(StrUtilities.UsCulture));
			}
			if (_column != -1)
			{
				sb.AppendFormat(", Col: {0}", _column.ToString(StrUtilities.UsCulture));
			}
			
			if (_lineString != null)
			{
				if (_lineString.Length > 0)
				{
					sb.AppendFormat(",\r\nLine text: \"{0}\"\r\n", _lineString);
				}
			}
			
			if (_innerCallStack != null)
			{
				if (_innerCallStack.Length > 0)
				{
					sb.AppendFormat("Stack Trace :\r\n{0}", _innerCallStack);
				}
			}
			return sb.ToString();
		}
	}
}
