using System;

using TalreLio.CodeItRight.Sdk.Core.Reflection;

namespace TalreLio.CodeItRight.Rules.Usage
{
	/// <summary>
	/// The project languages the Usage rules switch on when they write code.
	/// </summary>
	internal static class SdkConstants
	{
		public const ProjectInfoLanguage CSHARP = ProjectInfoLanguage.CSharp;
		public const ProjectInfoLanguage VB = ProjectInfoLanguage.VBNet;
	}
}
