// Stand-in for the maker's property grid (Owen.ExternalInterfaces.PropertyGridEx): the WinForms grid with its own toolbar icons, the kinds of grid objects that have nothing to reset, and the check of an edited value.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Owen.ExternalInterfaces
{
    /// <summary>A property grid whose toolbar buttons carry the program's icons.</summary>
    public class PropertyGridEx : PropertyGrid
    {
        /// <summary>Mono gives the grid a context menu of its own, which shows before the menu the program gives the grid (as under
        /// Windows, the grid has none of its own).</summary>
        public PropertyGridEx()
        {
            ContextMenu = null;
        }

        /// <summary>The icon of the button that sorts by category.</summary>
        public Image CategoryIcon { get; set; }

        /// <summary>The icon of the button that shows the property pages.</summary>
        public Image PagesIcon { get; set; }

        /// <summary>The icon of the button that sorts alphabetically.</summary>
        public Image SortIcon { get; set; }
    }

    /// <summary>An object of a property grid whose properties tell their own changes; it has no values to reset.</summary>
    public interface IModifiedProperty
    {
    }

    /// <summary>An object of a property grid that only shows a control's state; it has no values to reset.</summary>
    public interface IDisplayControl
    {
    }

    /// <summary>Reads the error that the object shown in a property grid gives for one of its properties.</summary>
    public static class PropertyGridExtensions
    {
        /// <summary>The object's <see cref="IDataErrorInfo"/> message for the property; null when it has none.</summary>
        public static string GetDataError(this PropertyGrid propertyGrid, PropertyDescriptor propertyDescriptor) =>
            propertyGrid?.SelectedObject is IDataErrorInfo errorInfo && propertyDescriptor != null
                ? errorInfo[propertyDescriptor.Name]
                : null;
    }
}
