/*
 * Attaches a text string to fields and reads it back by field name through reflection, so a caller
 * holding only a type and a field name can get that field's text.
 */
using System;
using System.CodeDom.Compiler;

namespace TalreLio.CodeObjectModel.Reflection
{
	/// <summary>
	/// Summary description for ElementTextAttribute.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class ElementTextAttribute : Attribute
	{
		private string _text = String.Empty;

		public ElementTextAttribute(String text)
		{
			_text = text;
		}

		public string Text
		{
			get
			{
				return _text;
			}
		}

		/// <summary>
		/// Scans the type's public fields for one named name that carries this attribute and
		/// returns that attribute. A null type, a null or empty name, no match, or any exception
		/// thrown on the way all yield null.
		/// </summary>
		public static ElementTextAttribute GetElementTextAttributeByName(Type type, string name)
		{
			try
			{
				if (type != null)
				{
					if (name != null)
					{
						if (name.Length > 0)
						{
							System.Reflection.FieldInfo[] infos = type.GetFields();
							foreach (System.Reflection.FieldInfo info in infos)
							{
								Attribute[] attrs = Attribute.GetCustomAttributes(info,
									typeof(ElementTextAttribute));

								foreach (Attribute attr in attrs)
								{
									if (info.Name == name)
									{
										return attr as ElementTextAttribute;
									}
								}
							}
						}
					}
				}
			}
			catch (Exception) {}

			return null;
		}
	}
}
