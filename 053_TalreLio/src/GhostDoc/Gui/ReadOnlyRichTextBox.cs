/*
 * A rich text box that can't be edited, tabbed into or focused. ReadOnly and TabStop always return
 * fixed values and ignore assignments, and focus is handed to the parent.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TalreLio.GhostDoc.Gui
{
public sealed class ReadOnlyRichTextBox : RichTextBox
{
	#region Public Constructors

	public ReadOnlyRichTextBox()
	{
		ReadOnly = true;
		BackColor = SystemColors.Control;
		SetStyle(ControlStyles.Selectable, false);
	}

	#endregion Public Constructors

	[DefaultValue(true)]
	public new bool ReadOnly
	{
		get { return true; }
		// ReSharper disable ValueParameterNotUsed
		set { }
		// ReSharper restore ValueParameterNotUsed
	}

	[DefaultValue(false)]
	public new bool TabStop
	{
		get { return false; }
		// ReSharper disable ValueParameterNotUsed
		set { }
		// ReSharper restore ValueParameterNotUsed
	}

	/// <summary>
	/// Skips the base call, so GotFocus handlers never run, and passes focus on to the parent.
	/// </summary>
	protected override void OnGotFocus(EventArgs e)
	{
		Parent.Focus();
	}

	protected override void OnEnter(EventArgs e)
	{
		Parent.Focus();
	}
}
}
