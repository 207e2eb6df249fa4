using System;
using System.Collections;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
    public interface IVisualStudioInfo : IElementInfo, IComparable
    {
        object GetWindowsFormsDesignerProperty(string page, string propertyName);
        void SetWindowsFormsDesignerProperty(string page, string propertyName, object value);
    }
}
