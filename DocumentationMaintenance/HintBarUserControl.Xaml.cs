namespace DocumentationMaintenance
{
	/// <summary>
	/// What the markup compiler makes of HintBarUserControl.xaml (the library builds no XAML): a
	/// horizontal row of the bar's buttons, each wired to its click handler.
	/// </summary>
	internal partial class HintBarUserControl
	{
		internal System.Windows.Controls.Button AddXmlCommentButton;

		internal System.Windows.Controls.Button RemoveDefaultCommentButton;

		internal System.Windows.Controls.Button MarkEditedButton;

		internal System.Windows.Controls.Button IgnoreButton;

		internal System.Windows.Controls.Button AddXmlCommentSecondaryButton;

		internal System.Windows.Controls.Button AddXmlCommentTertiaryButton;

		private void InitializeComponent()
		{
			System.Windows.Controls.StackPanel panel = new System.Windows.Controls.StackPanel();
			panel.Orientation = System.Windows.Controls.Orientation.Horizontal;
			AddXmlCommentButton = AddButton(panel, "AddXmlCommentButton", AddXmlCommentButton_Click);
			RemoveDefaultCommentButton = AddButton(panel, "RemoveDefaultCommentButton", RemoveDefaultCommentButton_Click);
			MarkEditedButton = AddButton(panel, "MarkEditedButton", MarkEditedButton_Click);
			IgnoreButton = AddButton(panel, "IgnoreButton", IgnoreButton_Click);
			AddXmlCommentSecondaryButton = AddButton(panel, "AddXmlCommentSecondaryButton", AddXmlCommentButton_Click);
			AddXmlCommentTertiaryButton = AddButton(panel, "AddXmlCommentTertiaryButton", AddXmlCommentButton_Click);
			Content = panel;
		}

		private static System.Windows.Controls.Button AddButton(System.Windows.Controls.Panel panel, string name, System.Windows.RoutedEventHandler click)
		{
			System.Windows.Controls.Button button = new System.Windows.Controls.Button();
			button.Name = name;
			button.Click += click;
			panel.Children.Add(button);
			return button;
		}
	}
}
