/*
 * Parses the date from a MM/dd/yyyy string with invariant culture; any failure, including a null
 * string, is swallowed and Date stays DateTime.MinValue.
 */
using System;
using System.Globalization;

namespace TalreLio.CodeItRight.Sdk.Core.Rules {
  [AttributeUsage(AttributeTargets.Class)]
  public sealed class ModificationDateAttribute : Attribute {
    DateTime _date = DateTime.MinValue;

    public ModificationDateAttribute(string dateString) {
      try {
        this._date = DateTime.ParseExact(dateString, "MM/dd/yyyy", DateTimeFormatInfo.InvariantInfo);
      } catch { }      
    }

    public DateTime Date {
      get { return this._date; }
    }
  }
}
