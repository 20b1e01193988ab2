using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using ZALNERO.Atlas.Interface;
using SELDAVEX.Common.UI.Commands;

namespace ZALNERO.Atlas.Tools.Settings
{
    /// <summary>
    ///     Interaction logic for NavigationControlSettings.xaml
    /// </summary>
    public partial class NavigationControlSettings
    {
        #region contentitems dependency property

        public static readonly DependencyProperty ContentItemsProperty =
            DependencyProperty.Register("ContentItems", typeof(ObservableCollection<IContentItem>),
                                        typeof(NavigationControlSettings), new PropertyMetadata(null));

        public ObservableCollection<IContentItem> ContentItems
        {
            get { return (ObservableCollection<IContentItem>)GetValue(ContentItemsProperty); }
            set { SetValue(ContentItemsProperty, value); }
        }
        #endregion

        #region navigationitems dependency property

        /// <summary>
        /// Must not be set to null, since OnItemsChangedCallBack reads Count of the new value.
        /// </summary>
        public static readonly DependencyProperty NavigationItemsProperty =
            DependencyProperty.Register("NavigationItems", typeof(ObservableCollection<SettingsMenuItem>),
                                        typeof(NavigationControlSettings), new PropertyMetadata(null, OnItemsChangedCallBack));

        #endregion

        #region breadcrumbs dependency property

        public static readonly DependencyProperty BreadCrumbsProperty =
            DependencyProperty.Register("BreadCrumbs", typeof(ObservableCollection<IViewNavigatorTreeItem>),
                                        typeof(NavigationControlSettings), new PropertyMetadata(null));

        public static readonly DependencyProperty SelectedBreadCrumbProperty =
            DependencyProperty.Register("SelectedBreadCrumb", typeof(IViewNavigatorTreeItem),
                                         typeof(NavigationControlSettings), new PropertyMetadata(null, SelectedBreadCrumbPropertyChangedCallBack));

        public static readonly DependencyProperty SelectedNavigationItemProperty =
            DependencyProperty.Register("SelectedNavigationItem", typeof(SettingsMenuItem),
                                         typeof(NavigationControlSettings), new PropertyMetadata(null, SelectedNavigationItemPropertyChangedCallBack));
        public static readonly DependencyProperty IsNavigationItemsListVisibleProperty =
            DependencyProperty.Register("IsNavigationItemsListVisible", typeof (bool), typeof (NavigationControlSettings), new PropertyMetadata(default(bool)));

        public static readonly DependencyProperty CanNavigateProperty =
            DependencyProperty.Register("CanNavigate", typeof(bool), typeof(NavigationControlSettings), new PropertyMetadata(false));


        public ObservableCollection<IViewNavigatorTreeItem> BreadCrumbs
        {
            get { return (ObservableCollection<IViewNavigatorTreeItem>)GetValue(BreadCrumbsProperty); }
            set { SetValue(BreadCrumbsProperty, value); }
        }
        public IViewNavigatorTreeItem SelectedBreadCrumb
        {
            get { return (IViewNavigatorTreeItem)GetValue(SelectedBreadCrumbProperty); }
            set { SetValue(SelectedBreadCrumbProperty, value); }
        }
        public bool IsNavigationItemsListVisible
        {
            get { return (bool)GetValue(IsNavigationItemsListVisibleProperty); }
            set { SetValue(IsNavigationItemsListVisibleProperty, value); }
        }


        public SettingsMenuItem SelectedNavigationItem
        {
            get { return (SettingsMenuItem)GetValue(SelectedNavigationItemProperty); }
            set { SetValue(SelectedNavigationItemProperty, value); }
        }
        public ObservableCollection<SettingsMenuItem> NavigationItems
        {
            get { return (ObservableCollection<SettingsMenuItem>)GetValue(NavigationItemsProperty); }
            set { SetValue(NavigationItemsProperty, value); }
        }
        public bool CanNavigate
        {
            get { return (bool)GetValue(CanNavigateProperty); }
            set { SetValue(CanNavigateProperty, value); }
        }
        #endregion


        public static readonly DependencyProperty NavigationLogicProperty =
            DependencyProperty.Register("NavigationLogic", typeof (INavigationLogic), typeof(NavigationControlSettings),
                                        new PropertyMetadata(default(INavigationLogic), NavigationLogicPropertyChangedCallback));

        public INavigationLogic NavigationLogic
        {

            get { return (INavigationLogic) GetValue(NavigationLogicProperty); }
            set { SetValue(NavigationLogicProperty, value); }
        }


