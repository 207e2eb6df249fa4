/*
 * Builds the rule designer form's severity combo, filter menus and tree selection handling, and
 * publishes rule files and the shared dictionary to the shared folder. Publishing resolves a
 * folder named after an SDK version under the shared folder's Updates directory, then copies
 * matching files into it with overwrite. Each copy failure becomes an ApplicationException.
 * SelectProfileNode repopulates the rule tree and uses FindNodeByText to restore the previous
 * selection and scroll position by node path. The Add*Menu methods turn enum names into key/label
 * pairs for BuildRuleMenuWithOptions.
 */
using System;
using System.IO;
using System.Collections;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinToolbars;
using Microsoft.Win32;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.CodeItRight.RulesEngine.Services;
using TalreLio.CodeItRight.RulesEngine;
using TalreLio.CodeItRight.RuleDesigner.Wizards;
using TalreLio.Core.ExceptionHandling;

namespace TalreLio.CodeItRight.RuleDesigner
{
	public sealed partial class ProfilesEditorForm : Form
	{
		#region Private Methods
		private void FillSeverityCombo()
		{
			// Every SeverityLevel value except None gets a combo item, and only if it has an
			// ElementAttribute; values without one are skipped silently.
			Array values = Enum.GetValues(typeof(SeverityLevel));
			for (int i = values.Length, j = 0; j < i; j++)
			{
				object severity = values.GetValue(j);
				SeverityLevel level = (SeverityLevel)severity;
				if (level != SeverityLevel.None)
				{
					ElementAttribute attribute = ElementAttribute
						.GetElementAttributeByName(typeof(SeverityLevel),
						Enum.GetName(typeof(SeverityLevel), severity));
					if (attribute != null)
					{
						string text = attribute.Text;
						ValueListItem item = new ValueListItem();
                        item.DataValue = severity;
                        // The leading space keeps the label text from touching the icon drawn at
                        // its left.
                        item.DisplayText = " " + text;
                        item.Appearance.ImageHAlign = HAlign.Left;
                        item.Appearance.ImageVAlign = VAlign.Middle;
                        item.Appearance.TextHAlign = HAlign.Left;
                        item.Appearance.TextVAlign = VAlign.Middle;
                        // The icon is picked by the level's numeric value, so a level whose value
                        // is 2 shows image 2 of imageList.
                        item.Appearance.Image = imageList.Images[(int)severity];
						severityCombo.Items.Add(item);
					}
				}
			}
		}

		private string GetNavigationSoundFile()
		{
			string result = null;
			try
			{
				// Reads the default value of the current user's Explorer navigating-sound key; if
				// the key is missing or cannot be read, null is returned.
				RegistryKey key = Registry.CurrentUser.OpenSubKey(@"AppEvents\Schemes\Apps\Explorer\Navigating\.Current", false);
				if (key != null)
				{
					result = Convert.ToString(key.GetValue(string.Empty));
				}
			}
			catch (Exception)
			{
			}
			return result;
		}

		private void SetNavigationSoundFile(string label)
		{
			if (label != null)
			{
				// Opens the same key for writing and replaces its default value. A null label, a
				// missing key or a failed write leaves the registry unchanged without an error.
				RegistryKey key = Registry.CurrentUser.OpenSubKey(@"AppEvents\Schemes\Apps\Explorer\Navigating\.Current", true);
				if (key != null)
				{
					try
					{
						key.SetValue(string.Empty, label);
					}
					catch (Exception)
					{ }
				}
			}
		}
		#endregion

		#region Helper Methods
		private int DefaultSelectedIndex()
		{
			int result = 0;
			return result;
		}

		private void HandleSelectedIndexChanged(int eventID)
		{
		}

		private void PublishRuleUpdates(RuleUpdateInfo[] ruleUpdateInfos)
		{
			if (ruleUpdateInfos != null)
			{
				int count = ruleUpdateInfos.Length;
				for (int i = 0; i < count; i++)
				{
					RuleUpdateInfo ruleUpdateInfo = ruleUpdateInfos[i];
					PublishRuleUpdate(ruleUpdateInfo);
				}
			}
		}

