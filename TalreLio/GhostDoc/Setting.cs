using TalreLio.LorvoLor;
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace TalreLio.GhostDoc
{
	/// <summary>
	/// A rule property marked with <see cref="SettingAttribute"/>: its value is read from and written to the rule's owner.
	/// </summary>
	public class Setting
	{
		private readonly Rule m_objOwner;
		private readonly PropertyInfo m_objProperty;
		private int m_nOriginalChecksum;

		public Setting(string name, Rule owner, PropertyInfo property)
		{
			Name = name;
			m_objOwner = owner;
			m_objProperty = property;
			ClearOriginalChecksum();
		}

		public string Name { get; private set; }

		public string DisplayText { get; set; }

		public int Index { get; set; }

		public bool IsTrigger { get; set; }

		public string Description { get; set; }

		public string Category { get; set; }

		public string EditorTypeName { get; set; }

		public string ValidatorTypeName { get; set; }

		/// <summary>
		/// Gets or sets the value of the rule property.
		/// </summary>
		public object Value
		{
			get { return m_objProperty.GetValue(m_objOwner, null); }
			set { m_objProperty.SetValue(m_objOwner, value, null); }
		}

		/// <summary>
		/// Gets or sets the value as invariant text, the form it takes in the configuration file.
		/// </summary>
		public string Text
		{
			get
			{
				object value = Value;
				if (value == null)
				{
					return string.Empty;
				}
				// Word lists are stored comma-separated; conditions through their own ToString/FromString.
				IList list = value as IList;
				if (list != null)
				{
					string[] items = new string[list.Count];
					list.CopyTo(items, 0);
					return string.Join(",", items);
				}
				if (FromStringMethod != null)
				{
					return value.ToString();
				}
				return TypeDescriptor.GetConverter(m_objProperty.PropertyType).ConvertToInvariantString(value);
			}
			set
			{
				Type type = m_objProperty.PropertyType;
				if (type == typeof(string))
				{
					Value = value;
				}
				else if (typeof(IList).IsAssignableFrom(type))
				{
					IList list = (IList)Value;
					list.Clear();
					foreach (string item in value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
					{
						list.Add(item);
					}
				}
				else if (FromStringMethod != null)
				{
					Value = FromStringMethod.Invoke(null, new object[] { value });
				}
				else
				{
					Value = TypeDescriptor.GetConverter(type).ConvertFromInvariantString(value);
				}
			}
		}

		private MethodInfo FromStringMethod
		{
			get { return m_objProperty.PropertyType.GetMethod("FromString", BindingFlags.Public | BindingFlags.Static, null, new Type[] { typeof(string) }, null); }
		}

		/// <summary>
		/// Gets whether the value has changed since it was read or last written.
		/// </summary>
		public bool IsModified
		{
			get { return m_nOriginalChecksum != GetChecksum(); }
		}

		public void ClearOriginalChecksum()
		{
			m_nOriginalChecksum = GetChecksum();
		}

		private int GetChecksum()
		{
			return Text.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			Setting setting = obj as Setting;
			return setting != null && setting.Name == Name && setting.Text == Text;
		}

		public override int GetHashCode()
		{
			return GetChecksum();
		}
	}
}
