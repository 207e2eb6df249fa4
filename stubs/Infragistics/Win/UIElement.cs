// Stand-in for Infragistics.Win.UIElement (Infragistics NetAdvantage, not served by any registry): a drawn part of a control (its area and the object it shows),
// in a tree that hit-tests points and answers which row, cell or other object lies under them.
namespace Infragistics.Win
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;

    public class UIElement
    {
        public UIElement(UIElement parent, Rectangle rect, object context)
        {
            this.Parent = parent;
            this.Rect = rect;
            this.Context = context;
            if (parent != null)
            {
                parent.ChildElements.Add(this);
                this.Control = parent.Control;
            }
        }

        public UIElement Parent { get; private set; }

        public Rectangle Rect { get; private set; }

        public Control Control { get; internal set; }

        internal object Context { get; private set; }

        /// <summary>Whether the whole element lies inside its control's client area.</summary>
        public bool IsFullyVisible
        {
            get { return this.Control != null && this.Control.ClientRectangle.Contains(this.Rect); }
        }

        /// <summary>The row or cell this element shows (a cell's or row's element), else its parent's; null outside them.</summary>
        public object SelectableItem
        {
            get
            {
                if (this.Context is UltraWinGrid.UltraGridRow || this.Context is UltraWinGrid.UltraGridCell)
                {
                    return this.Context;
                }

                return this.Parent != null ? this.Parent.SelectableItem : null;
            }
        }

        internal List<UIElement> ChildElements { get; } = new List<UIElement>();

        /// <summary>The innermost element holding <paramref name="point"/>, or null when it lies outside this one.</summary>
        public UIElement ElementFromPoint(Point point)
        {
            if (!this.Rect.Contains(point))
            {
                return null;
            }

            foreach (UIElement child in this.ChildElements)
            {
                UIElement hit = child.ElementFromPoint(point);
                if (hit != null)
                {
                    return hit;
                }
            }

            return this;
        }

        public object GetContext(Type type)
        {
            return this.GetContext(type, true);
        }

        /// <summary>The object of <paramref name="type"/> this element shows, or (when asked) the nearest one its ancestors show.</summary>
        public object GetContext(Type type, bool checkParentElementContexts)
        {
            for (UIElement element = this; element != null; element = checkParentElementContexts ? element.Parent : null)
            {
                if (type.IsInstanceOfType(element.Context))
                {
                    return element.Context;
                }
            }

            return null;
        }

        public UIElement GetAncestor(Type type)
        {
            UIElement element = this.Parent;
            while (element != null && !type.IsInstanceOfType(element))
            {
                element = element.Parent;
            }

            return element;
        }

        /// <summary>Finds the element under this one that shows <paramref name="context"/>.</summary>
        public UIElement GetDescendant(Type type, object context)
        {
            foreach (UIElement child in this.ChildElements)
            {
                if (type.IsInstanceOfType(child) && Equals(child.Context, context))
                {
                    return child;
                }

                UIElement found = child.GetDescendant(type, context);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }

        public void DirtyChildElements(bool invalidate)
        {
            if (invalidate && this.Control != null)
            {
                this.Control.Invalidate(this.Rect);
            }
        }
    }
}
