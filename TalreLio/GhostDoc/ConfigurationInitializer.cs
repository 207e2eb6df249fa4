using System;
using System.IO;
using System.Reflection;

namespace TalreLio.GhostDoc
{
	/// <summary>
	/// Fills a configuration with the defaults shipped beside the engine's assembly.
	/// </summary>
	public static class ConfigurationInitializer
	{
		/// <summary>
		/// Loads the shipped default configuration file into the given configuration.
		/// </summary>
		public static void CreateDefault(RuleConfiguration configuration)
		{
			Uri uri = new Uri(Assembly.GetExecutingAssembly().CodeBase);
			configuration.Load(Path.Combine(Path.GetDirectoryName(uri.LocalPath), RuleConfigurationFile.RuleConfigurationFileName));
		}
	}
}
