/*
 * Marks a property as configurable, at most once per property and inherited by overriding
 * properties, with a flag telling whether the property is predefined. The flag can only be set
 * through the constructor.
 */
using System;

using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.Core;

namespace TalreLio.CodeItRight.Sdk.Core.Rules {
  [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false), Serializable]
  public sealed class ConfigurablePropertyAttribute : Attribute {    
    bool _isPredefinedProperty;

    #region ConfigurablePropertyAttribute()
    /// <summary>
    /// This form leaves IsPredefinedProperty at its default of false.
    /// </summary>
    public ConfigurablePropertyAttribute() { }
    public ConfigurablePropertyAttribute(bool isPredefinedProperty) {
      this._isPredefinedProperty = isPredefinedProperty;
    }
    #endregion

    #region Properties
    public bool IsPredefinedProperty {
      get { return this._isPredefinedProperty; }      
    }
    #endregion
  }
}
