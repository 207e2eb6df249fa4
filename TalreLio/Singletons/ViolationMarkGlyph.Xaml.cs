namespace Singletons
{
	/// <summary>
	/// What the markup compiler makes of ViolationMarkGlyph.xaml (the library builds no XAML): the
	/// glyph's canvas holding its ellipse.
	/// </summary>
	internal sealed partial class ViolationMarkGlyph
	{
		internal System.Windows.Controls.Canvas GlyphCanvas;

		internal System.Windows.Shapes.Ellipse GlyphEllipse;

		private void InitializeComponent()
		{
			GlyphCanvas = new System.Windows.Controls.Canvas();
			GlyphEllipse = new System.Windows.Shapes.Ellipse();
			GlyphCanvas.Children.Add(GlyphEllipse);
			Content = GlyphCanvas;
		}
	}
}