        /// <summary>
        /// Subscribes the new logic to content updates; the subscription is removed only in
        /// OnUnloaded.
        /// </summary>
        private static void NavigationLogicPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settingsView = d as NavigationControlSettings;
            if (settingsView == null)
                return;

            if (settingsView.NavigationLogic != null)
                settingsView.NavigationLogic.CurrentNavigationItemChanged += settingsView.NavigationLogicOnCurrentNavigationItemChanged;

            settingsView.UpdateNavigation();
        }

        public static readonly DependencyProperty NavigationModelProperty =
            DependencyProperty.Register("NavigationModel",
                                        typeof (INavigationModel),
                                        typeof (NavigationControlSettings),
                                        new PropertyMetadata(default(INavigationModel),
                                                             NavigationModelPropertyChangedCallback));

        public INavigationModel NavigationModel
        {
            get { return (INavigationModel) GetValue(NavigationModelProperty); }
            set { SetValue(NavigationModelProperty, value); }
        }

        /// <summary>
        /// The menu is rebuilt now and again on every PropertyChanged of the model, whichever
        /// property changed; UpdateNavigation then picks a selection.
        /// </summary>
        private static void NavigationModelPropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var control = dependencyObject as NavigationControlSettings;
            if (control == null)
                return;

            if (control.NavigationModel != null)
            {
                control.UpdateFromNavigationModel();
                control.NavigationModel.PropertyChanged += (sender, args) => control.UpdateFromNavigationModel();
            }

