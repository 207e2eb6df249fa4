// Stand-in for a Fonts and Colors category's display items (EnvDTE.FontsAndColorsItems and EnvDTE.ColorableItems,
// supplied by the IDE): each item's name and its foreground and background as OLE colours (0x00BBGGRR), as the IDE gives
// them. An unknown item is an invalid argument, as in the IDE. Only the members the packages call.
using System;
using System.Collections;
using System.Linq;

namespace VisualStudio.StandIn
{
    public class StandInFontsAndColorsItems : EnvDTE.FontsAndColorsItems
    {
        private readonly EnvDTE.DTE dte;
        private readonly StandInColorableItems[] items;

        internal StandInFontsAndColorsItems(EnvDTE.DTE dte, params StandInColorableItems[] items)
        {
            this.dte = dte;
            this.items = items;
        }

        /// <summary>An item by its position (from 1) or its name.</summary>
        public EnvDTE.ColorableItems Item(object index)
        {
            StandInColorableItems item = index is int ? items[(int)index - 1] : items.FirstOrDefault(i => i.Name == (string)index);
            if (item == null)
            {
                throw new ArgumentException("No display item " + index, "index");
            }
            return item;
        }

        public int Count { get { return items.Length; } }

        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }

        // The interfaces' members: those above forward there, the rest are not called by the packages.
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class StandInColorableItems : EnvDTE.ColorableItems
    {
        internal StandInColorableItems(string name, uint foreground, uint background)
        {
            Name = name;
            Foreground = foreground;
            Background = background;
        }

        public string Name { get; private set; }

        public uint Foreground { get; set; }

        public uint Background { get; set; }

        public bool Bold { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
    }
}
