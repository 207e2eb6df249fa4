namespace TalreLio.CodeItRight.Gui.Dialogs
{
	/// <summary>
	/// Represents the element in the maximum violation drop-down.
	/// </summary>
	public sealed class MaxViolationItem
	{
		#region Fields

		/// <summary>
		/// Both fields are assigned only in the constructor, so an item never changes after
		/// creation.
		/// </summary>
		private string _title;
		private int _value;

		#endregion Fields

		#region Init

		/// <summary>
		/// Initializes a new instance of the 
		/// <see cref="TalreLio.CodeItRight.Gui.Dialogs.MaxViolationItem"/> class.
		/// </summary>
		/// <param name="title">The title.</param>
		/// <param name="value">The value.</param>
		public MaxViolationItem(string title, int value)
		{
			// The title and value are stored as given; null or any int is accepted.
			_title = title;
			_value = value;
		}

		#endregion Init

		#region Interface

		/// <summary>
		/// Gets the title.
		/// </summary>
		public string Title
		{
			get
			{
				return _title;
			}
		}

		/// <summary>
		/// Gets the value.
		/// </summary>
		public int Value
		{
			get
			{
				return _value;
			}
		}

		#endregion Interface
	}
}
