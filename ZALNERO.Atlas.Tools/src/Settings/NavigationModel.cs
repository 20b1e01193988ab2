/*
 * Holds the root of the settings tree and notifies listeners when the root is replaced; the
 * navigation control rebuilds its menu on any PropertyChanged. Derived classes can recompute which
 * pages are enabled from connection and login state.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using ZALNERO.Atlas.Interface;

namespace ZALNERO.Atlas.Tools.Settings
{
    public class NavigationModel : INavigationModel, INotifyPropertyChanged
    {
        #region Public Methods and Events

        public NavigationModel(Guid id)
        {
            Id = id;
        }



        public ZALNERO.Atlas.Interface.IViewNavigatorTreeItem NavigationRoot
        {
            get { return navigationRoot; }
            set
            {
                navigationRoot = value;
                OnPropertyChanged("NavigationRoot");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Copying the handler first means a listener removed between the check and the call
            // cannot cause a null invocation.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region Public Properties and Events

        public Guid Id { get; private set; }

        /// <summary>
        /// Works recursively: a child is enabled only if its parent is enabled and any connection
        /// or login it needs is present, so a disabled node disables its whole subtree. The item
        /// passed in keeps its own state.
        /// </summary>
        protected void UpdateEnabledState(IViewNavigatorTreeItem item, bool isConnectedRemotely, bool isUserLoggedIn)
        {
            if (item == null) return;
            foreach (var subItem in item.SubItems)
            {
                subItem.IsEnabled = item.IsEnabled &&
                                    ((!subItem.IsConnectionRequired || isConnectedRemotely) && (!subItem.IsUserRequired || isUserLoggedIn));
                UpdateEnabledState(subItem, isConnectedRemotely, isUserLoggedIn);
            }
        }

        private ZALNERO.Atlas.Interface.IViewNavigatorTreeItem navigationRoot;

        #endregion
    }
}
