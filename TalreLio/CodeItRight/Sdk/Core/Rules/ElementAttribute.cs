/*
 * Attribute placed on fields that carries a display text and styling values held as strings and
 * numbers. Three chained constructors each add more settings on top of the previous one, and the
 * shortest sets the background to "White". GetElementAttributeByName looks up a field of a type by
 * its exact name through reflection and returns that field's attribute, or null when there is no
 * match.
 */
using System;
using System.Reflection;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.Services;

namespace TalreLio.CodeItRight.Sdk.Core.Rules {
  [AttributeUsage(AttributeTargets.Field)]
  public sealed class ElementAttribute : Attribute {
    #region Fields
    string _text = string.Empty;
    string _colorString = string.Empty;
    string _backgroundColorString = string.Empty;
    string _markerBackColorString = string.Empty;
    string _markerBorderColorString = string.Empty;
    /// <summary>
    /// The marker values stay at zero and the marker colors stay empty unless the eight-argument
    /// constructor is used.
    /// </summary>
    int _markerBorderThickness = 0;
    double _markerBorderOpacity = 0D;
    int _markerRectRadius = 0;
    #endregion
    
    #region ElementAttribute()
    public ElementAttribute(string text, string colorString) : base() {
      this._text = text;
      this._colorString = colorString;
      // Default background; the three-argument constructor calls this one first and then
      // overwrites it.
      this._backgroundColorString = "White";
    }
    public ElementAttribute(string text, string colorString, string backgroundColorString) : this(text, colorString) {
      this._backgroundColorString = backgroundColorString;
    }
    /// <summary>
    /// Runs the three-argument constructor first, which in turn runs the two-argument one, so text,
    /// color and background are set before the marker values.
    /// </summary>
    public ElementAttribute(string text, string colorString, 
                            string backgroundColorString, string markerBackColorString, 
                            string markerBorderColorString, int markerBorderThickness,
                            double markerBorderOpacity, int markerRectRadius)
    : this(text, colorString, backgroundColorString) {
      this._markerBackColorString = markerBackColorString;
      this._markerBorderColorString = markerBorderColorString;
      this._markerBorderThickness = markerBorderThickness;
      this._markerBorderOpacity = markerBorderOpacity;
      this._markerRectRadius = markerRectRadius;
    }
    #endregion

    #region Properties

    #region Text
    public string Text {
      get { return this._text; }
    }
    #endregion

    #region ColorString
    public string ColorString {
      get { return this._colorString; }
    }
    #endregion

    #region BackgroundColorString
    public string BackgroundColorString {
      get { return this._backgroundColorString; }
    }
    #endregion

    #region ElementAttribute.MarkerBackColorString
    public string MarkerBackColorString {
      get { return this._markerBackColorString; }
    }
    #endregion

    #region MarkerBorderColorString
    public string MarkerBorderColorString {
      get { return this._markerBorderColorString; }
    }
    #endregion

    #region MarkerBorderThickness
    public int MarkerBorderThickness {
      get { return this._markerBorderThickness; }
    }
    #endregion

    #region MarkerBorderOpacity
    public double MarkerBorderOpacity {
      get { return this._markerBorderOpacity; }
    }
    #endregion

    #region MarkerRectRadius
    public int MarkerRectRadius {
      get { return this._markerRectRadius; }
    }
    #endregion

    #endregion

    #region Methods
    /// <summary>
    /// Returns null without any reflection when type or name is null, or when name is empty; for
    /// example, a name of "" returns null straight away.
    /// </summary>
    public static ElementAttribute GetElementAttributeByName(Type type, string name) {
      try {
        if (type != null) {
          if(name != null) {
            if (name.Length > 0) {
              // GetFields with no binding flags returns only public fields, so non-public fields
              // are never matched.
              FieldInfo[] fis = type.GetFields();
              foreach (FieldInfo fi in fis) {
                Attribute[] atts = Attribute.GetCustomAttributes(fi, typeof(ElementAttribute));
                foreach (Attribute att in atts) {
                  // Name comparison is ordinal and case-sensitive, and only fields that carry the
                  // attribute reach this test; the first match ends the search.
                  if (fi.Name.Equals(name)) {
                    return (ElementAttribute)att;
                  }
                }
              }
            }
          }
        }
      } catch(Exception ex) {
        // Any exception during the lookup is passed to the handled-exception service, and the
        // method then falls through and returns null.
        IHandledExceptionService exService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
        exService.HandledExceptionHandler(ex);
      }
      return null;
    }
    #endregion
  }
}
