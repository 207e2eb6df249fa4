namespace TalreLio.Core.Win32
{
	using System.Diagnostics;

	/// <summary>
	/// Measures elapsed time with the high-resolution performance counter.
	/// </summary>
	public sealed class PerformanceTimer
	{
		private readonly Stopwatch stopwatch = new Stopwatch();

		public void StartTime()
		{
			stopwatch.Restart();
		}

		/// <summary>
		/// Returns the seconds since StartTime.
		/// </summary>
		public double GetTime()
		{
			return stopwatch.Elapsed.TotalSeconds;
		}
	}
}
