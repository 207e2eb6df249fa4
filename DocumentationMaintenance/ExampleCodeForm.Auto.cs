/*
 * Edits the XML documentation text shown in the form's editor. It wraps the text from GetContent
 * in a synthetic <doc> root, finds elements with XPath, removes or extends them, and writes the
 * root's InnerXml back to the editor. It then sets lastEditorText to that text and regenerates the
 * preview. Tag and section removals ask for Yes/No confirmation first. The example-code methods
 * start from an HTML element id in the tag editor's preview, and the part of that id before the
 * first underscore names the parent tag. Exceptions are logged through UnhandledExceptionManager
 * instead of being propagated.
 */
#pragma warning disable 108,162,219,414,649,687,1591,1573

using System;
using System.Windows.Forms;
using System.Xml;
using mshtml;
using TalreLio.Core.ExceptionHandling;

namespace DocumentationMaintenance
{
	/// <content>
	///  Removes, adds or edits tags and sections of the documentation.
	/// </content>
	internal partial class CommentEditorForm : Form
	{
		#region Remove Tag

		/// <summary>
		///   Removes the tag.
		/// </summary>
		/// <param name = "name">The name.</param>
		/// <param name = "index">The index.</param>
		private void RemoveTagAtLevel(string name, int index)
		{
			// The index is 1-based: an index of 2 selects nl.Item(1), the second matching tag.
			// Zero or a negative index does nothing and shows no prompt.
			if (index > 0)
			{
				XmlDocument docXml = new XmlDocument();

				XmlElement el = null;
				string docstring = null;

				try
				{
					docstring = GetContent();
					// The <doc> wrapper gives the fragment a single root, so LoadXml accepts
					// several top-level tags. A parse failure is caught below and leaves el null.
					docXml.LoadXml(string.Format("<doc>{0}</doc>", docstring));

					if (docXml != null)
					{
						// Only direct children of the root with this name are counted, not nested
						// tags of the same name.
						var nl = docXml.SelectNodes("/doc/" + name);
						if (nl != null)
						{
							if (nl.Count >= index)
							{
								el = nl.Item(index - 1) as XmlElement;
							}
						}

					}
				}
				catch (Exception ex)
				{
					UnhandledExceptionManager.LogExceptionHandler("RemoveTag: ", ex);
				}

				// The prompt is shown even when the lookup failed. In that case the quoted cref is
				// empty, and answering Yes changes nothing.
				if (MessageBox.Show(this, string.Format("Please confirm you want to remove the {0}: '{1}'?\n\nThis action cannot be undone.",
					name, (el != null && el.HasAttribute("cref")) ? el.GetAttribute("cref") : string.Empty),
					this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
				{
					try
					{
						if (el != null)
						{
							el.ParentNode.RemoveChild(el);

							// Reading the root's InnerXml drops the synthetic <doc> wrapper again
							// before the text goes back into the editor.
							docstring = docXml.SelectSingleNode("/doc").InnerXml;
							this.editor.Text = docstring;
							this.lastEditorText = this.editor.Text;
							this.GeneratePreview();
						}
					}
					catch (Exception ex)
					{
						UnhandledExceptionManager.LogExceptionHandler("RemoveTag: ", ex);
					}
				}
			}
		}

		#endregion

		#region Remove Section

		/// <summary>
		///   Removes the section.
		/// </summary>
		/// <param name = "name">The name.</param>
		private void RemoveSection(string name)
		{
			// This is only the label for the prompt. "exceptions" and "permissions" are plural
			// section names that stand for repeated singular tags.
			string removeItem = string.Format("<{0}>", name);
			if (name.Equals("exceptions"))
			{
				removeItem = "Exceptions";
			}
			else if (name.Equals("permissions"))
			{
				removeItem = "Permissions";
			}

			if (MessageBox.Show(this, string.Format("Please confirm you want to remove the section: {0}?\n\nThis action cannot be undone.", removeItem),
				this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
			{
				XmlDocument docXml = new XmlDocument();
				try
				{
					string docstring = GetContent();
					docXml.LoadXml(string.Format("<doc>{0}</doc>", docstring));

					XmlNode node = null;
					XmlNodeList nodes = null;
					bool isChanging = false;

					// value, remarks, returns and example are single sections, so only the first
					// match is removed. exceptions and permissions remove every exception or
					// permission tag. Any other name selects nothing, and the editor is left
					// unchanged.
					if (!name.Equals("value") && !name.Equals("remarks") && !name.Equals("returns") && !name.Equals("example"))
					{
						if (name.Equals("exceptions"))
						{
							nodes = docXml.SelectNodes("/doc/exception");
						}
						else if (name.Equals("permissions"))
						{
							nodes = docXml.SelectNodes("/doc/permission");
						}
					}
					else
					{
						node = docXml.SelectSingleNode("/doc/" + name);
					}

					if (node != null)
					{
						node.ParentNode.RemoveChild(node);
						isChanging = true;
					}
					else if (nodes != null)
					{
						foreach (XmlNode n in nodes)
						{
							XmlNode nn = n.ParentNode.RemoveChild(n);
							isChanging = true;
						}
					}

					// The editor and preview are rewritten only when at least one node was
					// actually removed.
					if (isChanging)
					{
						docstring = docXml.SelectSingleNode("/doc").InnerXml;
						this.editor.Text = docstring;
						this.lastEditorText = this.editor.Text;
						this.GeneratePreview();
					}
				}
				catch (Exception ex)
				{
					UnhandledExceptionManager.LogExceptionHandler("RemoveTag: ", ex);
				}
			}
		}

		/// <summary>
		///   Removes the code contracts.
		/// </summary>
		private void RemoveContractsSection()
		{
			if (MessageBox.Show(this, string.Format("Please confirm you want to remove the section: {0}?\n\nThis action cannot be undone.", "Contracts"),
				this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
			{
				// Each call re-reads the editor content, so later calls see the removals made by
				// earlier ones. Each call that removes something also regenerates the preview.
				RemoveCodeContractTag("requires");
				RemoveCodeContractTag("ensures");
				RemoveCodeContractTag("ensuresOnThrow");
				RemoveCodeContractTag("pure");
				RemoveCodeContractTag("requires");
			}
		}
		#endregion

		#region Remove CodeContractTag

		/// <summary>
		/// Removes every direct child of the root with this name without asking. Confirmation is
		/// left to the caller.
		/// </summary>
		private void RemoveCodeContractTag(string name)
		{
			XmlDocument docXml = new XmlDocument();
			try
			{
				string docstring = GetContent();
				docXml.LoadXml(string.Format("<doc>{0}</doc>", docstring));

				bool isChanging = false;
				var nodes = docXml.SelectNodes("/doc/" + name);
				if (nodes != null)
				{
					foreach (XmlNode n in nodes)
					{
						XmlNode nn = n.ParentNode.RemoveChild(n);
						isChanging = true;
					}
				}

				if (isChanging)
				{
					docstring = docXml.SelectSingleNode("/doc").InnerXml;
					this.editor.Text = docstring;
					this.lastEditorText = this.editor.Text;
					this.GeneratePreview();
				}
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler("RemoveCodeContractTag: ", ex);
			}
		}
		#endregion

		#region AddExampleCodeTag

		private void AddExampleCodeTag()
		{
			XmlDocument docXml = new XmlDocument();
			try
			{
				string docstring = GetContent();
				docXml.LoadXml(string.Format("<doc>{0}</doc>", docstring));

				// Only the first example section is extended, and the empty code element is
				// appended after its existing content. If there is no example tag, nothing
				// happens.
				XmlNode node = docXml.SelectSingleNode("/doc/example");
				if (node != null)
				{
					node.InnerXml = node.InnerXml + "<code></code>";
					this.editor.Text = docXml.DocumentElement.InnerXml;

					this.lastEditorText = this.editor.Text;
					this.GeneratePreview();
				}
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler("AddExampleCodeTag: ", ex);
				// This method also shows the exception message to the user, unlike the other
				// methods here, which only log it.
				var ret = MessageBox.Show(this, ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
		#endregion


		#region RemoveExampleCode

		private void RemoveExampleCode(string id)
		{
			try
			{
				var view = this.DocumentService.GetTagEditor();
				if (view == null || view.GetHtmlControl() == null)
				{
					return;
				}

				HTMLDocument doc = view.GetHtmlControl().HtmlDocument;
				if (doc != null)
				{
					var dom = doc.getElementById(id);
					if (dom == null)
					{
						return;
					}

					// An id such as "example_3" gives "example". An id without an underscore makes
					// Substring throw, which the outer handler logs.
					var gid = id.Substring(0, id.IndexOf('_'));
					// The clicked element sits two levels below its code row. The row's siblings
					// are scanned next to find the row's position.
					var row = dom.parentElement.parentElement;
					var cells = row.parentElement.children as IHTMLElementCollection;
					if (cells != null)
					{
						// 获取当前行的 code 单元格的索引
						int codeCellIndex = 0;
						foreach (IHTMLElement element in cells)
						{
							if (element != null)
							{
								if (string.Compare(element.tagName, "div", true) == 0)
								{
									if (string.Compare(element.id, "code", true) == 0)
									{
										codeCellIndex++;
										if (element == row)
										{
											break;
										}
									}
								}
							}
						}

						// Zero means no code divs were found, so nothing is removed.
						if (codeCellIndex > 0)
						{
							XmlDocument docXml = new XmlDocument();

							XmlElement el = null;
							string docstring = null;

							try
							{
								docstring = GetContent();
								docXml.LoadXml(string.Format("<doc>{0}</doc>", docstring));

								if (docXml != null)
								{
									// The nth code div in the preview is paired with the nth code
									// element under the gid section, so both must list the
									// snippets in the same order.
									var nl = docXml.SelectNodes("/doc/" + gid + "/code");
									if (nl != null)
									{
										if (nl.Count >= codeCellIndex)
										{
											el = nl.Item(codeCellIndex - 1) as XmlElement;
										}
									}
								}
							}
							catch (Exception ex)
							{
								UnhandledExceptionManager.LogExceptionHandler("RemoveCodeTag: ", ex);
							}

							try
							{
								if (el != null)
								{
									el.ParentNode.RemoveChild(el);

									docstring = docXml.SelectSingleNode("/doc").InnerXml;
									this.editor.Text = docstring;
									this.lastEditorText = this.editor.Text;
									this.GeneratePreview();
								}
							}
							catch (Exception ex)
							{
								UnhandledExceptionManager.LogExceptionHandler("RemoveCodeTag: ", ex);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler("RemoveExampleCode: ", ex);
			}
		}
		#endregion

		#region EditExample

		private void EditExample(string id)
		{
			try
			{
				var view = this.DocumentService.GetTagEditor();
				if (view == null || view.GetHtmlControl() == null)
				{
					return;
				}

				HTMLDocument doc = view.GetHtmlControl().HtmlDocument;
				if (doc != null)
				{
					var dom = doc.getElementById(id);
					if (dom == null)
					{
						return;
					}
					// ReadCodeSnippet provides the dialog's starting text. The editor is rewritten
					// only when the dialog returns OK, and then the whole editor text is replaced
					// by the output of BuildDocumentationXml.
					using (var frm = new EditCodeTagForm(ReadCodeSnippet(dom, false)))
					{
						if (frm.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
						{
							var indexStr = id.IndexOf('_');
							var gid = id.Substring(0, indexStr);
							this.editor.Text = BuildDocumentationXml(id, new NoteTagData
							{
								Content = frm.GetEditorText(),
								Languagle = frm.GetLanguageId(),
								Title = frm.GetTitle()
							});

							this.lastEditorText = this.editor.Text;
							this.GeneratePreview();
						}
					}
				}
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler("EditExample: ", ex);
			}
		}
		#endregion
	}
}
