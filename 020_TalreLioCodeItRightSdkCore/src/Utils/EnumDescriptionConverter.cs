using System;
using System.ComponentModel;
using System.Reflection;

namespace TalreLio.CodeItRight.Sdk.Core.Utils
{
    /// <summary>
    /// The texts shown for enum values: a member's Description attribute, or else its name.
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
            return Enum.GetValues(enumType);
        }

        public static string GetDescription(Enum value)
        {
            string name = value.ToString();
            FieldInfo field = value.GetType().GetField(name);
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
