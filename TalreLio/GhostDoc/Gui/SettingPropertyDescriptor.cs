using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace TalreLio.GhostDoc.Gui
{
    /// <summary>
    /// One setting of the rule a <see cref="SettingsEditProxy"/> edits, with its editor and validator.
    /// </summary>
    public sealed class SettingPropertyDescriptor : PropertyDescriptor
    {
        private readonly Type propertyType;
        private readonly Assembly editorAssembly;

        public SettingPropertyDescriptor(Setting setting, Type propertyType, Assembly editorAssembly)
            : base(setting.Name, null)
        {
            Setting = setting;
            this.propertyType = propertyType;
            this.editorAssembly = editorAssembly;
        }

        public Setting Setting { get; private set; }

        public override string DisplayName
        {
            get { return Setting.DisplayText ?? Setting.Name; }
        }

        public override string Description
        {
            get { return Setting.Description; }
        }

        public override string Category
        {
            get { return Setting.Category; }
        }

        public override Type ComponentType
        {
            get { return typeof(SettingsEditProxy); }
        }

        public override Type PropertyType
        {
            get { return propertyType; }
        }

        public override bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// True for list settings, whose text is their items joined by commas.
        /// </summary>
        public bool IsEnumerable
        {
            get { return typeof(IList).IsAssignableFrom(propertyType); }
        }

        public override TypeConverter Converter
        {
            get { return IsEnumerable ? new ListTextConverter() : base.Converter; }
        }

        public bool Represents(Setting setting)
        {
            return setting != null && setting.Name == Setting.Name;
        }

        public override object GetValue(object component)
        {
            return Setting.Value;
        }

        public override void SetValue(object component, object value)
        {
            Setting.Value = value;
            OnValueChanged(component, EventArgs.Empty);
        }

        public override bool CanResetValue(object component)
        {
            return false;
        }

        public override void ResetValue(object component)
        {
        }

        public override bool ShouldSerializeValue(object component)
        {
            return true;
        }

        /// <summary>
        /// The setting's editor, named by its Editor attribute, from the editor assembly.
        /// </summary>
        public override object GetEditor(Type editorBaseType)
        {
            Type type = FindType(Setting.EditorTypeName);
            return type != null ? Activator.CreateInstance(type) : base.GetEditor(editorBaseType);
        }

        public SettingValidationResult Validate(SettingsEditProxy proxy)
        {
            return Validate(proxy, GetValue(proxy));
        }

        /// <summary>
        /// Checks a value with the setting's validator (its Validate(object) method); a setting without one accepts any value.
        /// </summary>
        public SettingValidationResult Validate(SettingsEditProxy proxy, object value)
        {
            Type type = FindType(Setting.ValidatorTypeName);
            if (type == null)
            {
                return SettingValidationResult.Success;
            }

            object validator = Activator.CreateInstance(type);
            return (SettingValidationResult)type.GetMethod("Validate", new[] { typeof(object) }).Invoke(validator, new[] { value });
        }

        private Type FindType(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            // TalreLio.LorvoLor is a second name of TalreLio.GhostDoc: a name under it that stands only under GhostDoc is found there.
            return editorAssembly.GetType(name) ?? typeof(Rule).Assembly.GetType(name) ?? Type.GetType(name)
                ?? (name.StartsWith("TalreLio.LorvoLor.") ? FindType("TalreLio.GhostDoc." + name.Substring("TalreLio.LorvoLor.".Length)) : null);
        }

        /// <summary>
        /// Shows a list as its items joined by commas.
        /// </summary>
        private sealed class ListTextConverter : TypeConverter
        {
            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
            {
                IList list = value as IList;
                if (destinationType != typeof(string) || list == null)
                {
                    return base.ConvertTo(context, culture, value, destinationType);
                }

                string[] items = new string[list.Count];
                for (int i = 0; i < list.Count; i++)
                {
                    items[i] = Convert.ToString(list[i], culture);
                }

                return string.Join(",", items);
            }
        }
    }
}
