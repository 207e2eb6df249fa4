/*
 * Reports a parse failure, optionally tagged with the position, file and source text taken from a
 * compilation unit. Line and column stay -1, and the strings stay empty, when that information is
 * not supplied. ToString appends whichever of these details are present after the standard
 * exception text.
 */
using System;
using System.Text;
using System.Security.Permissions;
using System.Runtime.Serialization;

namespace TalreLio.CodeObjectModel.Reflection
{
  [Serializable()]
  public sealed class ParserException : Exception
  {
    private int _line = -1;
    private int _column = -1;
    private string _fileName = string.Empty;
    private string _lineString = string.Empty;
    private string _innerCallStack = string.Empty;

    #region Constructors
    public ParserException() : base()
    {
    }

    public ParserException(string text) : base(text)
    {
    }

    public ParserException(string text, Exception ex) : base(text, ex)
    {
    }

    protected ParserException(SerializationInfo info, StreamingContext context) : 
      base (info, context) 
    {
    }

    /// <summary>
    /// Any exception while reading the unit is swallowed, so fields read before the failure keep
    /// their values and the rest stay at their defaults.
    /// </summary>
    public ParserException(string message, ICompilationUnit unit)
      : base(message)
    {
      if (unit != null)
      {
        try
        {
          if (unit.NextToken != null)
          {
            _line = unit.NextToken.Region.StartLine;
            _column = unit.NextToken.Region.StartColumn;
          }
          if (unit.ProjectFile != null)
          {
            _fileName = unit.ProjectFile.FullName;
          }
          _lineString = unit.ProjectItemLine;
        }
        catch { }
      }
    }
    #endregion

    #region Public Props
    public int Line
    {
      get 
      {
        return _line;
      }
    }

    public int Column
    {
      get
      {
        return _column;
      }
    }

    public string FileName
    {
      get
      {
        return _fileName;
      }
    }

    public string LineString
    {
      get
      {
        return _lineString;
      }
    }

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

    #region ISerializable Implementation
    /// <summary>
    /// Callers must hold the serialization-formatter permission. The data written is what the base
    /// class writes.
    /// </summary>
    [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter=true)]
    public override void GetObjectData( SerializationInfo info, StreamingContext context )
    {
      base.GetObjectData (info, context);
    }
    #endregion 

    public override string ToString()
    {
      StringBuilder str = new StringBuilder();

      str.Append(base.ToString());

      if (_fileName != null)
      {
        if (_fileName.Length > 0)
        {
          str.AppendFormat(", FileName: {0}\r\n", _fileName);
        }        
      }
      if (_line != -1)
      {
        str.AppendFormat("Line: {0}", _line.ToString());
      }
      if (_column != -1)
      {
        str.AppendFormat(", Col: {0}", _column.ToString());
      }
      if (_lineString != null)
      {
        if (_lineString.Length > 0)
        {
          str.AppendFormat(",\r\nLine text: \"{0}\"\r\n", _lineString);
        }
      }
      if (_innerCallStack != null)
      {        
        if (_innerCallStack.Length > 0)
        {
          str.AppendFormat("Stack Trace :\r\n{0}", _innerCallStack);
        }
      }

      return str.ToString();
    }
  }
}
