using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;

namespace TalreLio.CodeItRight.Sdk.Core.Utils
{
    /// <summary>
    /// The texts shown for enum values: a member's Description attribute, or else its name. A value
    /// that several members share (another spelling of one member) counts once, under the member
    /// declared first.
    /// </summary>
    public static class EnumDescriptionConverter
    {
        /// <summary>
        /// The description of every member, in the order of GetEnumValues.
        /// </summary>
        public static string[] GetEnumDescriptions(Type enumType)
        {
            Array values = GetEnumValues(enumType);
            string[] descriptions = new string[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                descriptions[i] = GetDescription((Enum)values.GetValue(i));
            }
            return descriptions;
        }

        public static Array GetEnumValues(Type enumType)
        {
            ArrayList values = new ArrayList();
            foreach (FieldInfo member in enumType.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                object value = member.GetValue(null);
                if (!values.Contains(value))
                {
                    values.Add(value);
                }
            }
            return values.ToArray(enumType);
        }

        public static string GetDescription(Enum value)
        {
            string name = value.ToString();
            FieldInfo field = value.GetType().GetField(name);
            foreach (FieldInfo member in value.GetType().GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (value.Equals(member.GetValue(null)))
                {
                    field = member;
                    name = member.Name;
                    break;
                }
            }
            if (field != null)
            {
                DescriptionAttribute description =
                    (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
                if (description != null)
                {
                    return description.Description;
                }
            }
            return name;
        }
    }
}
