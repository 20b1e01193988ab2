using System.Collections.Generic;
using System.Linq;
using ZALNERO.Atlas.Interface;

namespace ZALNERO.Atlas.UI
{
    /// <summary>
    /// Holds a list of buttontoolbar items
    /// </summary>
    public class ButtonToolBarItemList : IButtonToolBarItemList
    {
        /// <summary>
        /// The id for the button toolbar item list
        /// </summary>
        public System.Guid Id { get; set; }

        /// <summary>
        /// Gets the list of buttontoolbaritems
        /// </summary>
        public IList<IButtonToolBarItem> Items { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ButtonToolBarItemList"/> class.
        /// </summary>
        public ButtonToolBarItemList()
        {
            Items = new List<IButtonToolBarItem>();
        }

        /// <summary>
        /// Finds the item.
        /// </summary>
        /// <param name="itemName">Name of the button to find</param>
        /// <returns>
        /// Returns the buttontoolbaritem, or null if it could not be found.
        /// </returns>
        public IButtonToolBarItem FindItem(string itemName)
        {
            return FindItem(Items, itemName);
        }

        /// <summary>
        /// Finds the item.
        /// </summary>
        /// <param name="items">The items.</param>
        /// <param name="itemName">Name of the item.</param>
        /// <returns>Returns the buttontoolbaritem, or null if it could not be found.</returns>
        public static IButtonToolBarItem FindItem(IList<IButtonToolBarItem> items, string itemName)
        {
            return items?.FirstOrDefault(i => ((ButtonToolBarItem)i).ItemName == itemName);
        }
    }
}
