using System;

namespace TalreLio.CodeObjectModel.Reflection
{
	/// <summary>
	/// Represents the event arguments carrying a solution object.
	/// </summary>
	public sealed class SolutionEventArgs : EventArgs
	{
		/// <summary>
		/// Stores the solution object.
		/// </summary>
		private ISolution _solution;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="SolutionEventArgs"/> class.
		/// </summary>
		/// <param name="solution">The solution object.</param>
		public SolutionEventArgs(ISolution solution)
		{
			// Stored as given; null is not rejected.
			_solution = solution;
		}
		
		/// <summary>
		/// Gets the solution object.
		/// </summary>
		public ISolution Solution
		{
			get
			{	
				return _solution;
			}
		}
	}
}
