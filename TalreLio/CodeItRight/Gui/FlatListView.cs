using System.Windows.Forms;

namespace TalreLio.CodeItRight.Gui
{
    /// <summary>
    /// A borderless list view hosted in a FramedViewControl. Its background shows whether it is
    /// enabled.
    /// </summary>
    public sealed class FlatListView : FramedViewControl
    {
        private ListView listView;

        public FlatListView()
        {
            this.listView = new ListView();
            this.listView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            Control = listView;
        }

        public ListView ListView
        {
            get { return this.listView; }
        }



        /// <summary>
        /// this is a override to the enabled property so that we can use the value to adjust the colours
        /// </summary>
        public new bool Enabled
        {
            get
            {
                return base.Enabled;
            }
            set
            {
                base.Enabled = value;

                // keep these lines they adjust the color
                ListView listView = this.ListView;
                FlatListView flatListView = this;
                // The frame and the inner list view both get the same colour so no edge stands
                // out.
                System.Drawing.Color background = (!value) ? System.Drawing.SystemColors.Control : System.Drawing.SystemColors.Window;
                flatListView.BackColor = background;
                flatListView.ListView.BackColor = background;
            }
        }
    }
}
