using TalreLio.LorvoLor;
using System.Collections.Generic;
using System.Xml;

namespace TalreLio.GhostDoc
{
	/// <summary>
	/// The settings of one rule by name, stored as a "Settings" element with one "Setting" element per value.
	/// </summary>
	public class SettingDictionary
	{
		private readonly Dictionary<string, Setting> m_dicSettings = new Dictionary<string, Setting>();

		public Setting this[string name]
		{
			get
			{
				Setting setting;
				m_dicSettings.TryGetValue(name, out setting);
				return setting;
			}
		}

		public ICollection<Setting> Values
		{
			get { return m_dicSettings.Values; }
		}

		public void Add(Setting setting)
		{
			m_dicSettings[setting.Name] = setting;
		}

		public void Write(XmlWriter xmlWriter)
		{
			xmlWriter.WriteStartElement("Settings");
			foreach (Setting setting in m_dicSettings.Values)
			{
				xmlWriter.WriteStartElement("Setting");
				xmlWriter.WriteAttributeString("name", setting.Name);
				xmlWriter.WriteString(setting.Text);
				xmlWriter.WriteEndElement();
			}
			xmlWriter.WriteEndElement();
		}

		public void Read(XmlReader xmlReader)
		{
			if (xmlReader.IsEmptyElement)
			{
				xmlReader.Read();
				return;
			}
			bool keepReading = xmlReader.Read();
			while (keepReading)
			{
				if (xmlReader.IsStartElement("Setting"))
				{
					string name = xmlReader.GetAttribute("name");
					if (name == null)
					{
						throw new MissingAttributeException("name", "Setting");
					}
					string text = xmlReader.ReadElementString();
					Setting setting = this[name];
					if (setting != null)
					{
						setting.Text = text;
						setting.ClearOriginalChecksum();
					}
				}
				else if (xmlReader.Name == "Settings")
				{
					keepReading = false;
					xmlReader.ReadEndElement();
				}
				else
				{
					keepReading &= xmlReader.Read();
				}
			}
		}

		public void CopyFrom(SettingDictionary settings)
		{
			foreach (Setting setting in settings.Values)
			{
				Setting target = this[setting.Name];
				if (target != null)
				{
					target.Text = setting.Text;
				}
			}
		}

		public override bool Equals(object obj)
		{
			SettingDictionary settings = obj as SettingDictionary;
			if (settings == null || settings.m_dicSettings.Count != m_dicSettings.Count)
			{
				return false;
			}
			foreach (Setting setting in m_dicSettings.Values)
			{
				if (!setting.Equals(settings[setting.Name]))
				{
					return false;
				}
			}
			return true;
		}

		public override int GetHashCode()
		{
			return m_dicSettings.Count;
		}
	}
}
