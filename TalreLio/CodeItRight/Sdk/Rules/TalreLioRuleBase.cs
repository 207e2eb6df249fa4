/*
 * Gives every rule built on it the same Author and Email values, taken from constant fields.
 * Disposal, target masking and CanCorrect come unchanged from RuleBase.
 */
using System;

namespace TalreLio.CodeItRight.Sdk.Rules
{
	/// <summary>
	/// Summary description for TalreLioRuleBase.
	/// </summary>
	[Serializable]
	public abstract class TalreLioRuleBase : RuleBase
	{
		#region Fields (2) 

		private const string AUTHOR = "Vendor Team";
		private const string EMAIL = "support@vendor.example";

		#endregion Fields 

		#region Constructors (1) 

		protected TalreLioRuleBase()
		{			
		}

		#endregion Constructors 

		#region Properties (2) 

		public override string Author
		{
			get
			{
				return AUTHOR;
			}
		}

		public override string Email
		{
			get
			{
				return EMAIL;
			}
		}

		#endregion Properties 

	}
}
