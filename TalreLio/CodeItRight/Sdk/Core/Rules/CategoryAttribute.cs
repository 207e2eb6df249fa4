/*
 * Class attribute giving a rule class a category name; the only constructor always replaces the
 * field's initial value.
 */
using System;

namespace TalreLio.CodeItRight.Sdk.Core.Rules {
  [AttributeUsage(AttributeTargets.Class)]
  public sealed class CategoryAttribute : Attribute {
    string _category = "TalreLio.Other";

    public CategoryAttribute(string category) {
      this._category = category;
    }

    public string Category {
      get { return this._category; }
    }
  }
}
