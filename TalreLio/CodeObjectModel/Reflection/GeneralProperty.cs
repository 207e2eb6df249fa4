using System;

namespace TalreLio.CodeObjectModel.Reflection
{
	/// <summary>
	/// Marked serializable so property lists can be stored and read back; all fields are strings
	/// and may be null.
	/// </summary>
	[Serializable]
	public sealed class GeneralProperty
	{
		private String _name;
		private String _value;
		private String _description;
		private String _type;

		public GeneralProperty()
		{
		}

		public GeneralProperty(String name, String value, String description, String type) 
			: this()
		{
			this._name = name;
			this._value = value;
			this._description = description;
			this._type = type;
		}

		public String Name
		{
			get
			{
				return _name;
			}

			set
			{
				_name = value;
			}
		}

		public String Value
		{
			get
			{
				return _value;
			}

			set
			{
				_value = value;
			}
		}

		public String Description
		{
			get
			{
				return _description;
			}

			set
			{
				_description = value;
			}
		}

		public String Type
		{
			get
			{
				return _type;
			}

			set
			{
				_type = value;
			}
		}
	}
}
