/*
 * A WPF user control that keeps a settings menu, a breadcrumb trail and a content area in step
 * with a navigation model and a navigation logic object. When the model is set or raises
 * PropertyChanged, the menu is rebuilt from the direct children of its root; whenever the logic's
 * current item changes, ContentItems follows it. Selecting a menu item moves the logic and
 * rebuilds the breadcrumbs, and selecting a breadcrumb maps back to its menu item, so the two
 * selection callbacks drive each other. That loop stops because a dependency property callback
 * does not fire when the same value is set again. UpdateNavigation does nothing until both the
 * logic and the model are set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SELDAVEX.Common.UI.Commands;
using ZALNERO.Atlas.Interface;

namespace ZALNERO.Atlas.Tools.Settings
{
    /// <summary>
    /// Interaction logic for NavigationControl.xaml
    /// </summary>
    public partial class NavigationControl : UserControl
    {
        #region Fields

        /// <summary>
        /// Assigned the current navigation item's own ContentItems collection each time the logic's
        /// current item changes.
        /// </summary>
        public static readonly DependencyProperty ContentItemsProperty = DependencyProperty.Register("ContentItems", typeof (ObservableCollection<IContentItem>), typeof (NavigationControl), new PropertyMetadata(null));

        /// <summary>
        /// The change callback moves the CollectionChanged subscription to the new collection, so
        /// IsNavigationItemsListVisible tracks both a replaced collection and adds or removes
        /// within it.
        /// </summary>
        public static readonly DependencyProperty NavigationItemsProperty = DependencyProperty.Register("NavigationItems", typeof (ObservableCollection<SettingsMenuItem>), typeof (NavigationControl), new PropertyMetadata(null, OnItemsChangedCallBack));

        public static readonly DependencyProperty BreadCrumbsProperty = DependencyProperty.Register("BreadCrumbs", typeof (ObservableCollection<IViewNavigatorTreeItem>), typeof (NavigationControl), new PropertyMetadata(null));

        /// <summary>
        /// Paired with SelectedNavigationItem: each property's change callback sets the other one,
        /// mapping between tree items and menu items.
        /// </summary>
        public static readonly DependencyProperty SelectedBreadCrumbProperty = DependencyProperty.Register("SelectedBreadCrumb", typeof (IViewNavigatorTreeItem), typeof (NavigationControl), new PropertyMetadata(null, SelectedBreadCrumbPropertyChangedCallBack));

        public static readonly DependencyProperty SelectedNavigationItemProperty = DependencyProperty.Register("SelectedNavigationItem", typeof (SettingsMenuItem), typeof (NavigationControl), new PropertyMetadata(null, SelectedNavigationItemPropertyChangedCallBack));

        /// <summary>
        /// Derived state, written only by the NavigationItems callbacks; it is true while the menu
        /// holds at least one item.
        /// </summary>
        public static readonly DependencyProperty IsNavigationItemsListVisibleProperty = DependencyProperty.Register("IsNavigationItemsListVisible", typeof (bool), typeof (NavigationControl), new PropertyMetadata(false));

        public static readonly DependencyProperty CanNavigateProperty = DependencyProperty.Register("CanNavigate", typeof (bool), typeof (NavigationControl), new PropertyMetadata(false));

        /// <summary>
        /// The change callback moves the CurrentNavigationItemChanged subscription from the old
        /// logic to the new one and then reselects the navigation.
        /// </summary>
        public static readonly DependencyProperty NavigationLogicProperty = DependencyProperty.Register("NavigationLogic", typeof (INavigationLogic), typeof (NavigationControl), new PropertyMetadata(null, NavigationLogicPropertyChangedCallback));

        /// <summary>
        /// The change callback rebuilds the menu from the new model and follows its
        /// PropertyChanged.
        /// </summary>
        public static readonly DependencyProperty NavigationModelProperty = DependencyProperty.Register("NavigationModel", typeof (INavigationModel), typeof (NavigationControl), new PropertyMetadata(null, NavigationModelPropertyChangedCallback));

        public static readonly DependencyProperty NavigationItemChangedCommandProperty = DependencyProperty.Register("NavigationItemChangedCommand", typeof (System.Windows.Input.ICommand), typeof (NavigationControl), new PropertyMetadata(null));

        public static readonly DependencyProperty BackCommandProperty = DependencyProperty.Register("BackCommand", typeof (System.Windows.Input.ICommand), typeof (NavigationControl), new PropertyMetadata(null));

        #endregion

        #region Properties

        public ObservableCollection<IContentItem> ContentItems
        {
            get
            {
                return (ObservableCollection<IContentItem>)GetValue(ContentItemsProperty);
            }
            set
            {
                SetValue(ContentItemsProperty, value);
            }
        }

        public bool IsNavigationItemsListVisible
        {
            get
            {
                return (bool)GetValue(IsNavigationItemsListVisibleProperty);
            }
            set
            {
                SetValue(IsNavigationItemsListVisibleProperty, value);
            }
        }

        public SettingsMenuItem SelectedNavigationItem
        {
            get
            {
                return (SettingsMenuItem)GetValue(SelectedNavigationItemProperty);
            }
            set
            {
                SetValue(SelectedNavigationItemProperty, value);
            }
        }

        public ObservableCollection<SettingsMenuItem> NavigationItems
        {
            get
            {
                return (ObservableCollection<SettingsMenuItem>)GetValue(NavigationItemsProperty);
            }
            set
            {
                SetValue(NavigationItemsProperty, value);
            }
        }

        public ObservableCollection<IViewNavigatorTreeItem> BreadCrumbs
        {
            get
            {
                return (ObservableCollection<IViewNavigatorTreeItem>)GetValue(BreadCrumbsProperty);
            }
            set
            {
                SetValue(BreadCrumbsProperty, value);
            }
        }

        public IViewNavigatorTreeItem SelectedBreadCrumb
        {
            get
            {
                return (IViewNavigatorTreeItem)GetValue(SelectedBreadCrumbProperty);
            }
            set
            {
                SetValue(SelectedBreadCrumbProperty, value);
            }
        }

        public bool CanNavigate
        {
            get
            {
                return (bool)GetValue(CanNavigateProperty);
            }
            set
            {
                SetValue(CanNavigateProperty, value);
            }
        }

        public INavigationLogic NavigationLogic
        {
            get
            {
                return (INavigationLogic)GetValue(NavigationLogicProperty);
            }
            set
            {
                SetValue(NavigationLogicProperty, value);
            }
        }

        public INavigationModel NavigationModel
        {
            get
            {
                return (INavigationModel)GetValue(NavigationModelProperty);
            }
            set
            {
                SetValue(NavigationModelProperty, value);
            }
        }

        #endregion

        #region Callback

        private static void NavigationLogicPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var navigationControl = d as NavigationControl;

            if (navigationControl == null) return;

            var oldLogic = e.OldValue as INavigationLogic;
            if (oldLogic != null)
            {
                // Without this, a replaced logic object would still overwrite ContentItems when
                // its own current item changes.
                oldLogic.CurrentNavigationItemChanged -= navigationControl.NavigationLogicOnCurrentNavigationItemChanged;
            }

            if (navigationControl.NavigationLogic != null)
            {
                navigationControl.NavigationLogic.CurrentNavigationItemChanged += navigationControl.NavigationLogicOnCurrentNavigationItemChanged;
            }

            navigationControl.UpdateNavigation();
        }

        private static void NavigationModelPropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var control = dependencyObject as NavigationControl;

            if (control == null) return;

            var oldModel = dependencyPropertyChangedEventArgs.OldValue as INavigationModel;
            if (oldModel != null)
            {
                oldModel.PropertyChanged -= control.NavigationModelOnPropertyChanged;
            }

            if (control.NavigationModel != null)
            {
                // The menu is filled before subscribing and before UpdateNavigation runs, so the
                // default selection is chosen from the new items.
                control.UpdateFromNavigationModel();
                control.NavigationModel.PropertyChanged += control.NavigationModelOnPropertyChanged;
            }

            control.UpdateNavigation();
        }

        private void NavigationModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateFromNavigationModel();
        }

        private void UpdateFromNavigationModel()
        {
            // PropertyChanged may be raised on another thread; the call is queued on the UI thread
            // and the rebuild runs later, not before this method returns.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(UpdateFromNavigationModel));
                return;
            }

            if (NavigationItems == null) return;

            // Clearing and refilling raises CollectionChanged, so the visibility flag turns false
            // and then true again when the root has children.
            NavigationItems.Clear();

            if (NavigationModel.NavigationRoot == null) return;

            // Only the root's direct children become top-level menu items; the root itself is
            // never listed.
            foreach (IViewNavigatorTreeItem item in NavigationModel.NavigationRoot.SubItems)
            {
                var menuItem = new SettingsMenuItem(item, null);
                NavigationItems.Add(menuItem);
            }
        }

        /// <summary>
        /// Returns the first default element <paramref name="navigationItem"/> or one of it's subItems when possible
        /// </summary>
        /// <param name="navigationItem"></param>
        /// <returns></returns>
        private SettingsMenuItem GetDefaultNavigationItem(SettingsMenuItem navigationItem)
        {
            // Unlike the list overload, an item that is enabled and visible is returned itself
            // even when it has children; only an unselectable item is searched further, through
            // its sub-items.
            if (navigationItem == null) return null;
            if (navigationItem.IsEnabled && navigationItem.Visibility == Visibility.Visible)
                return navigationItem;

            if (navigationItem.SubItems == null || navigationItem.SubItems.Count == 0) return null;
            return GetDefaultNavigationItem(navigationItem.SubItems);
        }

        /// <summary>
        /// Returns the first default element of the list <paramref name="navigationItems"/> or one of its subitems when possible
        /// </summary>
        /// <param name="navigationItems"></param>
        /// <returns></returns>
        private SettingsMenuItem GetDefaultNavigationItem(ObservableCollection<SettingsMenuItem> navigationItems)
        {
            if (navigationItems == null) return null;

            // Picks the first enabled, visible item and, if it has children, descends into them to
            // reach a leaf. Example: [A disabled, B with sub-items [B1 hidden, B2 enabled]] yields
            // B2. If no child of B qualifies, the result is null; later siblings of B and B itself
            // are not tried.
            var navigationItem = navigationItems.FirstOrDefault(x => x.IsEnabled && x.Visibility == Visibility.Visible);
            if (navigationItem == null) return null;

            if (navigationItem.SubItems == null || navigationItem.SubItems.Count == 0)
                return navigationItem;

            return GetDefaultNavigationItem(navigationItem.SubItems);
        }

        private void UpdateNavigation()
        {
            if (NavigationLogic == null || NavigationModel == null)
            {
                return;
            }

            // Prefers the menu item matching the logic's current item (or a selectable descendant
            // of it); when that gives null, falls back to the first default item in the whole
            // menu. Setting SelectedNavigationItem fires its callback, which moves the logic and
            // rebuilds the breadcrumbs.
            SelectedNavigationItem = GetDefaultNavigationItem(SettingsMenuItemFromViewNavigatorTreeItem(NavigationLogic.CurrentNavigationItem, NavigationItems)) ?? GetDefaultNavigationItem(NavigationItems);

            if (SelectedNavigationItem == null)
            {
                return;
            }

            ContentItems = NavigationLogic.CurrentNavigationItem.ContentItems;
            // The handler ignores its arguments; the call only copies the current item's
            // ContentItems.
            NavigationLogicOnCurrentNavigationItemChanged(null, null);
        }

        #endregion

        #region SettingsMenuItem Interaction

        public System.Windows.Input.ICommand NavigationItemChangedCommand { get { return (System.Windows.Input.ICommand)GetValue(NavigationItemChangedCommandProperty); } set { SetValue(NavigationItemChangedCommandProperty, value); } }

        public System.Windows.Input.ICommand BackCommand { get { return (System.Windows.Input.ICommand)GetValue(BackCommandProperty); } set { SetValue(BackCommandProperty, value); } }

        #endregion

        #region Initialization

        public NavigationControl()
        {
            InitializeComponent();
            // The dependency properties default to null, so each instance gets its own collections
            // here. Assigning NavigationItems runs OnItemsChangedCallBack, which subscribes to the
            // new collection.
            BreadCrumbs = BreadCrumbs ?? new ObservableCollection<IViewNavigatorTreeItem>();
            NavigationItems = NavigationItems ?? new ObservableCollection<SettingsMenuItem>();
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        #endregion

        #region Eventhandler

        /// <summary>
        /// Only the logic subscription is dropped; the model's PropertyChanged and the menu
        /// collection's CollectionChanged stay attached.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs routedEventArgs)
        {
            if (NavigationLogic != null)
            {
                NavigationLogic.CurrentNavigationItemChanged -= NavigationLogicOnCurrentNavigationItemChanged;
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Content is stretched so the hosted settings content fills the control.
            HorizontalContentAlignment = System.Windows.HorizontalAlignment.Stretch;
            VerticalContentAlignment = System.Windows.VerticalAlignment.Stretch;
            // These run again in case bindings replaced the collections with null after
            // construction.
            BreadCrumbs = BreadCrumbs ?? new ObservableCollection<IViewNavigatorTreeItem>();
            NavigationItems = NavigationItems ?? new ObservableCollection<SettingsMenuItem>();
            // Unloaded removed the subscription to the logic, so a control loaded again follows
            // it once more; removing it first keeps one subscription on the first load.
            if (NavigationLogic != null)
            {
                NavigationLogic.CurrentNavigationItemChanged -= NavigationLogicOnCurrentNavigationItemChanged;
                NavigationLogic.CurrentNavigationItemChanged += NavigationLogicOnCurrentNavigationItemChanged;
            }
            // New command instances are created on every load.
            NavigationItemChangedCommand = new DelegateCommand(NavigationItemChangedCommandImplementation);
            // Back is enabled only when there are at least two crumbs and the one before the last
            // is enabled. Example: crumbs [A, B, C] with B enabled allows going back to B.
            BackCommand = new DelegateCommand(BackCommandImplementation, o => BreadCrumbs != null && BreadCrumbs.Count > 1 && BreadCrumbs[BreadCrumbs.Count - 2].IsEnabled);
        }

        private void NavigationLogicOnCurrentNavigationItemChanged(object sender, EventArgs eventArgs)
        {
            ContentItems = NavigationLogic.CurrentNavigationItem.ContentItems;
        }

        private SettingsMenuItem SettingsMenuItemFromViewNavigatorTreeItem(IViewNavigatorTreeItem item, IEnumerable<SettingsMenuItem> settingsMenuItems)
        {
            if (settingsMenuItems == null) return null;

            foreach (var settingsMenuItem in settingsMenuItems)
            {
                // Depth-first, parent before its sub-items; the first menu item whose BaseItem
                // equals the tree item wins.
                if(settingsMenuItem.BaseItem.Equals(item)) return settingsMenuItem;

                var subItem = SettingsMenuItemFromViewNavigatorTreeItem(item, settingsMenuItem.SubItems);
                if (subItem != null) return subItem;
            }
            return null;
        }

        private void BackCommandImplementation(object obj)
        {
            if (BreadCrumbs.Count < 2)
            {
                return;
            }

            // Setting the crumb runs its callback, which selects the matching menu item; that
            // item's callback moves the logic and trims the trail to end at the new crumb.
            SelectedBreadCrumb = BreadCrumbs[BreadCrumbs.Count - 2];
        }
        
        private void NavigationItemChangedCommandImplementation(object obj)
        {
            var item = obj as SettingsMenuItem;

            if (item == null)
            {
                return;
            }
            
            // Selecting the crumb already reaches the logic through the callback chain when a
            // matching menu item exists; the next line sets the logic directly either way.
            SelectedBreadCrumb = item.BaseItem;
            NavigationLogic.CurrentNavigationItem = item.BaseItem;

            item.IsSelected = true;
        }

        #endregion

        #region PropertyChangedCallback

        private static void SelectedNavigationItemPropertyChangedCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as NavigationControl;
            if (control == null) return;

            var settingsMenuItem = e.NewValue as SettingsMenuItem;
            // Setting null returns early, so earlier IsSelected flags, the logic and the
            // breadcrumbs keep their state.
            if (settingsMenuItem == null) return;

            settingsMenuItem.IsSelected = true;
            // Requires NavigationLogic to be set whenever a non-null item is selected.
            control.NavigationLogic.CurrentNavigationItem = settingsMenuItem.BaseItem;
            control.UpdateBreadCrumbs(settingsMenuItem.BaseItem);
        }

        private static void OnItemsChangedCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as NavigationControl;
            if (control == null) return;
            
            var oldItems = e.OldValue as ObservableCollection<SettingsMenuItem>;
            if (oldItems != null)
            {
                oldItems.CollectionChanged -= control.NavigationItemsOnCollectionChanged;
            }

            var items = (ObservableCollection<SettingsMenuItem>) e.NewValue;
            // This runs when the collection instance is replaced; items added to or removed from
            // it update the flag through its CollectionChanged.
            if (items != null)
            {
                items.CollectionChanged += control.NavigationItemsOnCollectionChanged;
            }

            // Covers the case where the new collection already holds items; later changes arrive
            // through CollectionChanged.
            control.IsNavigationItemsListVisible = items != null && items.Count > 0;
        }

        private void NavigationItemsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Reads the current NavigationItems property rather than the sender; this handler is
            // only attached to the current collection.
            IsNavigationItemsListVisible = NavigationItems.Count > 0;
        }

        private void UpdateBreadCrumbs(IViewNavigatorTreeItem selectedBreadCrumb)
        {
            if (BreadCrumbs == null) return;

            // A crumb already in the trail truncates the trail after it. Example: [A, B, C] with B
            // selected removes C, then B, and adds B back, giving [A, B].
            if (BreadCrumbs.Contains(selectedBreadCrumb))
            {
                while (BreadCrumbs.Contains(selectedBreadCrumb))
                {
                    BreadCrumbs.RemoveAt(BreadCrumbs.Count - 1);
                }
                BreadCrumbs.Add(selectedBreadCrumb);
            }
            else
            {
                // Otherwise the trail is rebuilt from the item's ancestors. The loop stops before
                // the topmost ancestor (the one with no parent), so for Root > A > B selecting B
                // gives [A, B].
                BreadCrumbs.Clear();
                BreadCrumbs.Add(selectedBreadCrumb);
                for (var parentItem = selectedBreadCrumb.Parent; parentItem != null && parentItem.Parent != null; parentItem = parentItem.Parent)
                {
                    BreadCrumbs.Insert(0, parentItem);
                }
            }

            // Setting the crumb runs its callback, which maps back to the same menu item; since
            // that value does not change, the loop between the two callbacks ends there.
            SelectedBreadCrumb = selectedBreadCrumb;
        }

        private static void SelectedBreadCrumbPropertyChangedCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as NavigationControl;
            if (control == null) return;
            
            var breadCrumb = e.NewValue as IViewNavigatorTreeItem;
            if (breadCrumb == null) return;

            // A crumb with no matching menu item sets SelectedNavigationItem to null, which its
            // callback ignores.
            control.SelectedNavigationItem = control.SettingsMenuItemFromViewNavigatorTreeItem(breadCrumb, control.NavigationItems);
        }

        #endregion
    }
}
