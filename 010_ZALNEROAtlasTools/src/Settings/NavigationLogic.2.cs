using System;
using ZALNERO.Atlas.Interface;

namespace ZALNERO.Atlas.Tools.Settings
{
    public class NavigationLogic : INavigationLogic
    {
        private IViewNavigatorTreeItem currentNavigationItem;

        public NavigationLogic(Guid id) => Id = id;
        public Guid Id { get; private set; }

        public event EventHandler CurrentNavigationItemChanged;

        public IViewNavigatorTreeItem CurrentNavigationItem
        {
            get { return currentNavigationItem; }
            set
            {
                // Raises the change event on every assignment, even an unchanged value, so
                // handlers re-read content each time.
                currentNavigationItem = value;
                CurrentNavigationItemChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
