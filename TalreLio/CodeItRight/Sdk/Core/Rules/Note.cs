/*
 * A note holding an author, a text and a timestamp, either rebuilt from stored values or created
 * now for the current user. Write emits the three values as XML attributes, and the date uses the
 * same format string that the first constructor parses, so written notes can be read back.
 */
using System;
using System.Xml;
using System.Globalization;

using TalreLio.Core;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Sdk.Core.Rules {
  [Serializable]
  public sealed class Note {
    string _user = string.Empty;
    string _text = string.Empty;
    /// <summary>
    /// Stays MaxValue when the first constructor gets a null date string.
    /// </summary>
    DateTime _date = DateTime.MaxValue;

    #region Note()
    public Note(string user, string text, string dateString) {
      this._user = user;
      this._text = text;
      if (dateString != null) {
        // A non-null string that does not match the format makes ParseExact throw FormatException
        // out of the constructor.
        this._date = DateTime.ParseExact(dateString, "yyyy-MM-dd.HH.mm.ss.fff", DateTimeFormatInfo.InvariantInfo);
      }
    }
    public Note(string text) {
      // The author comes from the global property named "UserName", matched ignoring case; if the
      // service or the property is missing, the user stays empty.
      IPropertyService ps = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
      if (ps != null) {
        GlobalProperty[] gps = ps.GetGlobalProperties();
        if (gps != null) {
          foreach (GlobalProperty gp in gps) {
            if (string.Compare(gp.Name, "UserName", StringComparison.InvariantCultureIgnoreCase) == 0) {
              this._user = gp.Value;
              break;
            }
          }
        }
      }
      this._text = text;
      // Local time with millisecond precision once written by Write.
      this._date = DateTime.Now;
    }
    #endregion

    #region Properties

    #region User
    public string User {
      get { return this._user; }
    }
    #endregion

    #region Text
    public string Text {
      get { return this._text; }
    }
    #endregion

    #region Date
    public DateTime Date {
      get { return this._date; }
    }
    #endregion

    #endregion

    #region Methods
    
    /// <summary>
    /// Writes attributes only, so the caller must already have opened the element that will hold
    /// them.
    /// </summary>
    public void Write(XmlTextWriter writer) {
      writer.WriteAttributeString("user", this._user);
      writer.WriteAttributeString("text", this._text);
      writer.WriteAttributeString("date", this._date.ToString("yyyy-MM-dd.HH.mm.ss.fff", DateTimeFormatInfo.InvariantInfo));
    }
    #endregion
  }
}
