using System;

namespace TalreLio.CodeObjectModel.Reflection
{
	/// <summary>
	/// This class specifies a global property which consists
	/// of a <see cref="Value"/> and a <see cref="Name"/>
	/// </summary>
	[Serializable]
	public sealed class GlobalProperty
	{
		string _name;
		string _value;
		
		public GlobalProperty(string name, string value)
		{
			_name = name;
			_value = value;
		}
		
		public string Name {
			get {
				return _name;
			}
			set {
				_name = value;
			}
		}
		
		public string Value {
			get {
				return _value;
			}
			set {
				_value = value;
			}
		}
	}
}
