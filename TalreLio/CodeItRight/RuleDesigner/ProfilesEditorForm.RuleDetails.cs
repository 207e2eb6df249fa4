/*
 * Moves one rule's settings between an IRule and the editor's detail controls. ShowRule fills the
 * controls from a rule, or blanks them for null, while window redraw is suspended. It finds the
 * rule's modification date, assembly and configurable properties by reflection, and opens its help
 * page when the help tab is active. SaveRule writes the edited values back and re-keys the
 * ruleByName and categoryNodes lookups when the name changes. ClearDetails blanks the controls,
 * and ApplyReadOnlyState switches the editable controls' look.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.Runtime.InteropServices;

using Infragistics.Win;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinGrid;

using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.RulesEngine;
using TalreLio.CodeItRight.Gui;
using TalreLio.CodeItRight.Sdk.Core.Rules;

using mshtml;

namespace TalreLio.CodeItRight.RuleDesigner
{
	public sealed partial class ProfilesEditorForm : Form
	{
		#region Event Handling and related Methods

		#region Display Rule Properties

		/// <summary>
		/// Fills the detail controls from rule; null gives empty text, None flags and severity
		/// index 0.
		/// </summary>
		private void ShowRule( IRule rule )
		{
			// Win32 lets only one window be locked at a time; the finally block unlocks it with
			// IntPtr.Zero so redraw resumes even after an exception.
			LockWindowUpdate( Handle );
			try
			{
				filterTextBox.TextBox.Text             = rule == null ? string.Empty : rule.Name;
				profileDescriptionTextBox.TextBox.Text = rule != null ? rule.Title : string.Empty;
				// Severity values are one-based and combo indexes zero-based, so a Severity of 3
				// selects index 2; SaveRule adds the 1 back.
				severityCombo.SelectedIndex            = rule != null ? (int)rule.Severity - 1 : 0;

				// init Rule Targets CheckBox
				targetsCheckTree.AvailableValues = rule != null ? rule.AvailableTargets : RuleTargets.None;
				targetsCheckTree.Value           = rule != null ? rule.Targets : RuleTargets.None;
				descriptionTextBox.TextBox.Text  = FormatTargets( targetsCheckTree.Value );

				// init Rule Scopes CheckBox
				scopesCheckList.Value = rule != null ? rule.Scopes : RuleScopes.None;
				nameTextBox.TextBox.Text = FormatScopes( scopesCheckList.Value );

				idBox.TextBox.Text               = rule != null ? rule.ID : string.Empty;
				captionBox.TextBox.Text          = rule != null ? rule.Title : string.Empty;
				ruleCategoryTextBox.TextBox.Text = rule != null ? rule.GetType().Name : string.Empty;
				categoryBox.TextBox.Text         = rule != null ? rule.Category.ToString() : string.Empty;
				languagesBox.TextBox.Text        = rule != null ? rule.Languages.ToString() : string.Empty;
				helpLink.Tag = helpLink.Text = string.Empty;
				// A help link is built only for IDs shorter than 10 characters; otherwise it stays
				// empty.
				if( rule != null && rule.ID != null )
				{
					if( rule.ID.Length < 10 )
					{
						helpLink.Tag = helpLink.Text = RuleSupportUrl + rule.ID;
					}
				}

				// Each auto-correction option goes on its own line, joined with CRLF.
				if( rule != null && rule.CanCorrect && rule.AutoCorrectionOptions != null )
					autoCorrectBox.Text = string.Join( "\r\n", rule.AutoCorrectionOptions );
				else
					autoCorrectBox.Text = null;

				authorBox.TextBox.Text = rule != null ? rule.Author : string.Empty;
				emailBox.TextBox.Text  = rule != null ? rule.Email : string.Empty;

				if( rule != null )
				{
					modifiedDateBox.TextBox.Text = string.Empty;
					Type ruleType = rule.GetType();
					// Only attributes declared on the rule's own type count, since inherit is
					// false, and only the first is read.
					object[] ruleAttributes = ruleType.GetCustomAttributes( typeof(ModificationDateAttribute), false );
					if( ruleAttributes != null && 0<ruleAttributes.Length )
					{
						ModificationDateAttribute attr = ruleAttributes[0] as ModificationDateAttribute;
						if( attr != null )
						{
							modifiedDateBox.TextBox.Text = attr.Date.ToString();
						}
					}

					assemblyBox.TextBox.Text = Assembly.GetAssembly( ruleType ).Location;
				}
				else
				{
					modifiedDateBox.TextBox.Text = string.Empty;
					assemblyBox.TextBox.Text     = string.Empty;
				}

				int configurablePropertiesCount = 0;
				if( rule != null )
				{
					Type itemType = rule.GetType();
					// Counts public instance properties that are both readable and writable, carry
					// ConfigurablePropertyAttribute (inherited lookup allowed) and are not
					// predefined.
					PropertyInfo[] props = itemType.GetProperties( BindingFlags.Instance | BindingFlags.Public );
					for( int i = 0; i < props.Length; i++ )
					{
						PropertyInfo propInfo = props[i];
						if( propInfo.CanRead && propInfo.CanWrite )
						{
							object[] attributes = propInfo.GetCustomAttributes( typeof( ConfigurablePropertyAttribute ), true );
							if( attributes != null && attributes.Length > 0 )
							{
								ConfigurablePropertyAttribute cpAttr = (ConfigurablePropertyAttribute)attributes[0];
								if( cpAttr.IsPredefinedProperty == false )
								{
									configurablePropertiesCount++;
								}
							}
						}
					}
				}
				// A rule with no such properties is passed on as null, not as itself.
				if( configurablePropertiesCount > 0 )
					SetEditedRule( rule );
				else
					SetEditedRule( null );

				errorProvider.SetError( filterTextBox, string.Empty );
				errorProvider.SetError( profileDescriptionTextBox, string.Empty );
				errorProvider.SetError( propertyGrid, string.Empty );

				if( rule != null )
				{
					// Help is loaded only while the tab at index 2 is selected; currentRule2 keeps
					// the rule it shows.
					if( editorTabs.SelectedIndex == 2 )
					{
						currentRule2 = rule;
						NavigateHelp( string.Format( HelpFileUrlFormat, FileUtilityService.InstalledAppPath, rule.GetType().Name ) );
					}
				}
			}
			finally
			{
				LockWindowUpdate( IntPtr.Zero );
			}
		}

		/// <summary>
		/// Navigates helpBrowser to url with every optional Navigate argument left null.
		/// </summary>
		private void NavigateHelp( string url )
		{
			object Flags = null;
			object targetFrameName = null;
			object postData = null;
			object Headers = null;

			// The value from GetNavigationSoundFile is cleared to empty for the navigation, but
			// only when it is non-null.
			savedWorkingDirectory = GetNavigationSoundFile();

			if( savedWorkingDirectory != null )
				SetNavigationSoundFile( string.Empty );

			try
			{
				// Navigation errors are swallowed, so a missing help page leaves the browser as it
				// was.
				helpBrowser.Navigate( url, ref Flags, ref targetFrameName, ref postData, ref Headers );
			}
			catch
			{
				;// do nothing
			}
			finally
			{
				// Restores the saved value whether or not navigation failed.
				SetNavigationSoundFile( savedWorkingDirectory );
			}
		}
				
		#endregion

		#region Document Rule Properties

		/// <summary>
		/// Copies the controls' values into rule and marks the form Modified; any exception goes to
		/// the IHandledExceptionService and Modified stays unchanged.
		/// </summary>
		private void SaveRule( IRule rule )
		{
			try
			{
				errorProvider.SetError( filterTextBox, string.Empty );
				errorProvider.SetError( profileDescriptionTextBox, string.Empty );
				errorProvider.SetError( propertyGrid, string.Empty );

				string oldName = rule.Name;
				rule.Name		  = filterTextBox.TextBox.Text;
				// On a rename, both lookups move from the old key to the new one; if the new name
				// is already a key, the existing entry is kept and the moved one is dropped.
				if( !(oldName == rule.Name) )
				{
					if( ruleByName.ContainsKey(oldName) )
						ruleByName.Remove(oldName);

					if( !ruleByName.ContainsKey(rule.Name) )
						ruleByName.Add(rule.Name, rule);

					// Entries in categoryNodes are either a single TreeNode or a collection of
					// TreeNodes, so both shapes are tried.
					TreeNode ruleNode = categoryNodes[oldName] as TreeNode;
					if( ruleNode != null )
					{
						categoryNodes.Remove(oldName);
						if( !categoryNodes.ContainsKey(rule.Name) )
							categoryNodes.Add(rule.Name, ruleNode);
					}
					else
					{
						ICollection<TreeNode> nodeList = categoryNodes[oldName] as ICollection<TreeNode>;
						if( nodeList != null )
						{
							categoryNodes.Remove(oldName);
							if( !categoryNodes.ContainsKey(rule.Name) )
								categoryNodes.Add(rule.Name, nodeList);
						}
					}
				}
				rule.Title		  = profileDescriptionTextBox.TextBox.Text;
				rule.Severity	  = (SeverityLevel)(severityCombo.SelectedIndex + 1);
				rule.Targets	  = targetsCheckTree.Value;
				rule.Scopes		  = scopesCheckList.Value;
				if( profileTree.TreeView.SelectedNode != null )
				{
					profileTree.TreeView.SelectedNode.Text = rule.Name;

					// Renames every tree node recorded under the new name so all places that list
					// the rule match.
					ICollection<TreeNode> list = categoryNodes[rule.Name] as ICollection<TreeNode>;
					if( list != null )
					{
						foreach( TreeNode node in list )
						{
							node.Text = rule.Name;
						}
					}
				}

				Modified = true;
			}
			catch( Exception ex )
			{
				IHandledExceptionService exService = (IHandledExceptionService)ServiceManager.Services.GetService( typeof(IHandledExceptionService) );
				exService.HandledExceptionHandler( ex );
			}
		}

		#endregion

		#region Clear Rule Properties

		/// <summary>
		/// Blanks the editing controls and their error marks without suspending redraw; failures
		/// are reported through IHandledExceptionService.
		/// </summary>
		private void ClearDetails()
		{
			try
			{
				filterTextBox.TextBox.Text = null;
				profileDescriptionTextBox.TextBox.Text = null;
				severityCombo.SelectedIndex = 0;

				// init Rule Targets CheckBox
				targetsCheckTree.AvailableValues = RuleTargets.None;
				targetsCheckTree.Value           = RuleTargets.None;
				descriptionTextBox.TextBox.Text  = FormatTargets( targetsCheckTree.Value );

				// init Rule Scopes CheckBox
				scopesCheckList.Value = RuleScopes.None;
				nameTextBox.TextBox.Text = FormatScopes( scopesCheckList.Value );
			
				categoryBox.TextBox.Text			= null;
				languagesBox.TextBox.Text			= null;

				helpLink.Tag = helpLink.Text = string.Empty;

				autoCorrectBox.Text					= null;
				authorBox.TextBox.Text				= null;
				emailBox.TextBox.Text				= null;
				modifiedDateBox.TextBox.Text		= null;
				assemblyBox.TextBox.Text			= null;
				SetEditedRule( null );

				errorProvider.SetError( filterTextBox, string.Empty );
				errorProvider.SetError( profileDescriptionTextBox, string.Empty );
				errorProvider.SetError( propertyGrid, string.Empty );
			}
			catch( Exception ex )
			{
				IHandledExceptionService exService = (IHandledExceptionService)ServiceManager.Services.GetService( typeof(IHandledExceptionService) );
				exService.HandledExceptionHandler( ex );
			}
		}

		#endregion

		#region Read Only State

		/// <summary>
		/// In read-only mode the two text boxes take their parent's background and severity can't
		/// be changed; otherwise they return to the standard window color.
		/// </summary>
		private void ApplyReadOnlyState()
		{
			if( ReadOnly )
			{
				filterTextBox.BackColor = profileDescriptionTextBox.BackColor = filterTextBox.Parent.BackColor;
				severityCombo.Enabled = false;
				return;
			}

			filterTextBox.BackColor = profileDescriptionTextBox.BackColor = SystemColors.Window;
			severityCombo.Enabled = true;
		}

		#endregion

		#region Native Methods

		/// <summary>
		/// Win32 call used by ShowRule to suspend drawing of a window; a zero handle releases the
		/// lock.
		/// </summary>
		[DllImport( "user32.dll" )]
		private static extern bool LockWindowUpdate( IntPtr hWndLock );

		#endregion

        #endregion
    }
}
