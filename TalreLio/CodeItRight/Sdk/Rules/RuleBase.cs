using System;

using TalreLio.CodeItRight.Sdk.Core;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.Core.Services;

namespace TalreLio.CodeItRight.Sdk.Rules
{
	/// <summary>
	/// Summary description for RuleBase.
	/// </summary>
	[Serializable]
	public abstract class RuleBase : AbstractRuleBase
	{
		[NonSerialized]
		private bool _disposed;

		protected RuleBase() {  }

        /// <summary>
        /// Disposes the object.
        /// </summary>
		public override void Dispose()
		{
			// Calls the overridable overload so derived rules can release their own state before
			// finalization is suppressed.
			Dispose(true);

			System.GC.SuppressFinalize(this);
		}

        /// <summary>
        /// Gets or sets if the object was disposed.
        /// </summary>
        protected bool Disposed
		{
			get { return _disposed; }
			set { _disposed = value; }
		}

        /// <summary>
        /// Disposes the object.
        /// </summary>
		protected virtual void Dispose(bool disposing)
		{
			// This only sets the flag, so calling Dispose more than once has no further effect.
			if (!Disposed)
				Disposed = true;
		}

		/// <summary>
		/// Gets or sets rule validity targets.
		/// </summary>
		public override RuleTargets Targets
		{
			get { return _targets; }
			// Bits outside AvailableTargets are dropped, so a rule can never be enabled for a
			// target it does not support.
			set { _targets = value & AvailableTargets; }
		}

		/// <summary>
		/// Gets or sets if this rule can correct code problem.
		/// </summary>
		public override bool CanCorrect
		{
			get { return _canCorrect; }
			set { _canCorrect = value; }
		}
	}
}