            control.UpdateNavigation();
        }

        /// <summary>
        /// Rebuilds the top-level menu from the children of NavigationRoot; the root itself gets no
        /// entry. Off the UI thread it re-posts itself to the dispatcher, because a collection
        /// bound to the UI must be changed on that thread.
        /// </summary>
        private void UpdateFromNavigationModel()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(UpdateFromNavigationModel));
                return;
            }
            if (NavigationItems != null)
            {
                // Cleared before the root check, so a null root leaves the menu empty.
                NavigationItems.Clear();
                if (NavigationModel.NavigationRoot == null)
                    return;
                foreach (IViewNavigatorTreeItem navigationRootSubItem in NavigationModel.NavigationRoot.SubItems)
                {
                    var menuItem = new SettingsMenuItem(navigationRootSubItem, null);
                    NavigationItems.Add(menuItem);
                }
            }
        }

        /// <summary>
        /// Returns the item itself when it is enabled and visible, even if it has children;
        /// otherwise looks for a usable item among its children.
        /// </summary>
        private SettingsMenuItem GetDefaultNavigationItem(SettingsMenuItem navigationItem)
        {
            if (navigationItem == null)
                return null;
            if (navigationItem.IsEnabled && navigationItem.Visibility == Visibility.Visible)
                return navigationItem;
            if (navigationItem.SubItems == null || !navigationItem.SubItems.Any())
                return null;
            return GetDefaultNavigationItem(navigationItem.SubItems);
        }

        /// <summary>
        /// Takes the first enabled, visible item and keeps descending through first usable children
        /// to a leaf. Returns null if any level on the way has no usable item.
        /// </summary>
        private SettingsMenuItem GetDefaultNavigationItem(ObservableCollection<SettingsMenuItem> navigationItems)
        {
            if (navigationItems == null)
                return null;

            var navigationItem = navigationItems.FirstOrDefault(x => x.IsEnabled && x.Visibility == Visibility.Visible);

            if (navigationItem == null)
                return null;

            if (navigationItem.SubItems == null || !navigationItem.SubItems.Any())
                return navigationItem;

            return GetDefaultNavigationItem(navigationItem.SubItems);
        }

        /// <summary>
        /// Does nothing until both logic and model are set, whichever arrives last. Prefers the
        /// entry for the logic's current item and falls back to the first usable entry of the whole
        /// menu.
        /// </summary>
        private void UpdateNavigation()
        {
            if (NavigationLogic == null || NavigationModel == null)
                return;

            // A new value runs SelectedNavigationItemPropertyChangedCallBack, which sets
            // CurrentNavigationItem and the trail before the lines below read them.
            SelectedNavigationItem = GetDefaultNavigationItem(
                SettingsMenuItemFromViewNavigatorTreeItem(NavigationLogic.CurrentNavigationItem, NavigationItems)) ??
                GetDefaultNavigationItem(NavigationItems);

            if (SelectedNavigationItem == null)
                return;

            // Assigned here as well because the property callback does not run when the selection
            // is unchanged.
            ContentItems = NavigationLogic.CurrentNavigationItem.ContentItems;
            NavigationLogicOnCurrentNavigationItemChanged(null, null);
        }

        #region propertyChangedCallbackMethods

        #region updateBreadCrumbs

        /// <summary>
        /// Keeps the trail as the path from just below the root down to the selected item. An item
        /// not already in the trail must not be null.
        /// </summary>
        private void UpdateBreadCrumbs(IViewNavigatorTreeItem selectedBreadCrumb)
        {
            if (BreadCrumbs == null)
                return;

            if (BreadCrumbs.Contains(selectedBreadCrumb))
            {
                // Trims back to the selected crumb: with A, B, C, D and B selected, D, C and B are
                // removed and B is re-added, giving A, B.
                while (BreadCrumbs.Contains(selectedBreadCrumb))
                    BreadCrumbs.RemoveAt(BreadCrumbs.Count - 1);

                BreadCrumbs.Add(selectedBreadCrumb);
            }
            else
            {
                // An item outside the trail replaces it with the item's ancestors, topmost first.
                BreadCrumbs.Clear();
                BreadCrumbs.Add(selectedBreadCrumb);

                IViewNavigatorTreeItem parentNode = selectedBreadCrumb.Parent;

                // Stops before the root, which has no Parent, so the root never becomes a crumb,
                // matching a menu built from its children.
                while (parentNode != null && parentNode.Parent != null)
                {
                    BreadCrumbs.Insert(0, parentNode);
                    parentNode = parentNode.Parent;
                }
            }

            // Re-enters SelectedBreadCrumbPropertyChangedCallBack, which maps back to the menu
            // item; as that item is normally already selected, SelectedNavigationItem does not
            // change and the chain ends.
            SelectedBreadCrumb = selectedBreadCrumb;
        }

        #endregion

        #region Navigation

        public static readonly DependencyProperty NavigationItemChangedCommandProperty =
            DependencyProperty.Register("NavigationItemChangedCommand", typeof(ICommand),
                                         typeof(NavigationControlSettings), new PropertyMetadata(null));

        public ICommand NavigationItemChangedCommand
        {
            get { return (ICommand)GetValue(NavigationItemChangedCommandProperty); }
            set { SetValue(NavigationItemChangedCommandProperty, value); }
        }

        public static readonly DependencyProperty BackCommandProperty =
            DependencyProperty.Register("BackCommand", typeof(ICommand), typeof(NavigationControlSettings),
                                        new PropertyMetadata(null));
        #endregion

        public ICommand BackCommand
        {
            get { return (ICommand)GetValue(BackCommandProperty); }
            set { SetValue(BackCommandProperty, value); }
        }

        #endregion

        #region construction

        public NavigationControlSettings()
        {
            InitializeComponent();
            // Collections are created per instance rather than as metadata defaults, because a
            // reference default in PropertyMetadata is shared by every instance. Assigning
            // NavigationItems also sets IsNavigationItemsListVisible to false.
            BreadCrumbs = BreadCrumbs ?? new ObservableCollection<IViewNavigatorTreeItem>();
            NavigationItems = NavigationItems ?? new ObservableCollection<SettingsMenuItem>();

            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        private void OnUnloaded(object sender, RoutedEventArgs routedEventArgs)
        {
            if (NavigationLogic != null)
                NavigationLogic.CurrentNavigationItemChanged -= NavigationLogicOnCurrentNavigationItemChanged;
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            HorizontalContentAlignment = HorizontalAlignment.Stretch;
            VerticalContentAlignment = VerticalAlignment.Stretch;
            BreadCrumbs = BreadCrumbs ?? new ObservableCollection<IViewNavigatorTreeItem>();
            NavigationItems = NavigationItems ?? new ObservableCollection<SettingsMenuItem>();

            // The commands exist only after the first Loaded; bindings see null before that.
            NavigationItemChangedCommand = new DelegateCommand(NavigationItemChangedCommandImplementation);
            // Back is possible only when a previous crumb exists and is enabled.
            BackCommand = new DelegateCommand(BackCommandImplementation,
                obj => BreadCrumbs != null && BreadCrumbs.Count > 1 && BreadCrumbs[BreadCrumbs.Count - 2].IsEnabled);
        }

        #endregion

        #region eventhandler

        /// <summary>
        /// NavigationLogic and its current item must be non-null when this runs.
        /// </summary>
        private void NavigationLogicOnCurrentNavigationItemChanged(object sender, EventArgs eventArgs)
        {
            ContentItems = NavigationLogic.CurrentNavigationItem.ContentItems;
        }

        #endregion

        /// <summary>
        /// Depth-first, parent before children; the first entry whose BaseItem equals the item
        /// wins, null if none does. Every BaseItem must be non-null, since Equals is called on it.
        /// </summary>
        private SettingsMenuItem SettingsMenuItemFromViewNavigatorTreeItem(IViewNavigatorTreeItem item, IEnumerable<SettingsMenuItem> settingsMenuItems)
        {
            if (settingsMenuItems != null)
            {
                foreach (var settingsMenuItem in settingsMenuItems)
                {
                    if (settingsMenuItem.BaseItem.Equals(item))
                        return settingsMenuItem;

                    SettingsMenuItem ofContent = SettingsMenuItemFromViewNavigatorTreeItem(item, settingsMenuItem.SubItems);

                    if (ofContent != null)
                        return ofContent;
                }
            }

            return null;
        }

        #region methods

        /// <summary>
        /// Selecting the previous crumb runs the crumb callback, which selects its menu entry; that
        /// entry's callback updates the logic and trims the trail.
        /// </summary>
        private void BackCommandImplementation(object obj)
        {
            if (BreadCrumbs.Count < 2)
                return;
            SelectedBreadCrumb = BreadCrumbs[BreadCrumbs.Count - 2];
        }

        /// <summary>
        /// Parameters other than a SettingsMenuItem are ignored. Setting the crumb already selects
        /// the entry and updates the logic through the callbacks; the assignment below sets it
        /// again and raises CurrentNavigationItemChanged once more.
        /// </summary>
        private void NavigationItemChangedCommandImplementation(object obj)
        {
            var selectedItem = obj as SettingsMenuItem;
            if (selectedItem == null)
                return;

            SelectedBreadCrumb = selectedItem.BaseItem;
            NavigationLogic.CurrentNavigationItem = selectedItem.BaseItem;
            selectedItem.IsSelected = true;
        }

        /// <summary>
        /// A null selection, including one from a crumb without a menu entry, changes nothing else.
        /// NavigationLogic must be set. Order: mark selected, update the logic, which raises the
        /// content change, then rebuild the trail.
        /// </summary>
        private static void SelectedNavigationItemPropertyChangedCallBack(DependencyObject d,
                                                                          DependencyPropertyChangedEventArgs e)
        {
            var controlSettigns = d as NavigationControlSettings;
            if (controlSettigns == null)
                return;

            var selectedNavigationItem = e.NewValue as SettingsMenuItem;
            if (selectedNavigationItem == null)
                return;
            selectedNavigationItem.IsSelected = true;
            controlSettigns.NavigationLogic.CurrentNavigationItem = selectedNavigationItem.BaseItem;
            controlSettigns.UpdateBreadCrumbs(selectedNavigationItem.BaseItem);
        }

        /// <summary>
        /// Runs only when the collection instance is replaced, not when items are added or removed,
        /// so visibility reflects the count at assignment.
        /// </summary>
        private static void OnItemsChangedCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var navigatorControl = d as NavigationControlSettings;
            if (navigatorControl == null)
                return;

            var navigationItems = (ObservableCollection<SettingsMenuItem>) e.NewValue;
            navigatorControl.IsNavigationItemsListVisible = navigationItems.Count > 0;
        }

        /// <summary>
        /// A null crumb is ignored; a crumb with no menu entry sets SelectedNavigationItem to null.
        /// </summary>
        private static void SelectedBreadCrumbPropertyChangedCallBack(DependencyObject d,
                                                                      DependencyPropertyChangedEventArgs e)
        {
            var control = d as NavigationControlSettings;
            if (control == null)
                return;

            var navigatorTreeItem = e.NewValue as IViewNavigatorTreeItem;
            if (navigatorTreeItem == null)
            {
                return;
            }

            control.SelectedNavigationItem=control.SettingsMenuItemFromViewNavigatorTreeItem(navigatorTreeItem, control.NavigationItems);
        }

        #endregion

        /// <summary>
        /// GetWindow returns null when the control is not hosted in a window; the click then does
        /// nothing.
        /// </summary>
        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            var window = Window.GetWindow(this);
            window?.Close();
        }
    }
}
