using System;
using System.ComponentModel;

namespace TalreLio.CodeItRight.Gui.Licensing
{
	/// <summary>
	/// The licence CIRLicenseProvider grants to a licensed type.
	/// </summary>
	public sealed class CIRLicense : License
	{
		private readonly Type type;

		public CIRLicense(Type type)
		{
			this.type = type;
		}

		public override string LicenseKey
		{
			get { return type == null ? string.Empty : type.FullName; }
		}

		public override void Dispose()
		{
		}
	}
}
