/*
 * Captures a parameter's modifier, type name and name, together with its starting position, for
 * use while editing a parameter list. It also carries a removed flag that callers set and query. A
 * null parameter leaves all three strings empty.
 */
using System;

namespace TalreLio.CodeObjectModel.Reflection
{
  public sealed class RefactorParameter
  {
    private IParameter _parameter;
    private int _originalIndex;
    private string _modifier = string.Empty;
    private string _type = string.Empty;
    private string _paramName = string.Empty;		
    private bool _removed;

    public RefactorParameter(IParameter parameter, int index)
    {
      _parameter = parameter;
      _originalIndex = index;
      // The first matching flag wins in the order Optional, Out, Params, Ref, so a parameter that
      // is both optional and ref gets "Optional".
      if (parameter != null)
      {
        if (parameter.IsOptional)
        {
          _modifier = "Optional";
        }
        else if (parameter.IsOut)
        {
          _modifier = "Out";
        }
        else if (parameter.IsParams)
        {
          _modifier = "Params";
        }
        else if (parameter.IsRef)
        {
          _modifier = "Ref";
        }
        _type = parameter.ReturnType.FullyQualifiedName;
        _paramName = parameter.Name;
      }
    }

    public string Modifier
    {
      get
      {
        return _modifier;
      }
    }

    public string Type
    {
      get
      {
        return _type;
      }
    }

    public string ParameterName
    {
      get
      {
        return _paramName;
      }
    }

    public IParameter Parameter
    {
      get
      {
        return _parameter;
      }
    }

    public int OriginalIndex
    {
      get
      {
        return _originalIndex;
      }
    }

    public bool IsRemoved()
    {
      return _removed;
    }

    public void SetRemovedStatus(bool markRemoved)
    {
      _removed = markRemoved;
    }
  }
}
