using System;

namespace TalreLio.CodeObjectModel.Reflection
{
	/// <summary>
	/// Event arguments for the parser events.
	/// </summary>
	[Serializable()]
	public sealed class StatusTickEventArgs : EventArgs
	{
		/// <summary>
		/// Initial value for the ExitCode property.
		/// </summary>
		public const int None = -1;
		/// <summary>
		/// Exit code set when the parser action was executed successfully.
		/// </summary>
		public const int NormalExit = 0;
		/// <summary>
		/// Exit code set when the parser was canceled successfully. There are no changes on the source file.
		/// </summary>
		public const int StopExit = 1000;
		/// <summary>
		/// Exit code set when the parser was canceled successfully, but the source file was changed.
		/// </summary>
		public const int AbortExit = 1001;
		/// <summary>
		/// State and exit code both stay settable after construction, so handlers that share one
		/// instance see each other's changes.
		/// </summary>
		private ThreadState _state;
		private int _exitCode;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="StatusTickEventArgs"/> class.
		/// </summary>
		/// <param name="state">The parser status.</param>
		public StatusTickEventArgs(ThreadState state)
		{
			_state = state;
			// None (-1) marks that no exit code has been given yet, unlike NormalExit (0).
			_exitCode = StatusTickEventArgs.None;
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="StatusTickEventArgs"/> class.
		/// </summary>
		/// <param name="state">The parser status.</param>
		/// <param name="code">The exit code.</param>
		public StatusTickEventArgs(ThreadState state, int code)
		{
			_state = state;
			// Any integer is accepted; values other than the four constants are not checked.
			_exitCode = code;
		}

		#region Properties
		/// <summary>
		/// Gets or sets the state of the parser.
		/// </summary>
		public ThreadState State
		{
			get
			{
				return _state;
			}
			set
			{
				_state = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the parser exit code.
		/// </summary>
		public int ExitCode
		{
			get
			{
				return _exitCode;
			}
			set
			{
				_exitCode = value;
			}
		}
		#endregion

		/// <summary>
		/// An enumeration describing the current state of the parser.
		/// </summary>
		public enum ThreadState
		{
			/// <summary>
			/// The state is unknown.
			/// </summary>
			Unknown,
			/// <summary>
			/// The solution is parsed.
			/// </summary>
			Parsing,
			/// <summary>
			/// The parser is caching.
			/// </summary>
			Caching,
			/// <summary>
			/// The parser action is executed.
			/// </summary>
			Executing,
			/// <summary>
			/// The parser is stopped.
			/// </summary>
			Stopped
		}
	}
}
