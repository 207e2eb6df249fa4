/*
 * Two helpers for a rules engine: a growable list of rule constructors that can create rule
 * instances on demand, and a per-rule configuration holding named settings. A configuration is
 * filled either from the child elements of an XML element or from a rule's public read-write
 * properties marked with ConfigurablePropertyAttribute. ApplySettings pushes the stored values
 * back onto a rule's matching properties, converting text where needed. SaveToXml writes the
 * settings out as one child element per setting.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Xml;
using System.Reflection;

using TalreLio.Core.Services;
using TalreLio.CodeObjectModel;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.RulesEngine;

namespace App.Services
{
	internal sealed class RuleConstructorList
	{
		const int growthSize = 100;

		ConstructorInfo[] _constructors;
		int _count;

		public RuleConstructorList()
		{
		}

		public void Add(ConstructorInfo constructorInfo)
		{
			// After Clear the storage is null and the count is zero, so the next add reallocates
			// 100 slots; a full list grows by 100, e.g. 100 becomes 200.
			if (_count == 0)
			{
				_constructors = new ConstructorInfo[growthSize];
			}
			else if (_count == _constructors.Length)
			{
				Grow();
			}
			_constructors[_count] = constructorInfo;
			_count++;
		}

		public int GetCount()
		{
			return _count;
		}

		public ConstructorInfo GetItem(int index)
		{
			return _constructors[index];
		}

		public IRule CreateRule(int index)
		{
			ConstructorInfo constructorInfo = _constructors[index];
			// Each stored constructor must take no parameters; an instance that is not an IRule
			// comes back as null.
			IRule rule = (constructorInfo.Invoke(new object[0]) as IRule);
			return rule;
		}

		public void Clear()
		{
			ClearStorage();
			_count = 0;
		}

		void Grow()
		{
			ConstructorInfo[] newComponents = new ConstructorInfo[_constructors.Length + growthSize];
			Array.Copy(_constructors, 0, newComponents, 0, _constructors.Length);
			ClearStorage();
			_constructors = newComponents;
		}

		void ClearStorage()
		{
			if (_constructors != null)
			{
				int count = _constructors.Length;
				if (count > 0)
				{
					for (int i = 0; i < count; i++)
					{
						_constructors[i] = null;
					}
				}
				_constructors = null;
			}
		}
	}

	internal sealed class RuleConfiguration
	{
		Hashtable _settings;
		string _name;

		public RuleConfiguration(XmlNode xmlNode)
		{
			_settings = new Hashtable();
			// The element name becomes the rule name, and each child element's text is stored
			// under that child's name.
			_name = xmlNode.Name;
			try
			{
				XmlNodeList childNodes = xmlNode.ChildNodes;
				int num = childNodes.Count;
				for (int i = 0; i < num; i++)
				{
					XmlNode childNode = childNodes[i];
					// Hashtable.Add throws on a repeated child name; the catch passes the error to
					// the exception service and keeps the settings stored before it.
					_settings.Add(childNode.Name, childNode.InnerText);
				}
			}
			catch (Exception ex)
			{
				IHandledExceptionService exceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				exceptionService.HandledExceptionHandler(ex);
			}
		}

		public RuleConfiguration(IRule rule)
		{
			Type ruleType = rule.GetType();
			_name = ruleType.FullName;
			_settings = new Hashtable();
			// Only public instance properties that are readable, writable and marked with
			// ConfigurablePropertyAttribute are captured. Null values are skipped, so such a
			// property is left out instead of being stored as null.
			PropertyInfo[] properties = ruleType.GetProperties(BindingFlags.Instance | BindingFlags.Public);
			int num = properties.Length;
			for (int i = 0; i < num; i++)
			{
				PropertyInfo propertyInfo = properties[i];
				if (propertyInfo.CanRead)
				{
					if (propertyInfo.CanWrite)
					{
						if (HasAttribute(propertyInfo, typeof(ConfigurablePropertyAttribute)))
						{
							object obj = propertyInfo.GetValue(rule, null);
							if (obj != null)
							{
								_settings.Add(propertyInfo.Name, obj);
							}
						}
					}
				}
			}
		}

		public string GetName()
		{
			// Reads the setting called Name, not the element or type name; a missing setting
			// yields an empty string through Convert.ToString.
			return Convert.ToString(_settings["Name"]);
		}

		public void ApplySettings(IRule rule)
		{
			Type ruleType = rule.GetType();
			PropertyInfo[] properties = ruleType.GetProperties(BindingFlags.Instance | BindingFlags.Public);
			int num = properties.Length;
			for (int i = 0; i < num; i++)
			{
				PropertyInfo propertyInfo = properties[i];
				if (propertyInfo.CanRead & propertyInfo.CanWrite)
				{
					if (HasAttribute(propertyInfo, typeof(ConfigurablePropertyAttribute)))
					{
						if (_settings.ContainsKey(propertyInfo.Name))
						{
							object obj = _settings[propertyInfo.Name];
							// Values read from XML are strings, so they are converted to the
							// property type, while values captured from a rule already match and
							// pass through. For example, "true" becomes a bool, and an enum member
							// name is parsed ignoring case.
							if (!propertyInfo.PropertyType.IsInstanceOfType(obj))
							{
								obj = ConvertValue(Convert.ToString(obj), propertyInfo.PropertyType);
							}
							propertyInfo.SetValue(rule, obj, null);
						}
					}
				}
			}
		}

		public XmlNode SaveToXml(XmlDocument xmlDoc)
		{
			XmlNode node = null;
			string textValue = null;
			try
			{
				node = xmlDoc.CreateElement(_name, null);
				foreach (DictionaryEntry dictionaryEntry in _settings)
				{
					textValue = Convert.ToString(dictionaryEntry.Key);
					// An XML comment under the source element was stored under the key #comment;
					// it is not written back as an element.
					if (!string.Equals(textValue, "#comment"))
					{
						XmlNode newChild = xmlDoc.CreateElement(textValue);
						node.AppendChild(newChild);
						object value = dictionaryEntry.Value;
						if (value != null)
						{
							newChild.InnerText = Convert.ToString(value);
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Logs the rule name and the setting name being written, then rethrows to the
				// caller.
				string text = "SaveToXML-> exception, ruleName: '{0}', elementName: '{1}'";
				object[] rgObj = new object[]
				{
					_name ?? string.Empty,
					textValue ?? string.Empty
				};
				IHandledExceptionService exceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				exceptionService.LogHandler(string.Format(CultureInfo.CurrentCulture, text, rgObj));
				throw ex;
			}
			return node;
		}

		static object ConvertValue(string text, Type targetType)
		{
			if (targetType.IsEnum)
			{
				return Enum.Parse(targetType, text, true);
			}
			return Convert.ChangeType(text, targetType, CultureInfo.CurrentCulture);
		}

		static bool HasAttribute(PropertyInfo propertyInfo, Type attribType)
		{
			Attribute attribute = Attribute.GetCustomAttribute(propertyInfo, attribType);
			return !(attribute == null);
		}
	}
}
