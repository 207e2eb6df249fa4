namespace TalreLio.GhostDoc.Gui
{
    using System;

    /// <summary>
    /// Carries which LinkBox item was clicked; the index is the item's position in the order it was
    /// added, counting from zero.
    /// </summary>
    public sealed class LinkBoxEventArgs : EventArgs
    {
        private int index;
        /// <summary>
        /// Null for items added by AddText or by AddLink without a tag.
        /// </summary>
        private object tag;
        
        /// <summary>
        /// Initializes a new instance of the LinkBoxEventArgs class.
        /// </summary>
        /// <param name="index">The index of the clicked link.</param>
        /// <param name="tag">The tag of the clicked link.</param>
        public LinkBoxEventArgs(int index, object tag) 
        {
            this.index = index;
            this.tag = tag;
        }

        /// <summary>
        /// Gets the index of the clicked link.
        /// </summary>
        /// <value>The index of the clicked link.</value>
        public int Index
        {
            get 
            {
                return this.index; 
            }
        }
        
        /// <summary>
        /// Gets the tag of the clicked link.
        /// </summary>
        /// <value>The tag of the clicked link.</value>
        public object Tag
        {
            get 
            {
                return this.tag; 
            }
        }
    }
}
