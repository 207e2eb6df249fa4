using System;
using System.IO;
using Microsoft.Win32;
using TalreLio.Core.Utils;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: Xunit.TestFramework("TalreLio.Tests.UserFolders", "TalreLio.Tests")]

namespace TalreLio.Tests
{
    // The code keeps its configuration, properties, statistics, profiles and log in Constants.ApplicationDirectory: the
    // user's folder ($HOME/TalreLio/<application name>) unless the user has chosen another, the UserFolderPath value of the
    // shell version (Constants.UserFolderPath names one per version) that the options' General page sets. For the run each
    // of them names a folder of the run's own (the programs the tests start read the same values, and Mono reads HOME once,
    // so a test cannot move it); the user's values come back at its end.
    public sealed class UserFolders : XunitTestFramework, IDisposable
    {
        private static readonly string[] Keys = { "UserFolderPath", "UserFolderPath_VS2005", "UserFolderPath_VS2008", "UserFolderPath_VS2010", "UserFolderPath_VS2012", "UserFolderPath_VS2013", "UserFolderPath_VS2015", "UserFolderPath_VS2017", "UserFolderPath_VS2019", "UserFolderPath_VS2022" };
        private readonly string root = Path.Combine(Path.GetTempPath(), "TalreLio.Tests." + Guid.NewGuid().ToString("N"));
        private readonly string[] saved = new string[Keys.Length];

        public UserFolders(IMessageSink sink) : base(sink)
        {
            Registry.CurrentUser.CreateSubKey("SOFTWARE").Close();
            for (int i = 0; i < Keys.Length; i++)
            {
                saved[i] = RegistryAccess.GetStringRegistryValue(Keys[i], null);
                RegistryAccess.SetStringRegistryValue(Keys[i], Directory.CreateDirectory(Path.Combine(root, Keys[i])).FullName + Path.DirectorySeparatorChar);
            }
            Flush();
        }

        void IDisposable.Dispose()
        {
            for (int i = 0; i < Keys.Length; i++)
            {
                if (saved[i] == null) RegistryAccess.DeleteStringRegistryValue(Keys[i]);
                else RegistryAccess.SetStringRegistryValue(Keys[i], saved[i]);
            }
            Flush();
            Directory.Delete(root, true);
            base.Dispose();
        }

        // Mono writes a changed registry key to its file some seconds later: the programs the tests start read the file.
        private static void Flush()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Path.Combine("SOFTWARE", TalreLio.Core.Constants.CompanyShortName, TalreLio.Core.Constants.ApplicationRegistryKey), true))
            {
                key.Flush();
            }
        }
    }
}
