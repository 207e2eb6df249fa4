/*
 * Resolves the StyleCop install folder and the settings path under it. Title reads the
 * StyleCopPath property and falls back to the plugin service path or the default folder. It then
 * expands environment variables, logs the outcome and returns null unless the folder exists.
 * Summary appends the settings key to that folder.
 */
namespace App.Support
{
	using System;
	using System.IO;

	using TalreLio.CodeObjectModel.Reflection;
	using TalreLio.Core.ExceptionHandling;
	using TalreLio.Core.Services;

	internal sealed class StyleCopSettings : IDisplayItem
	{
		private const string StyleCopSettingKey = "Settings.StyleCop";

		private const string SourceAnalysisSettingKey = "Settings.SourceAnalysis";

		private static readonly string defaultStyleCopPath = Environment.ExpandEnvironmentVariables(@"%PROGRAMFILES%\StyleCop 4.7");

		public string Summary
		{
			get
			{
				// With no valid folder Title is null, so the result is only the relative name
				// Settings.StyleCop.
				return Path.Combine(Title ?? string.Empty, StyleCopSettingKey);
			}
		}

		public string Title
		{
			get
			{
				var pluginService = (IPluginService)ServiceManager.Services.GetService(typeof(IPluginService));
				var propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
				var styleCopPath = propertyService.GetProperty("StyleCopPath", pluginService == null ? defaultStyleCopPath : pluginService.StyleCopPath);
				// The fallback is used when the stored property is empty or names a folder that
				// does not exist.
				if (string.IsNullOrEmpty(styleCopPath) || !Directory.Exists(styleCopPath))
				{
					styleCopPath = pluginService != null ? pluginService.StyleCopPath : defaultStyleCopPath;
				}

				if (!string.IsNullOrEmpty(styleCopPath))
				{
					styleCopPath = Environment.ExpandEnvironmentVariables(styleCopPath);
					UnhandledExceptionManager.LogHandler("PluginSettings->StyleCopPath: " + styleCopPath);
				}
				else
				{
					UnhandledExceptionManager.LogHandler("PluginSettings->StyleCopPath: NULL.");
				}

				if (!Directory.Exists(styleCopPath))
				{
					UnhandledExceptionManager.LogHandler("PluginSettings->StyleCopPath: does not exist.");
				}

				// The folder is checked after expansion; a null return means no usable folder was
				// found.
				return string.IsNullOrEmpty(styleCopPath) || !Directory.Exists(styleCopPath) ? null : styleCopPath;
			}
		}
	}
}
