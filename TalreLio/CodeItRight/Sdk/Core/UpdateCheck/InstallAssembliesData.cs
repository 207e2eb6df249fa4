/*
 * Serializable holder of settable values for an install: caption, assembly list, help-files-only
 * flag, parameter string and the related rule update.
 */
using System;
using System.Collections;

namespace TalreLio.CodeItRight.Sdk.Core.UpdateCheck {
  [Serializable]
  public sealed class InstallAssembliesData {       

    #region Properties
    public string Caption { get; set; }
    public ArrayList Assemblies { get; set; }
    public bool IsHelpFilesOnly { get; set; }
    public string WSParameters { get; set; }
    public NewRuleUpdate NewRuleUpdate { get; set; }
    #endregion
  }
}
