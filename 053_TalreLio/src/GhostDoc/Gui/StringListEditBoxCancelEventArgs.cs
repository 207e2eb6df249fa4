/*
 * Holds one string item together with the inherited Cancel flag, and an event handler can read or
 * replace the item.
 */
namespace TalreLio.GhostDoc.Gui
{
  public sealed class StringListEditBoxCancelEventArgs : System.ComponentModel.CancelEventArgs
  {
    private string m_strItem;

    public StringListEditBoxCancelEventArgs(string item) : base()
    {
      m_strItem = item;
    }

    public string Item
    {
      get { return m_strItem; }
      set { m_strItem = value; }
    }
  }
}
