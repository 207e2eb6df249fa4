using System;
using System.Reflection;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeObjectModel.Reflection
{
	/// <summary>
	/// This attribute is used for XML serialization
	/// since XML serialization writes only the Name of the
	/// Enum. The TextAttribute is used to index which
	/// text to use for the display (in XmlSchemaFactory).
	/// </summary>	
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class ElementTextAttribute : Attribute
	{
		string _text = String.Empty;
		
		public ElementTextAttribute(string text)
		{
			_text = text;
		}
		
		public string Text {
			get {
				return _text;
			}
		}
			
		/// <summary>
		/// Returns the attribute on the public field whose name matches exactly, or null for an
		/// empty name, no match, or any reflection failure, since exceptions are swallowed.
		/// </summary>
		public static ElementTextAttribute GetElementTextAttributeByName(Type type, string name)
		{
			try {
				if (type != null && name != null && name.Length > 0)
				{
					FieldInfo[] fieldInfos = type.GetFields();					
				
					foreach (FieldInfo fieldInfo in fieldInfos) {
						Attribute[] atrr = Attribute.GetCustomAttributes(fieldInfo, typeof(ElementTextAttribute));
						foreach (Attribute attr in atrr) {
							if (fieldInfo.Name == name) {
								return attr as ElementTextAttribute;
							}
						}
					}
				}
			} catch (Exception) {}
			
			return null;
		}
	}
}