		private void PublishRuleUpdate(RuleUpdateInfo ruleUpdateInfo)
		{
			// Each update goes to Updates under the shared folder, in a subfolder named by its own
			// SdkVersion.
			string publishPath = GetPublishDirectory(ruleUpdateInfo.SdkVersion);
			UnhandledExceptionManager.LogHandler("Publish rules to: " + publishPath);
			// Binaries, executables and compiled help files are copied in that order; a failure in
			// one pattern stops the remaining patterns.
			CopyMatchingFiles(ruleUpdateInfo.Directory, "*.dll", publishPath);
			CopyMatchingFiles(ruleUpdateInfo.Directory, "*.exe", publishPath);
			CopyMatchingFiles(ruleUpdateInfo.Directory, "*.chm", publishPath);
		}

		private static void CopyMatchingFiles(string sourceDirectory, string searchPattern, string targetDirectory)
		{
			DirectoryInfo directory = new DirectoryInfo(sourceDirectory);
			// The pattern can also be an exact file name, as PublishProfileReferences uses it. A
			// missing source directory makes GetFiles throw before any copy.
			FileInfo[] files = directory.GetFiles(searchPattern);
			int length = 0;
			if (files != null)
			{
				length = files.Length;
				for (int i = 0; i < length; i++)
				{
					FileInfo file = files[i];
					string sourceFile = file.FullName;
					string targetFile = Path.Combine(targetDirectory, file.Name);
					try
					{
						// Existing targets are overwritten. Files copied before a failure stay in
						// place, because the first error ends the loop.
						File.Copy(sourceFile, targetFile, true);
					}
					catch (Exception ex)
					{
						throw new ApplicationException("cannot copy rule assembly from \"" + sourceFile + "\" to \"" + targetFile + "\": " + ex);
					}
				}
			}
		}

		private static string GetSdkAssemblyVersion()
		{
			// The SDK assembly is probed in the IDE folder, then the IDE private assemblies
			// folder, then the installed application folder. If none exists, the last path is
			// still handed to the loader.
			string sdkFilePath = Path.Combine(FileUtilityService.IdePath, "TalreLio.CodeItRight.Sdk.dll");
			if (!File.Exists(sdkFilePath))
				sdkFilePath = Path.Combine(FileUtilityService.IdePrivateAssembliesPath, "TalreLio.CodeItRight.Sdk.dll");
			if (!File.Exists(sdkFilePath))
				sdkFilePath = Path.Combine(FileUtilityService.InstalledAppPath, "TalreLio.CodeItRight.Sdk.dll");

			TalreLio.References.RemoteLoader loader = new TalreLio.References.RemoteLoader();
			return loader.GetAssemblyVersion(sdkFilePath, UnhandledExceptionManager.LogFileName);
		}

		private static string GetPublishDirectory(string sdkVersion)
		{
			// The shared folder must already be set and exist; only the Updates level and the
			// version level below it are created here.
			string scriptDir = TalreLio.Core.Constants.Folder.SharedFolder;
			if (scriptDir == null)
                throw new ApplicationException("publish directory was not set");

			if (!Directory.Exists(scriptDir))
                throw new ApplicationException("publish directory \"" + scriptDir + "\" does not exist");

			string updatesDir = Path.Combine(scriptDir, "Updates");
			if (!Directory.Exists(updatesDir))
			{
				try
				{
					DirectoryInfo dirInfo = Directory.CreateDirectory(updatesDir);
				}
				catch (Exception ex)
				{
                    throw new ApplicationException("cannot create directory \"" + updatesDir + "\": " + ex);
				}
			}

			// For a shared folder S and version V the result is S\Updates\V; both levels are
			// created on demand, so repeated calls reuse them.
			updatesDir = Path.Combine(updatesDir, sdkVersion);
			if (!Directory.Exists(updatesDir))
			{
				try
				{
					DirectoryInfo dirInfo = Directory.CreateDirectory(updatesDir);
				}
				catch (Exception ex)
				{
                    throw new ApplicationException("cannot create directory \"" + updatesDir + "\": " + ex);
				}
			}

			return updatesDir;
		}

