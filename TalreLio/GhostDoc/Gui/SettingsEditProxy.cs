using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace TalreLio.GhostDoc.Gui
{
    /// <summary>
    /// Edits the settings of a rule on a copy, for the property grid and the rule description; the rule changes only
    /// through <see cref="CommitChanges"/>.
    /// </summary>
    public sealed class SettingsEditProxy : ICustomTypeDescriptor
    {
        private readonly Rule rule;
        private readonly Rule copy;
        private readonly List<SettingPropertyDescriptor> all = new List<SettingPropertyDescriptor>();
        private readonly PropertyDescriptorCollection triggers = new PropertyDescriptorCollection(null);
        private readonly PropertyDescriptorCollection others = new PropertyDescriptorCollection(null);

        /// <summary>
        /// Copies the rule's settings; their editors are looked up in <paramref name="editorAssembly"/>.
        /// </summary>
        public SettingsEditProxy(Rule rule, Assembly editorAssembly)
        {
            this.rule = rule;
            copy = (Rule)Activator.CreateInstance(rule.GetType(), true);
            copy.CopySettingsFrom(rule);

            List<Setting> settings = new List<Setting>(copy.Settings.Values);
            settings.Sort((a, b) => a.Index.CompareTo(b.Index));
            foreach (Setting setting in settings)
            {
                PropertyInfo info = copy.GetType().GetProperty(setting.Name, BindingFlags.Instance | BindingFlags.Public);
                SettingPropertyDescriptor descriptor = new SettingPropertyDescriptor(setting, info.PropertyType, editorAssembly);
                all.Add(descriptor);
                if (setting.Name == Rule.DisplayTextPropertyName)
                {
                    DisplayTextProperty = descriptor;
                }
                else if (setting.IsTrigger)
                {
                    triggers.Add(descriptor);
                }
                else
                {
                    others.Add(descriptor);
                }
            }
        }

        /// <summary>
        /// The rule's display name, edited apart from the grid.
        /// </summary>
        public SettingPropertyDescriptor DisplayTextProperty { get; private set; }

        /// <summary>
        /// The trigger settings, which the rule's description shows as links.
        /// </summary>
        public PropertyDescriptorCollection Properties
        {
            get { return triggers; }
        }

        public Type RuleArgsType
        {
            get { return rule.RuleArgsType; }
        }

        public SettingPropertyDescriptor FindProperty(Setting setting)
        {
            return all.Find(p => p.Represents(setting));
        }

        /// <summary>
        /// Validates every setting; the first one that fails gives the result.
        /// </summary>
        public ProxyValidationResult Validate()
        {
            foreach (SettingPropertyDescriptor property in all)
            {
                SettingValidationResult result = property.Validate(this);
                if (!result.ValidationSuccessful)
                {
                    return new ProxyValidationResult(property.Setting, result);
                }
            }

            return ProxyValidationResult.Success;
        }

        /// <summary>
        /// Writes the edited settings back into the rule.
        /// </summary>
        public void CommitChanges()
        {
            rule.CopySettingsFrom(copy);
        }

        #region ICustomTypeDescriptor: the grid shows the settings that are neither triggers nor the display name

        public PropertyDescriptorCollection GetProperties()
        {
            return others;
        }

        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            return others;
        }

        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }

        public AttributeCollection GetAttributes()
        {
            return AttributeCollection.Empty;
        }

        public string GetClassName()
        {
            return rule.GetType().Name;
        }

        public string GetComponentName()
        {
            return null;
        }

        public TypeConverter GetConverter()
        {
            return null;
        }

        public EventDescriptor GetDefaultEvent()
        {
            return null;
        }

        public PropertyDescriptor GetDefaultProperty()
        {
            return null;
        }

        public object GetEditor(Type editorBaseType)
        {
            return null;
        }

        public EventDescriptorCollection GetEvents()
        {
            return EventDescriptorCollection.Empty;
        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return EventDescriptorCollection.Empty;
        }

        #endregion
    }
}
