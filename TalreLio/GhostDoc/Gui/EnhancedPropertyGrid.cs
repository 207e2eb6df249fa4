using System;
using System.Reflection;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;

namespace TalreLio.GhostDoc.Gui
{
    /// <summary>
    /// Extended <see cref="PropertyGrid"/> with additional capabilities.
    /// </summary>
    public sealed class EnhancedPropertyGrid : PropertyGrid
    {
        private Type gridElementType;
        private object gridElement;
            
        /// <summary>
        /// This reads the private "gridView" field of PropertyGrid through reflection. BaseType is
        /// PropertyGrid because this sealed class derives from it directly. The value is fetched
        /// once and cached, and access throws if no such field exists.
        /// </summary>
        private object GridElement
        {
            get
            {
                if(gridElement == null)
                {
                    FieldInfo gridElementInfo =
                        GetType().BaseType.GetField(
                        "gridView", BindingFlags.Instance | BindingFlags.NonPublic)
                        ?? GetType().BaseType.GetField(
                        "property_grid_view", BindingFlags.Instance | BindingFlags.NonPublic);
                    gridElement = gridElementInfo.GetValue(this);
                }
                return gridElement;
            }
        }

        private Type GridElementType
        {
            get
            {
                if(gridElementType == null)
                {
                    gridElementType = GridElement.GetType();
                }
                return gridElementType;
            }
        }

        /// <summary>
        /// Sets the width of the property names label.
        /// </summary>
        /// 
        /// <param name="width">
        /// The width.
        /// </param>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity",Justification="Inaccurate, II")]
        [SuppressMessage("Microsoft.Performance", "CA1806:DoNotIgnoreMethodResults", MessageId="System.Type.InvokeMember(System.String,System.Reflection.BindingFlags,System.Reflection.Binder,System.Object,System.Object[])", Justification="Return value ignored")]
        public void SetLabelWidth(int width)
        {
            // Moves the splitter through the private MoveSplitterTo method of the grid view; the
            // return value is not used. Mono's grid view has no such method and keeps its splitter.
            MethodInfo m =
                GridElementType.GetMethod(
                "MoveSplitterTo",
                BindingFlags.Instance | BindingFlags.NonPublic);
                
            object o =m?.Invoke(GridElement, new object[]{width});
        }

        /// <summary>
        /// Gets the grid items related to the <see cref="PropertyGrid"/>.
        /// </summary>
        public GridItemCollection GridItems
        {
            get
            {
                // The private "allGridEntries" collection is read on every access, as the grid
                // replaces it when its selected object changes or it refreshes.
                FieldInfo fieldInfo = GridElementType.GetField("allGridEntries", BindingFlags.Instance | BindingFlags.NonPublic);
                return (GridItemCollection)fieldInfo.GetValue(GridElement);
            }
        }

        /// <summary>
        /// A depth-first search that descends only into categories, so sub-properties of an
        /// expanded property are never searched. Descriptors are matched by reference, and null is
        /// returned when nothing matches.
        /// </summary>
        private GridItem FindProperty(GridItemCollection gridItems, PropertyDescriptor property)
        {
            foreach(GridItem currentItem in gridItems)
            {
                switch(currentItem.GridItemType)
                {
                    case GridItemType.Category:
                        GridItem found = FindProperty(currentItem.GridItems, property);
                        if(found != null)
                        {
                            return found;
                        }
                        break;
                    case GridItemType.Property:
                        if(currentItem.PropertyDescriptor == property)
                        {
                            return currentItem;
                        }
                        break;

                    // Array entries and any other item types are skipped.
                    case GridItemType.ArrayValue:
                        break;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the associated <see cref="GridItem"/> for a given property.
        /// </summary>
        /// <param name="property"></param>
        /// <returns></returns>
        public GridItem FindProperty(PropertyDescriptor property)
        {
            return FindProperty(GridItems, property);
        }
    }
}