		private static void PublishProfileReferences(RulesProfile[] profiles)
		{
			IRuleService ruleService = (IRuleService)ServiceManager.Services.GetService(typeof(IRuleService));
			// The publish directory is resolved, and created if needed, before profiles is
			// checked, so it exists even when there is nothing to copy.
			string sdkVersion = GetPublishDirectory(GetSdkAssemblyVersion());

			if (profiles != null)
			{
				// Profiles add referenced assembly file names as keys, so a file referenced by
				// several profiles is copied only once.
				Hashtable assemblyFileNames = new Hashtable();
				int length = profiles.Length;
				for (int i = 0; i < length; i++)
				{
					RulesProfile profile = profiles[i];
					profile.PopulateReferencedRuleAssemblies(assemblyFileNames);
				}

				if (assemblyFileNames != null)
				{
					foreach (string assemblyFileName in assemblyFileNames.Keys)
					{
						CopyMatchingFiles(ruleService.RulesDirectory, assemblyFileName, sdkVersion);
					}
				}
			}
		}

		private void PublishSharedDictionary()
		{
			if (TalreLio.Core.Constants.Property.IsAdmin())
			{
				IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
				// Publishing needs both administrator rights and the PublishSharedDictionary
				// property, which defaults to false.
				bool publishDictionary = propertyService.GetProperty("PublishSharedDictionary", false);
				if (publishDictionary)
				{
					string sourceFile = TalreLio.CodeItRight.Sdk.Core.Constants.UserDictionary;
					// The user dictionary overwrites Shared.dic in the shared folder.
					string targetFile = Path.Combine(TalreLio.Core.Constants.Folder.SharedFolder, "Shared.dic");
					try
					{
						File.Copy(sourceFile, targetFile, true);
					}
					catch (Exception ex)
					{
						throw new ApplicationException("cannot copy shared dictionary from \"" + sourceFile + "\" to \"" + targetFile + "\": " + ex);
					}
				}
			}
		}

		private bool CanCloseProfile()
		{
			RulesProfile profile = profileService.CurrentProfile;
			// Closing is allowed without asking when nothing is modified or no profile is loaded.
			if (Modified)
			{
                if (profile != null)
                {
                    switch (MessageBox.Show(this, "Profile was modified. Save changes?", Text, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question))
                    {
                        case DialogResult.No:
                            break;
                        case DialogResult.Yes:
                            // Yes closes only if the save succeeded; No discards the changes;
                            // Cancel keeps the profile open.
                            bool hasSaved = ConfirmProfileSave();
                            if (!hasSaved)
                                return false;
                            break;
                        case DialogResult.Cancel:
                            return false;
                    }
                }
			}
			return true;
		}

		private void SelectProfileNode()
		{
			// Window repainting is locked while the tree is rebuilt. The finally block unlocks it
			// and removes the BeforeSelect handler even if population throws.
			bool result = NativeMethods.LockWindowUpdate(Handle);
			profileTree.TreeView.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(TreeViewBeforeCheck);

			try
			{
				// Selection and top node are captured before PopulateRules and matched afterwards
				// by FullPath, so they carry over even when the tree's nodes are recreated.
				TreeNode selectedNode = profileTree.TreeView.SelectedNode;
				TreeNode topNode = profileTree.TreeView.TopNode;
				PopulateRules();
				// If nothing was selected or scrolled before, the state after repopulation is used
				// instead.
				if (selectedNode == null)
				{
					selectedNode = profileTree.TreeView.SelectedNode;
				}
				if (topNode == null)
				{
					topNode = profileTree.TreeView.TopNode;
				}
				if (selectedNode != null && topNode != null)
				{
					TreeNode node = FindNodeByText(profileTree.TreeView.Nodes, selectedNode.FullPath);
					TreeNode newTopNode = FindNodeByText(profileTree.TreeView.Nodes, topNode.FullPath);
					// When the old top node's path no longer exists in the tree, SelectFirstRule
					// is used instead of restoring the old position.
					if (newTopNode != null)
					{
						if (node != null)
						{
							profileTree.TreeView.SelectedNode = node;
						}
						profileTree.TreeView.TopNode = newTopNode;
						newTopNode.EnsureVisible();
					}
					else
					{
						SelectFirstRule();
					}
				}
				filterTextBox.SelectText();
			}
			finally
			{
				profileTree.TreeView.BeforeSelect -= new System.Windows.Forms.TreeViewCancelEventHandler(TreeViewBeforeCheck);
				bool dispose = NativeMethods.LockWindowUpdate(IntPtr.Zero);
			}
		}

