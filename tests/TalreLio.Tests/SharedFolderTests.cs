using System;
using Microsoft.Win32;
using TalreLio.Core;
using Xunit;

namespace TalreLio.Tests
{
    // The rules engine finds published profiles under Constants.Folder.SharedFolder: the user's
    // registry value, else the one set for the machine.
    public class SharedFolderTests : IDisposable
    {
        private static readonly string ProductKey =
            @"SOFTWARE\" + Constants.CompanyShortName + @"\" + Constants.ApplicationRegistryKey;

        public SharedFolderTests()
        {
            Registry.CurrentUser.CreateSubKey("SOFTWARE").Close();
        }

        public void Dispose()
        {
            Set(Registry.CurrentUser, null);
            Set(Registry.LocalMachine, null);
        }

        private static void Set(RegistryKey hive, string folder)
        {
            using (RegistryKey key = hive.CreateSubKey(ProductKey))
            {
                if (folder == null)
                {
                    key.DeleteValue(Constants.Property.SharedFolder, false);
                }
                else
                {
                    key.SetValue(Constants.Property.SharedFolder, folder);
                }
            }
        }

        [Fact]
        public void UserFolderWinsOverTheMachineFolder()
        {
            Set(Registry.LocalMachine, "/srv/team");
            Assert.Equal("/srv/team", Constants.Folder.SharedFolder);

            Set(Registry.CurrentUser, "/home/me/share");
            Assert.Equal("/home/me/share", Constants.Folder.SharedFolder);
        }
    }
}
