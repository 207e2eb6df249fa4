// Stand-in for Infragistics.Win.UltraWinEditors.UltraComboEditor (Infragistics NetAdvantage, not served by any registry): a ComboBox whose Value is the
// data value of the selected item; raises ValueChanged and SelectionChanged when the selection changes.
namespace Infragistics.Win.UltraWinEditors
{
    using System;
    using System.Windows.Forms;
    using Appearance = Infragistics.Win.Appearance;
    using Infragistics.Win;

    public class UltraComboEditor : ComboBox
    {
        public event EventHandler ValueChanged;

        public event EventHandler SelectionChanged;

        public new DropDownStyle DropDownStyle
        {
            get { return base.DropDownStyle == ComboBoxStyle.DropDownList ? DropDownStyle.DropDownList : DropDownStyle.DropDown; }
            set { base.DropDownStyle = value == DropDownStyle.DropDownList ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown; }
        }

        public EmbeddableElementDisplayStyle DisplayStyle { get; set; }

        public bool LimitToList { get; set; }

        /// <summary>How the editor looks.</summary>
        public Appearance Appearance { get; set; } = new Appearance();

        /// <summary>How the items of the drop-down list look.</summary>
        public Appearance ItemAppearance { get; set; } = new Appearance();

        public object Value
        {
            get
            {
                ValueListItem item = this.SelectedItem as ValueListItem;
                return item != null ? item.DataValue : this.SelectedItem;
            }

            set
            {
                for (int i = 0; i < this.Items.Count; i++)
                {
                    ValueListItem item = this.Items[i] as ValueListItem;
                    if (object.Equals(item != null ? item.DataValue : this.Items[i], value))
                    {
                        this.SelectedIndex = i;
                        return;
                    }
                }

                this.SelectedIndex = -1;
            }
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            if (this.SelectionChanged != null)
            {
                this.SelectionChanged(this, e);
            }

            if (this.ValueChanged != null)
            {
                this.ValueChanged(this, e);
            }
        }
    }
}
