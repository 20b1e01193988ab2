/*
 * Holds the tree item currently shown and raises CurrentNavigationItemChanged on every assignment,
 * even when the same item or null is assigned again. NavigationControlSettings both sets this item
 * and listens to the event to reload page content.
 */
using System;
using ZALNERO.Atlas.Interface;

namespace ZALNERO.Atlas.Tools.Settings
{
    public class NavigationLogic : INavigationLogic
    {
        #region Public Methods

        public NavigationLogic(Guid id)
        {
            Id = id;
        }

        #endregion

        #region Public Properties and Events

        public Guid Id { get; private set; }

        private ZALNERO.Atlas.Interface.IViewNavigatorTreeItem currentNavigationItem;

        public ZALNERO.Atlas.Interface.IViewNavigatorTreeItem CurrentNavigationItem
        {
            get { return currentNavigationItem; }
            set
            {
                currentNavigationItem = value;
                if (CurrentNavigationItemChanged != null)
                    CurrentNavigationItemChanged(this, EventArgs.Empty);
            }
        }

        public event EventHandler CurrentNavigationItemChanged;
        #endregion
    }
    
}
