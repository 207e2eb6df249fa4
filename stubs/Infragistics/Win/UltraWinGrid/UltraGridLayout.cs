// Stand-in for Infragistics.Win.UltraWinGrid.UltraGridLayout (Infragistics NetAdvantage, not served by any registry): the bands and settings of a grid; Save and
// Load keep the columns' width, order and hidden state.
namespace Infragistics.Win.UltraWinGrid
{
    using System.Drawing;
    using System.IO;

    public partial class UltraGridLayout
    {
        internal UltraGridLayout(UltraGrid grid)
        {
            this.Grid = grid;
            this.Bands = new BandsCollection(this);
            this.ActiveRowScrollRegion = new RowScrollRegion(grid);
            this.RowScrollRegions = new RowScrollRegionsCollection(this.ActiveRowScrollRegion);
            this.ActiveColScrollRegion = new ColScrollRegion(grid);
            this.ColScrollRegions = new ColScrollRegionsCollection(this.ActiveColScrollRegion);
        }

        public UltraGrid Grid { get; private set; }

        public BandsCollection Bands { get; private set; }

        public UltraGridOverride Override { get; } = new UltraGridOverride();

        public GroupByBox GroupByBox { get; } = new GroupByBox();

        public ScrollBounds ScrollBounds { get; set; }

        public AddNewBox AddNewBox { get; } = new AddNewBox();

        public ValueListsCollection ValueLists { get; } = new ValueListsCollection();

        public RowScrollRegion ActiveRowScrollRegion { get; private set; }

        public RowScrollRegionsCollection RowScrollRegions { get; private set; }

        public ColScrollRegion ActiveColScrollRegion { get; private set; }

        public ColScrollRegionsCollection ColScrollRegions { get; private set; }

        /// <summary>The elements the grid shows now, to hit-test points.</summary>
        public UIElement UIElement
        {
            get { return this.Grid.BuildElements(); }
        }

        public Appearance Appearance { get; set; } = new Appearance();

        public Appearance CaptionAppearance { get; set; } = new Appearance();

        /// <summary>How the bar between horizontal scroll regions looks (the stand-in has one region).</summary>
        public Appearance SplitterBarHorizontalAppearance { get; set; } = new Appearance();

        public DefaultableBoolean CaptionVisible { get; set; }

        public DefaultableBoolean UseOptimizedDataResetMode { get; set; }

        public ScrollStyle ScrollStyle { get; set; }

        public Scrollbars Scrollbars { get; set; }

        public TabNavigation TabNavigation { get; set; }

        public ViewStyle ViewStyle { get; set; }

        public ViewStyleBand ViewStyleBand { get; set; }

        public RowConnectorStyle RowConnectorStyle { get; set; }

        public Color RowConnectorColor { get; set; }

        public AutoFitStyle AutoFitStyle { get; set; }

        public LoadStyle LoadStyle { get; set; }

        public UIElementBorderStyle BorderStyle { get; set; }

        public int MaxRowScrollRegions { get; set; }

        public int MaxColScrollRegions { get; set; }

        public int InterBandSpacing { get; set; }

        /// <summary>Writes each column's band, key, width, position and hidden state.</summary>
        public void Save(Stream stream, PropertyCategories categories)
        {
            StreamWriter writer = new StreamWriter(stream);
            foreach (UltraGridBand band in this.Bands)
            {
                foreach (UltraGridColumn column in band.Columns)
                {
                    writer.WriteLine("{0}\t{1}\t{2}\t{3}\t{4}", band.Index, column.Key, column.Width, column.Header.VisiblePosition, column.Hidden);
                }
            }

            writer.Flush();
        }

        /// <summary>Reads back what <see cref="Save"/> wrote, for the columns the bands still have.</summary>
        public void Load(Stream stream, PropertyCategories categories)
        {
            StreamReader reader = new StreamReader(stream);
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                string[] fields = line.Split('\t');
                int band;
                if (fields.Length == 5 && int.TryParse(fields[0], out band) && band < this.Bands.Count && this.Bands[band].Columns.Exists(fields[1]))
                {
                    UltraGridColumn column = this.Bands[band].Columns[fields[1]];
                    column.Width = int.Parse(fields[2]);
                    column.Header.VisiblePosition = int.Parse(fields[3]);
                    column.Hidden = bool.Parse(fields[4]);
                }
            }

            this.Grid.Invalidate();
        }
    }
}
