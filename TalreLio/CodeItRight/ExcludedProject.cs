using System;
using System.Xml.Serialization;

namespace TalreLio.CodeItRight
{
	/// <summary>
	/// Contains project properties - project path, date, note and user name.
	/// </summary>
	[Serializable]
	public sealed class ExcludedProject
	{
		/// <summary>
		/// A public parameterless constructor is kept so that serializers can create the object.
		/// </summary>
		public ExcludedProject()
		{
		}

		/// <summary>
		/// Project path.
		/// </summary>
		public string Project { get; set; }

		/// <summary>
		/// Date associated with the excluded project.
		/// </summary>
		public string Date { get; set; }

		/// <summary>
		/// Note/reason why project was excluded/ignored.
		/// </summary>
		public string Note { get; set; }

		/// <summary>
		/// User name.
		/// </summary>
		public string User { get; set; }
	}
}
