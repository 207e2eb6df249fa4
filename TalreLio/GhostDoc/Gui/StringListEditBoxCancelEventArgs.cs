/*
 * Cancelable data for a pending list addition; handlers can veto the addition or replace the text
 * to add through Item.
 */
namespace TalreLio.GhostDoc.Gui
{
    using System.ComponentModel;

    public sealed class StringListEditBoxCancelEventArgs : CancelEventArgs
    {
        private string item;

        public StringListEditBoxCancelEventArgs(string item)
        {
            this.item = item;
        }

        public string Item
        {
            get => this.item;
            set => this.item = value;
        }
    }
}