		/// <summary>
		/// Depth-first, pre-order search that returns the first node, parent before children, whose
		/// FullPath equals path, or null if none matches.
		/// </summary>
		private TreeNode FindNodeByText(TreeNodeCollection nodes, string path)
		{
			for (int i = nodes.Count, j = 0; j < i; j++)
			{
				TreeNode node = nodes[j];
				if (node.FullPath == path)
				{
					return node;
				}
				else
				{
					if (node.Nodes != null)
					{
						if (node.Nodes.Count > 0)
						{
							TreeNode child = FindNodeByText(node.Nodes, path);
							if (child != null)
							{
								return child;
							}
						}
					}
				}
			}
			return null;
		}

		private void AddSeverityMenu(UltraToolbarsManager toolbarsManager, UltraToolbar actionsToolbar)
		{
			// Every SeverityLevel name, None included, becomes a pair of tool key and label. The
			// label comes from the name's ElementAttribute text, and the key is mi_ShowSeverity_
			// followed by the name.
			string[] severities = Enum.GetNames(typeof(SeverityLevel));
			string[][] nvPair = new string[severities.Length][];
			for (int i = 0; i < severities.Length; i++)
			{
				string display = ElementAttribute
					.GetElementAttributeByName(typeof(SeverityLevel), severities[i]).Text;
				nvPair[i] = new string[] { "mi_ShowSeverity_" + severities[i], display };
			}

			// Pairs are passed in enum declaration order, together with the menu key and the "All
			// Severities" caption.
			PopupMenuTool showSeverityPopupMenuTool 
				= BuildRuleMenuWithOptions("mi_ShowSeverity", 
				"All Severities", nvPair, this.toolbarsManager, actionsToolbar);
		}

		private void AddTargetMenu(UltraToolbarsManager toolbarsManager, UltraToolbar actionsToolbar)
		{
			// Targets use the raw enum name as their label, so a member named X gets key
			// mi_ShowTarget_X and label X.
			string[] targets = Enum.GetNames(typeof(RuleTargets));
			string[][] nvPair = new string[targets.Length][];
			for (int i = 0; i < targets.Length; i++)
			{
				string display = targets[i];
				nvPair[i] = new string[] { "mi_ShowTarget_" + targets[i], display };
			}

			PopupMenuTool showTargetPopupMenuTool
				= BuildRuleMenuWithOptions("mi_ShowTarget",
				"All Targets", nvPair, this.toolbarsManager, actionsToolbar);

		}

		private void AddScopeMenu(UltraToolbarsManager toolbarsManager, UltraToolbar actionsToolbar)
		{
			// Scopes follow the same pattern as targets, with the mi_ShowScope_ key prefix and the
			// raw name as label.
			string[] scopes = Enum.GetNames(typeof(RuleScopes));
			string[][] nvPair = new string[scopes.Length][];
			for (int i = 0; i < scopes.Length; i++)
			{
				string display = scopes[i];
				nvPair[i] = new string[] { "mi_ShowScope_" + scopes[i], display };
			}

			PopupMenuTool showScopePopupMenuTool
				= BuildRuleMenuWithOptions("mi_ShowScope",
				"All Scopes", nvPair, this.toolbarsManager, actionsToolbar);
		}

		private void AddLanguageMenu(UltraToolbarsManager toolbarsManager, UltraToolbar actionsToolbar)
		{
			// Languages follow the same pattern, with the mi_ShowLanguage_ key prefix and the raw
			// name as label.
			string[] languages = Enum.GetNames(typeof(Languages));
			string[][] nvPair = new string[languages.Length][];
			for (int i = 0; i < languages.Length; i++)
			{
				string display = languages[i];
				nvPair[i] = new string[] { "mi_ShowLanguage_" + languages[i], display };
			}

			PopupMenuTool showLanguagePopupMenuTool
				= BuildRuleMenuWithOptions("mi_ShowLanguage", 
				"All Languages", nvPair, this.toolbarsManager, actionsToolbar);
		}
		#endregion
	}
}
