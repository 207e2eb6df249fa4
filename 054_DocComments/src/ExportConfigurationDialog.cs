/*
 * Lets the user choose which parts of the current rule configuration go into an exported file.
 * When the form loads, InitTreeViewFromCategoriesAndCollections builds a checkable tree from the
 * object set through Configuration and keeps each category node in a field. Checking a node passes
 * the state down through AfterCheck, and the helper bar checks, unchecks, expands or collapses the
 * whole tree. On Export, ExportConfiguration asks for a target file, loads it and calls
 * CopySettings with the current file's location. It then removes each entry whose node is
 * unchecked and saves. Configuration must be set before the form loads, because the tree is built
 * from it without a null check.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;
using TalreLio.Core.Utils;
using TalreLio.GhostDoc;

namespace DocComments
{
	internal partial class ExportConfigurationDialog : Form
	{
		#region Fields

		/// <summary>
		/// True while the tree is being rebuilt, so that AfterCheck does not push check states down
		/// while nodes are still being added.
		/// </summary>
		private bool m_isInTreeViewUpdate;
		private RuleConfigurationFile m_currentConfiguration;

		/// <summary>
		/// Category nodes kept so ExportConfiguration can read back their children's check states.
		/// They are null until InitTreeViewFromCategoriesAndCollections has run.
		/// </summary>
		private TreeNode m_acronymsTreeNode;
		private TreeNode m_abbreviationsTreeNode;
		private TreeNode m_summaryOverridesTreeNode;
		private TreeNode m_triggerWordsTreeNode;
		private TreeNode m_adjectivesTreeNode;
		private TreeNode m_noTheTripletsTreeNode;
		private TreeNode m_nonBreakingWordsTreeNode;
		private TreeNode m_namespaceTreeNode;
		private TreeNode m_classTreeNode;
		private TreeNode m_interfaceTreeNode;
		private TreeNode m_structTreeNode;
		private TreeNode m_enumTreeNode;
		private TreeNode m_delegateTreeNode;
		private TreeNode m_constructorTreeNode;
		private TreeNode m_fieldTreeNode;
		private TreeNode m_eventTreeNode;
		private TreeNode m_indexerTreeNode;
		private TreeNode m_methodTreeNode;
		private TreeNode m_parameterTreeNode;
		private TreeNode m_propertyTreeNode;
		private TreeNode m_jsVariableTreeNode;
		private TreeNode m_jsFunctionTreeNode;
		private TreeNode m_cstOptionsTreeNode;

		#endregion

		#region Constructors

		public ExportConfigurationDialog()
		{
			this.InitializeComponent();
			// Set after InitializeComponent, so it replaces the designer's 792 x 475 minimum with
			// 600 x 475.
			this.MinimumSize = new Size(600, 475);
			ResizeFormControlsDPI();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Holds the configuration that the tree is built from and whose FileLocation the export
		/// refers to.
		/// </summary>
		[System.ComponentModel.DefaultValue(null)]
		[System.ComponentModel.Browsable(false)]
		public RuleConfigurationFile Configuration
		{
			get { return this.m_currentConfiguration; }
			set { this.m_currentConfiguration = value; }
		}

		#endregion

		#region Methods

		#region protected/private

		private void ConfigurationItemsTreeView_AfterCheck(Object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			// Skipped during a rebuild, where every node is created already checked and cascading
			// is not wanted.
			if (this.m_isInTreeViewUpdate)
			{
				return;
			}

			// Assigning Checked in code raises AfterCheck again for each child, so the state
			// spreads through the whole subtree, one level per call.
			foreach (TreeNode node in e.Node.Nodes)
			{
				node.Checked = e.Node.Checked;
			}
		}

		private void ExportButtonClicked(Object sender, System.EventArgs e)
		{
			// ExportConfiguration reports its own errors and returns nothing, so OK is set whether
			// or not a file was written.
			ExportConfiguration();
			DialogResult = System.Windows.Forms.DialogResult.OK;
		}

		private void c_ctlTreeHelper_CheckAll(object sender, System.EventArgs e)
		{
			// Only root nodes are set here. AfterCheck carries the state down to every descendant.
			foreach (TreeNode node in this.ConfigurationItemsTreeView.Nodes)
			{
				node.Checked = true;
			}
		}

		private void c_ctlTreeHelper_CollapseAll(object sender, System.EventArgs e)
		{
			this.ConfigurationItemsTreeView.CollapseAll();
			if (this.ConfigurationItemsTreeView.Nodes.Count > 0)
			{
				// After collapsing, the last root is scrolled into view so the short list of roots
				// is brought into view.
				this.ConfigurationItemsTreeView.Nodes[this.ConfigurationItemsTreeView.Nodes.Count - 1].EnsureVisible();
			}
		}

		private void c_ctlTreeHelper_ExpandAll(object sender, System.EventArgs e)
		{
			this.ConfigurationItemsTreeView.ExpandAll();
		}

		private void c_ctlTreeHelper_UncheckAll(object sender, System.EventArgs e)
		{
			foreach (TreeNode node in this.ConfigurationItemsTreeView.Nodes)
			{
				node.Checked = false;
			}
		}

		/// <summary>
		/// Used for plain string entries and dictionary keys. Each child's Tag holds its string,
		/// which the export later uses as the key to remove.
		/// </summary>
		private TreeNode AddTreeNodeCollection(TreeNodeCollection parent, String parentText, System.Collections.IEnumerable collection)
		{
			TreeNode parentNode = parent.Add(parentText);
			parentNode.Checked = true;

			// Each element is cast to String, so an element of another type throws
			// InvalidCastException.
			foreach (String entry in collection)
			{
				TreeNode node = parentNode.Nodes.Add(entry);
				node.Tag = entry;
				node.Checked = true;
			}

			return parentNode;
		}

		/// <summary>
		/// Rule children get no Tag. The export matches them to rules by position instead.
		/// </summary>
		private TreeNode AddTreeNodeCollection(TreeNodeCollection parent, String parentText, RuleCollection collection)
		{
			TreeNode parentNode = parent.Add(parentText);
			parentNode.Checked = true;

			foreach (Rule rule in collection)
			{
				TreeNode node = parentNode.Nodes.Add(rule.Pattern);
				node.Checked = true;
			}

			return parentNode;
		}

		private void AddTreeOption(TreeNode parent, String optionText, OptionItem optionItem)
		{
			TreeNode optionNode = parent.Nodes.Add(optionText);
			optionNode.Tag = optionItem;
			optionNode.Checked = true;
		}

		/// <summary>
		/// Each child's Tag holds an OptionItem value, and its text shows the current setting, for
		/// example "True represented as: " followed by options.True.
		/// </summary>
		private TreeNode AddOptionsCategory(TreeNodeCollection parent, String categoryText, Options options)
		{
			TreeNode optionsNode = parent.Add(categoryText);
			optionsNode.Checked = true;

			AddTreeOption(optionsNode, "Null represented as: " + options.Null, OptionItem.NullLiteral);
			AddTreeOption(optionsNode, "False represented as: " + options.False, OptionItem.FalseLiteral);
			AddTreeOption(optionsNode, "True represented as: " + options.True, OptionItem.TrueLiteral);
			AddTreeOption(optionsNode, "Custom text: " + options.CustomText, OptionItem.CustomText);

			return optionsNode;
		}

		private void InitTreeViewFromCategoriesAndCollections()
		{
			// BeginUpdate stops repainting while dozens of nodes are added, and the flag stops
			// cascading. Both are undone at the end.
			this.m_isInTreeViewUpdate = true;
			this.ConfigurationItemsTreeView.BeginUpdate();
			this.ConfigurationItemsTreeView.Nodes.Clear();

			this.m_acronymsTreeNode = AddTreeNodeCollection(this.ConfigurationItemsTreeView.Nodes, "Acronyms", this.m_currentConfiguration.Configuration.Acronyms.Keys);
			this.m_abbreviationsTreeNode = AddTreeNodeCollection(this.ConfigurationItemsTreeView.Nodes, "Abbreviations", this.m_currentConfiguration.Configuration.Abbreviations.Keys);
			this.m_summaryOverridesTreeNode = AddTreeNodeCollection(this.ConfigurationItemsTreeView.Nodes, "SummaryOverrides", this.m_currentConfiguration.Configuration.SummaryOverrides.Keys);
			this.m_triggerWordsTreeNode = AddTreeNodeCollection(this.ConfigurationItemsTreeView.Nodes, "\"Of the\" trigger words", this.m_currentConfiguration.Configuration.TriggerWords);
			this.m_adjectivesTreeNode = AddTreeNodeCollection(this.ConfigurationItemsTreeView.Nodes, "\"Of the\" adjectives", this.m_currentConfiguration.Configuration.Adjectives);
			this.m_noTheTripletsTreeNode = AddTreeNodeCollection(this.ConfigurationItemsTreeView.Nodes, "\"No the\" words", this.m_currentConfiguration.Configuration.NoTheTriplets);
			this.m_nonBreakingWordsTreeNode = AddTreeNodeCollection(this.ConfigurationItemsTreeView.Nodes, "Non-breaking words", this.m_currentConfiguration.Configuration.NonBreakingWords);

			// The rule categories are nested under one "Rules" node instead of sitting at the
			// root.
			TreeNode categoriesNode = this.ConfigurationItemsTreeView.Nodes.Add("Rules");
			categoriesNode.Checked = true;

			this.m_namespaceTreeNode = AddTreeNodeCollection(categoriesNode.Nodes, "Namespace rules", this.m_currentConfiguration.Configuration.NamespaceRules);
			this.m_classTreeNode = AddTreeNodeCollection(categoriesNode.Nodes, "Class rules", this.m_currentConfiguration.Configuration.ClassRules);
			this.m_interfaceTreeNode = AddTreeNodeCollection(categoriesNode.Nodes, "Interface rules", this.m_currentConfiguration.Configuration.InterfaceRules);
			this.m_structTreeNode = AddTreeNodeCollection(categoriesNode.Nodes, "Struct rules", this.m_currentConfiguration.Configuration.StructRules);
			this.m_enumTreeNode = AddTreeNodeCollection(categoriesNode.Nodes, "Enum rules", this.m_currentConfiguration.Configuration.EnumRules);
			this.m_delegateTreeNode = AddTreeNodeCollection(categoriesNode.Nodes, "Delegate rules", this.m_currentConfiguration.Configuration.DelegateRules);
			this.m_constructorTreeNode = AddTreeNodeCollection(categoriesNode.Nodes, "Constructor rules", this.m_currentConfiguration.Configuration.ConstructorRules);
			this.m_fieldTreeNode = AddTreeNodeCollection(categoriesNode.Nodes, "Field rules", this.m_currentConfiguration.Configuration.FieldRules);
			this.m_eventTreeNode = AddTreeNodeCollection(categoriesNode.Nodes, "Event rules", this.m_currentConfiguration.Configuration.EventRules);
			this.m_indexerTreeNode = AddTreeNodeCollection(categoriesNode.Nodes, "Indexer rules", this.m_currentConfiguration.Configuration.IndexerRules);
			this.m_methodTreeNode = AddTreeNodeCollection(categoriesNode.Nodes, "Method rules", this.m_currentConfiguration.Configuration.MethodRules);
			this.m_parameterTreeNode = AddTreeNodeCollection(categoriesNode.Nodes, "Parameter rules", this.m_currentConfiguration.Configuration.ParameterRules);
			this.m_propertyTreeNode = AddTreeNodeCollection(categoriesNode.Nodes, "Property rules", this.m_currentConfiguration.Configuration.PropertyRules);
			this.m_jsVariableTreeNode = AddTreeNodeCollection(categoriesNode.Nodes, "JavaScript Varialbe rules", this.m_currentConfiguration.Configuration.JsVariableRules);
			this.m_jsFunctionTreeNode = AddTreeNodeCollection(categoriesNode.Nodes, "JavaScript Function rules", this.m_currentConfiguration.Configuration.JsFunctionRules);

			this.m_cstOptionsTreeNode = AddOptionsCategory(this.ConfigurationItemsTreeView.Nodes, "Options", this.m_currentConfiguration.Configuration.Options);

			// CollapseAll runs before EndUpdate, so the tree first appears collapsed. Only the
			// first root, Acronyms, is expanded after repainting resumes.
			this.ConfigurationItemsTreeView.CollapseAll();
			categoriesNode.EnsureVisible();
			this.ConfigurationItemsTreeView.EndUpdate();

			if (this.ConfigurationItemsTreeView.Nodes.Count > 0)
			{
				this.ConfigurationItemsTreeView.Nodes[0].Expand();
			}

			this.m_isInTreeViewUpdate = false;
		}

		/// <summary>
		/// Returns null when the user cancels or chooses the active configuration's own file.
		/// Otherwise it returns the chosen path, with ".gdc" added if no extension was typed.
		/// </summary>
		private String GetExportFileName()
		{
			using (System.Windows.Forms.SaveFileDialog dialog = new System.Windows.Forms.SaveFileDialog())
			{
				dialog.Title = "Export";
				dialog.Filter = "GhostDoc config files (*.gdc)|*.gdc|All files (*.*)|*.*";
				dialog.CheckFileExists = false;
				dialog.RestoreDirectory = true;
				dialog.CheckPathExists = true;
				dialog.DefaultExt = ".gdc";
				dialog.AddExtension = true;
				dialog.OverwritePrompt = true;

				if (dialog.ShowDialog() != DialogResult.OK)
				{
					return null;
				}

				// The comparison ignores case, so "C:\A.gdc" and "c:\a.gdc" count as the same
				// file.
				if (String.Compare(this.m_currentConfiguration.FileLocation, dialog.FileName, true) == 0)
				{
					DialogResult result = MessageBox.Show(this, "The specified filename is used by the currently active configration file." + Environment.NewLine + "Please choose another filename and/or location.", TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
					return null;
				}

				return dialog.FileName;
			}
		}

		/// <summary>
		/// StringCollection.Remove deletes only the first match, so duplicate strings need one
		/// unchecked node each to all be removed.
		/// </summary>
		private void ExportStringsFromTreeNodeCollection(TreeNode treeNode, StringCollection collection)
		{
			foreach (TreeNode node in treeNode.Nodes)
			{
				if (!node.Checked)
				{
					collection.Remove((String) node.Tag);
				}
			}
		}

		/// <summary>
		/// Children are matched to rules by index, so the collection must line up with the nodes
		/// built from the current configuration, index for index.
		/// </summary>
		private void ExportRulesFromTreeNodeCollection(TreeNode treeNode, RuleCollection collection)
		{
			// The loop walks backwards so that RemoveAt does not shift rules not yet visited. With
			// 3 rules where nodes 0 and 2 are unchecked, i=2 removes, i=1 keeps and i=0 removes,
			// leaving the original rule 1.
			for(int i = collection.Count - 1; i >= 0; i--)
			{
				TreeNode node = treeNode.Nodes[i];
				if (!node.Checked)
				{
					collection.RemoveAt(i);
				}
			}
		}

		private void ExportOptionsFromTreeNodeCollection(TreeNode treeNode, Options options)
		{
		}

		private void ExportConfiguration()
		{
			// A null name means the user cancelled or was refused, so nothing is loaded or
			// written.
			String fileName = GetExportFileName();
			if (fileName == null)
			{
				return;
			}

			// Records the step in progress so the error message can tell whether building the data
			// or saving it failed.
			String stage = String.Empty;
			try
			{
				stage = "Exporting configuration data failed:";
				// The target file is loaded first. The removals below then run on exportConfig
				// after CopySettings, keyed by the strings and positions taken from the tree.
				RuleConfigurationFile exportConfig = RuleConfigurationFile.Load(fileName);
				exportConfig.CopySettings(this.m_currentConfiguration.FileLocation);

				// Dictionary-backed categories are handled inline, removing each unchecked node's
				// key stored in Tag.
				foreach (TreeNode rootNode in this.m_acronymsTreeNode.Nodes)
				{
					if (!rootNode.Checked)
					{
						exportConfig.Configuration.Acronyms.Remove((String) rootNode.Tag);
					}
				}

				foreach (TreeNode rootNode in this.m_abbreviationsTreeNode.Nodes)
				{
					if (!rootNode.Checked)
					{
						exportConfig.Configuration.Abbreviations.Remove((String) rootNode.Tag);
					}
				}

				foreach (TreeNode rootNode in this.m_summaryOverridesTreeNode.Nodes)
				{
					if (!rootNode.Checked)
					{
						exportConfig.Configuration.SummaryOverrides.Remove((String)rootNode.Tag);
					}
				}

				ExportStringsFromTreeNodeCollection(this.m_triggerWordsTreeNode, exportConfig.Configuration.TriggerWords);
				ExportStringsFromTreeNodeCollection(this.m_adjectivesTreeNode, exportConfig.Configuration.Adjectives);
				ExportStringsFromTreeNodeCollection(this.m_noTheTripletsTreeNode, exportConfig.Configuration.NoTheTriplets);
				ExportStringsFromTreeNodeCollection(this.m_nonBreakingWordsTreeNode, exportConfig.Configuration.NonBreakingWords);

				ExportRulesFromTreeNodeCollection(this.m_namespaceTreeNode, exportConfig.Configuration.NamespaceRules);
				ExportRulesFromTreeNodeCollection(this.m_classTreeNode, exportConfig.Configuration.ClassRules);
				ExportRulesFromTreeNodeCollection(this.m_interfaceTreeNode, exportConfig.Configuration.InterfaceRules);
				ExportRulesFromTreeNodeCollection(this.m_structTreeNode, exportConfig.Configuration.StructRules);
				ExportRulesFromTreeNodeCollection(this.m_enumTreeNode, exportConfig.Configuration.EnumRules);
				ExportRulesFromTreeNodeCollection(this.m_delegateTreeNode, exportConfig.Configuration.DelegateRules);
				ExportRulesFromTreeNodeCollection(this.m_constructorTreeNode, exportConfig.Configuration.ConstructorRules);
				ExportRulesFromTreeNodeCollection(this.m_fieldTreeNode, exportConfig.Configuration.FieldRules);
				ExportRulesFromTreeNodeCollection(this.m_eventTreeNode, exportConfig.Configuration.EventRules);
				ExportRulesFromTreeNodeCollection(this.m_indexerTreeNode, exportConfig.Configuration.IndexerRules);
				ExportRulesFromTreeNodeCollection(this.m_methodTreeNode, exportConfig.Configuration.MethodRules);
				ExportRulesFromTreeNodeCollection(this.m_parameterTreeNode, exportConfig.Configuration.ParameterRules);
				ExportRulesFromTreeNodeCollection(this.m_propertyTreeNode, exportConfig.Configuration.PropertyRules);
				ExportRulesFromTreeNodeCollection(this.m_jsVariableTreeNode, exportConfig.Configuration.JsVariableRules);
				ExportRulesFromTreeNodeCollection(this.m_jsFunctionTreeNode, exportConfig.Configuration.JsFunctionRules);

				ExportOptionsFromTreeNodeCollection(this.m_cstOptionsTreeNode, exportConfig.Configuration.Options);

				stage = "Writing configuration data failed:";
				// Save is called only after every category has been filtered. An exception at any
				// earlier point leaves the file unwritten.
				exportConfig.Save();
			}
			catch (Exception ex)
			{
				// The format gives the file name, a newline, the failing stage, another newline
				// and the full exception text. The error is shown and not rethrown.
				DialogResult result = MessageBox.Show(this, String.Format("Error exporting to \"{0}\": {1}{2}{1}{3}", fileName, Environment.NewLine, stage, ex.ToString()), TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
			}
		}

		private void ResizeFormControlsDPI()
		{
			// Base row height 19 and indent 16 are passed through ControlScale.DPI. This runs both
			// in the constructor and on load.
			this.ConfigurationItemsTreeView.ItemHeight = ControlScale.DPI(19);
			this.ConfigurationItemsTreeView.Indent = ControlScale.DPI(16);
		}

		#endregion

		#endregion
	}
}
