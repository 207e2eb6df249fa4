/*
 * Reads the IDE's signed-in accounts by reflection. GetAccountManager gets the account manager
 * through the package service. GetUserAccounts then walks Store.GetAllAccounts and copies each
 * account's display name, user name and personalization flag into a VSUserInfo. Failures are
 * logged, not thrown.
 */
using System;
using System.Collections.Generic;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using Microsoft.VisualStudio.Shell.Interop;

namespace TalreLio.Core.Utils
{
  /// <summary>
  /// Fields stay null, or false for IsDefault, when the account does not supply them.
  /// </summary>
  public sealed class VSUserInfo
  {
    private string _displayName;
    private string _email;
    private bool _isDefault;

    public VSUserInfo()
    {
    }

    public string DisplayName
    {
      get { return _displayName; }
      set { _displayName = value; }
    }

    public string Email
    {
      get { return _email; }
      set { _email = value; }
    }

    public bool IsDefault
    {
      get { return _isDefault; }
      set { _isDefault = value; }
    }
  }

  public sealed class VSUserAccount
  {
    public VSUserAccount()
    {
    }

    /// <summary>
    /// Never returns null. The list is empty when no manager is found, and if an exception is
    /// thrown mid-loop, the accounts added so far are kept.
    /// </summary>
    public static List<VSUserInfo> GetUserAccounts()
    {
      List<VSUserInfo> ret = new List<VSUserInfo>();

      object accountManager = GetAccountManager();
      if (accountManager != null)
      {
        try
        {
          object store = ReflectionUtility.GetProperty("Store", accountManager);
          if (store != null)
          {
            // If the result is not a non-generic IList, "as" yields null and no accounts are read.
            System.Collections.IList accounts = ReflectionUtility.RunMethod("GetAllAccounts", store) as System.Collections.IList;
            if (accounts != null)
            {
              foreach (object account in accounts)
              {
                // An entry is added even when DisplayInfo is null; it then keeps all default
                // values.
                VSUserInfo info = new VSUserInfo();
                object displayInfo = ReflectionUtility.GetProperty("DisplayInfo", account);
                if (displayInfo != null)
                {
                  string displayName = ReflectionUtility.GetProperty("AccountDisplayName", displayInfo) as string;
                  if (!string.IsNullOrEmpty(displayName))
                  {
                    info.DisplayName = displayName;
                  }
                  string email = ReflectionUtility.GetProperty("UserName", displayInfo) as string;
                  if (!string.IsNullOrEmpty(email))
                  {
                    info.Email = email;
                  }
                  // Properties is read from the account itself, but only inside the DisplayInfo
                  // branch.
                  IDictionary<string, string> props = ReflectionUtility.GetProperty("Properties", account) as IDictionary<string, string>;
                  if (props != null)
                  {
                    if (props.ContainsKey("VISUALSTUDIOPERSONALIZATIONACCOUNT"))
                    {
                      bool isDefault;
                      if (bool.TryParse(props["VISUALSTUDIOPERSONALIZATIONACCOUNT"], out isDefault))
                      {
                        info.IsDefault = isDefault;
                      }
                    }
                    // Both key spellings are checked, and this one is applied last. Example:
                    // upper-case "true" and mixed-case "false" give IsDefault false. A value
                    // TryParse rejects leaves the earlier result in place.
                    if (props.ContainsKey("VisualStudioPersonalizationAccount"))
                    {
                      bool isDefault;
                      if (bool.TryParse(props["VisualStudioPersonalizationAccount"], out isDefault))
                      {
                        info.IsDefault = isDefault;
                      }
                    }
                  }
                }

                ret.Add(info);
              }
            }
          }
        }
        catch (Exception ex)
        {
          UnhandledExceptionManager.LogExceptionHandler("GetUserAccounts: ", ex);
        }
      }

      return ret;
    }

    private static object GetAccountManager()
    {
      try
      {
        IPackageService packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
        if (packageService != null)
        {
#pragma warning disable VSSDK002
          // The warning suppression covers only this one call.
          object accountManagerService = packageService.GetService(typeof(SVsAccountManager));
#pragma warning restore VSSDK002
          if (accountManagerService != null)
          {
            // Exact string match on "14.0" returns the service itself. At 15 or above, its
            // non-public "accountManager" field is read instead. Any other version gives null.
            if (Constants.Version == "14.0")
            {
              return accountManagerService;
            }
            else if (Constants.VersionAsInt >= 15)
            {
              object accountManager = ReflectionUtility.GetNonPublicField("accountManager", accountManagerService);
              if (accountManager != null)
              {
                return accountManager;
              }
            }
          }
        }
      }
      catch (Exception ex)
      {
        UnhandledExceptionManager.LogExceptionHandler("GetAccountManager: ", ex);
      }

      return null;
    }
  }
}
