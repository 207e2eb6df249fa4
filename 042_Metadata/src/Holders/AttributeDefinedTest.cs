using System;
using System.Reflection;

namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class AttributeDefinedTest
    {
        public static bool Call(ParameterInfo parameter, Type attributeType, bool inherit)
        {
            return parameter.IsDefined(attributeType, inherit);
        }
    }
}
