/*
 * Hosts a settings navigation tree, breadcrumbs, a back command and the chosen page's content as
 * one WPF control driven by two injected objects. NavigationModel supplies the tree root, whose
 * items are wrapped as SettingsMenuItem objects in NavigationItems and rebuilt whenever the model
 * raises PropertyChanged. NavigationLogic holds the current tree item, and its change event
 * refreshes ContentItems. Menu clicks, breadcrumbs and the back command all funnel through the
 * SelectedNavigationItem and SelectedBreadCrumb callbacks, which set each other. The loop ends
 * because a dependency property callback runs only when the value actually changes.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using SELDAVEX.Common.UI.Commands;
using ZALNERO.Atlas.Interface;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Generic;

namespace ZALNERO.Atlas.Tools.Settings
{
    public partial class NavigationControlSettings
    {
        public static readonly DependencyProperty ContentItemsProperty =
            DependencyProperty.Register("ContentItems", typeof(ObservableCollection<IContentItem>),
                typeof(NavigationControlSettings), new PropertyMetadata(null));


        /// <summary>
        /// Its callback recomputes IsNavigationItemsListVisible when a new collection is assigned,
        /// and follows that collection's changes, so adding to or clearing it updates the flag.
        /// </summary>
        public static readonly DependencyProperty NavigationItemsProperty =
            DependencyProperty.Register("NavigationItems", typeof(ObservableCollection<SettingsMenuItem>),
                typeof(NavigationControlSettings), new PropertyMetadata(null, OnItemsChangedCallBack));

        public static readonly DependencyProperty BreadCrumbsProperty =
            DependencyProperty.Register("BreadCrumbs", typeof(ObservableCollection<IViewNavigatorTreeItem>),
                typeof(NavigationControlSettings), new PropertyMetadata(null));

        /// <summary>
        /// Setting this maps the tree item back to its SettingsMenuItem and selects it, so the back
        /// command only has to assign this property.
        /// </summary>
        public static readonly DependencyProperty SelectedBreadCrumbProperty =
            DependencyProperty.Register("SelectedBreadCrumb", typeof(IViewNavigatorTreeItem),
                typeof(NavigationControlSettings), new PropertyMetadata(null, SelectedBreadCrumbPropertyChangedCallBack));

        /// <summary>
        /// Setting this marks the item selected, makes its tree item current in NavigationLogic and
        /// rebuilds the breadcrumbs; a null value is ignored and the previous current item stays.
        /// </summary>
        public static readonly DependencyProperty SelectedNavigationItemProperty =
            DependencyProperty.Register("SelectedNavigationItem", typeof(SettingsMenuItem),
                typeof(NavigationControlSettings), new PropertyMetadata(null, SelectedNavigationItemPropertyChangedCallBack));

        public static readonly DependencyProperty IsNavigationItemsListVisibleProperty =
            DependencyProperty.Register("IsNavigationItemsListVisible", typeof(bool),
                typeof(NavigationControlSettings), new PropertyMetadata(false));

        public static readonly DependencyProperty CanNavigateProperty =
            DependencyProperty.Register("CanNavigate",
                typeof(bool), typeof(NavigationControlSettings), new PropertyMetadata(false));

        public static readonly DependencyProperty NavigationLogicProperty =
            DependencyProperty.Register("NavigationLogic", typeof(INavigationLogic),
                typeof(NavigationControlSettings), new PropertyMetadata(null, NavigationLogicPropertyChangedCallback));

        private static void NavigationLogicPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as NavigationControlSettings;
            if (control == null)
                return;

            // Subscribes so that content follows the current item; OnUnloaded removes the
            // subscription again, and a replaced logic loses it.
            var oldLogic = e.OldValue as INavigationLogic;
            if (oldLogic != null)
                oldLogic.CurrentNavigationItemChanged -= control.NavigationLogicOnCurrentNavigationItemChanged;
            if (control.NavigationLogic != null)
                control.NavigationLogic.CurrentNavigationItemChanged += control.NavigationLogicOnCurrentNavigationItemChanged;

            control.UpdateNavigation();
        }

        public static readonly DependencyProperty NavigationModelProperty =
            DependencyProperty.Register("NavigationModel", typeof(INavigationModel),
                typeof(NavigationControlSettings), new PropertyMetadata(null, NavigationModelPropertyChangedCallback));

        private static void NavigationModelPropertyChangedCallback(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var control = dependencyObject as NavigationControlSettings;
            if (control == null)
                return;

            // Fills the list now, and again on every PropertyChanged the model raises, whatever
            // property it names; a replaced model no longer does.
            var oldModel = dependencyPropertyChangedEventArgs.OldValue as INavigationModel;
            if (oldModel != null)
                oldModel.PropertyChanged -= control.NavigationModelOnPropertyChanged;
            if (control.NavigationModel != null)
            {
                control.UpdateFromNavigationModel();
                control.NavigationModel.PropertyChanged += control.NavigationModelOnPropertyChanged;
            }
            // UpdateNavigation does nothing until NavigationLogic is also set, so the two
            // properties may be assigned in either order.
            control.UpdateNavigation();
        }

        private void NavigationModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateFromNavigationModel();
        }

        /// <summary>
        /// Rebuilds NavigationItems with one wrapper per direct child of the model's root; the root
        /// itself gets no entry, and a null root leaves the list empty.
        /// </summary>
        private void UpdateFromNavigationModel()
        {
            // PropertyChanged may arrive off the UI thread, and a bound ObservableCollection has
            // to be changed on the dispatcher thread. The call is therefore re-queued there, and
            // this invocation returns.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new Action(UpdateFromNavigationModel));
                return;
            }

            if (NavigationItems == null) return;

            NavigationItems.Clear();
            if (NavigationModel.NavigationRoot == null)
                return;

            foreach (var topLevelItem in NavigationModel.NavigationRoot.SubItems)
            {
                var item = new SettingsMenuItem(topLevelItem, null);
                NavigationItems.Add(item);
            }
        }

        /// <summary>
        /// Returns the item itself when it is enabled and visible; otherwise it searches the item's
        /// children through the collection overload. For example, a disabled page with enabled
        /// children yields a suitable leaf below it.
        /// </summary>
        private SettingsMenuItem GetDefaultNavigationItem(SettingsMenuItem navigationItem)
        {
            if (navigationItem == null) return null;
            if (navigationItem.IsEnabled && navigationItem.Visibility == Visibility.Visible) return navigationItem;
            if (navigationItem.SubItems == null || navigationItem.SubItems.Count == 0) return null;
            return GetDefaultNavigationItem(navigationItem.SubItems);
        }

        /// <summary>
        /// Takes the first enabled, visible item and descends through its children to a leaf. If
        /// that item has children but none of them qualify, the result is null rather than the
        /// item, and later siblings are not tried.
        /// </summary>
        private SettingsMenuItem GetDefaultNavigationItem(ObservableCollection<SettingsMenuItem> navigationItems)
        {
            if (navigationItems == null) return null;
            var navigationItem = navigationItems.FirstOrDefault(x => x.IsEnabled && x.Visibility == Visibility.Visible);
            if (navigationItem == null) return null;
            if (navigationItem.SubItems == null || navigationItem.SubItems.Count == 0) return navigationItem;
            return GetDefaultNavigationItem(navigationItem.SubItems);
        }

        /// <summary>
        /// Chooses the page to show: the menu item that matches NavigationLogic's current tree
        /// item, or a suitable descendant of it; failing that, the first suitable item in the whole
        /// list.
        /// </summary>
        private void UpdateNavigation()
        {
            if (NavigationLogic == null || NavigationModel == null) return;

            // When the choice differs from the current selection, the assignment runs
            // SelectedNavigationItemPropertyChangedCallBack. That callback makes the chosen tree
            // item current and updates the breadcrumbs before the next line runs.
            SelectedNavigationItem =
                GetDefaultNavigationItem(SettingsMenuItemFromViewNavigatorTreeItem(NavigationLogic.CurrentNavigationItem,
                    NavigationItems)) ?? GetDefaultNavigationItem(NavigationItems);;
            // If no item anywhere is enabled and visible, nothing is selected and ContentItems
            // keeps its earlier value.
            if (SelectedNavigationItem == null) return;

            ContentItems = NavigationLogic.CurrentNavigationItem.ContentItems;
            NavigationLogicOnCurrentNavigationItemChanged(null, null);
        }

        public static readonly DependencyProperty NavigationItemChangedCommandProperty =
            DependencyProperty.Register("NavigationItemChangedCommand", typeof(ICommand),
                typeof(NavigationControlSettings), new PropertyMetadata(null));

        public static readonly DependencyProperty BackCommandProperty = DependencyProperty.Register("BackCommand",
            typeof(ICommand), typeof(NavigationControlSettings), new PropertyMetadata(null));

        public ObservableCollection<IContentItem> ContentItems
        {
            get { return (ObservableCollection<IContentItem>)GetValue(ContentItemsProperty); }
            set { SetValue(ContentItemsProperty, value); }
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

        public bool CanNavigate
        {
            get { return (bool)GetValue(CanNavigateProperty); }
            set { SetValue(CanNavigateProperty, value); }
        }

        public ICommand NavigationItemChangedCommand
        {
            get { return (ICommand)GetValue(NavigationItemChangedCommandProperty); }
            set { SetValue(NavigationItemChangedCommandProperty, value); }
        }

        public ICommand BackCommand
        {
            get { return (ICommand)GetValue(BackCommandProperty); }
            set { SetValue(BackCommandProperty, value); }
        }

        public INavigationLogic NavigationLogic
        {
            get { return (INavigationLogic)GetValue(NavigationLogicProperty); }
            set { SetValue(NavigationLogicProperty, value); }
        }

        public INavigationModel NavigationModel
        {
            get { return (INavigationModel)GetValue(NavigationModelProperty); }
            set { SetValue(NavigationModelProperty, value); }
        }

        /// <summary>
        /// The ?? defaults apply only where no collection exists yet, so values set during
        /// InitializeComponent are kept; the empty NavigationItems hides the list through its
        /// callback.
        /// </summary>
        public NavigationControlSettings()
        {
            InitializeComponent();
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

        /// <summary>
        /// Each load replaces both commands with new instances, and subscribes to the logic again
        /// after OnUnloaded (removing first keeps one subscription on the first load).
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            HorizontalContentAlignment = System.Windows.HorizontalAlignment.Stretch;
            VerticalContentAlignment = System.Windows.VerticalAlignment.Stretch;
            BreadCrumbs = BreadCrumbs ?? new ObservableCollection<IViewNavigatorTreeItem>();
            NavigationItems = NavigationItems ?? new ObservableCollection<SettingsMenuItem>();
            if (NavigationLogic != null)
            {
                NavigationLogic.CurrentNavigationItemChanged -= NavigationLogicOnCurrentNavigationItemChanged;
                NavigationLogic.CurrentNavigationItemChanged += NavigationLogicOnCurrentNavigationItemChanged;
            }
            NavigationItemChangedCommand = new DelegateCommand(NavigationItemChangedCommandImplementation);
            // Back is allowed only when there is a previous crumb and that crumb is enabled. For
            // example, with crumbs [General, Network] and General disabled, the command stays
            // unavailable.
            BackCommand = new DelegateCommand(BackCommandImplementation,
                o => BreadCrumbs != null && BreadCrumbs.Count > 1 && BreadCrumbs[BreadCrumbs.Count - 2].IsEnabled);
        }

        /// <summary>
        /// Runs on every CurrentNavigationItemChanged and once directly from UpdateNavigation; the
        /// sender and arguments are not used.
        /// </summary>
        private void NavigationLogicOnCurrentNavigationItemChanged(object sender, EventArgs eventArgs)
        {
            ContentItems = NavigationLogic.CurrentNavigationItem.ContentItems;
        }

        /// <summary>
        /// Searches the wrappers and their SubItems depth-first, parent before children, for the
        /// one whose BaseItem equals the tree item. Returns the first match, or null.
        /// </summary>
        private SettingsMenuItem SettingsMenuItemFromViewNavigatorTreeItem(IViewNavigatorTreeItem item,
            IEnumerable<SettingsMenuItem> settingsMenuItems)
        {
            if (settingsMenuItems != null)
            {
                foreach (var settingsMenuItem in settingsMenuItems)
                {
                    if (settingsMenuItem.BaseItem.Equals(item))
                        return settingsMenuItem;

                    var result = SettingsMenuItemFromViewNavigatorTreeItem(item, settingsMenuItem.SubItems);

                    if (result != null) return result;
                }
            }
            return null;
        }

        /// <summary>
        /// Selects the crumb before the last one. For example, [A, B, C] selects B, and the
        /// resulting callbacks trim the trail to [A, B].
        /// </summary>
        private void BackCommandImplementation(object obj)
        {
            if (BreadCrumbs.Count < 2)
                return;

            SelectedBreadCrumb = BreadCrumbs[BreadCrumbs.Count - 2];
        }

        /// <summary>
        /// When the crumb changes, setting SelectedBreadCrumb already selects the matching menu
        /// item and makes it current. The direct assignment that follows sets it again and raises
        /// CurrentNavigationItemChanged once more.
        /// </summary>
        private void NavigationItemChangedCommandImplementation(object obj)
        {
            var settingsMenuItem = obj as SettingsMenuItem;
            if (settingsMenuItem == null)
                return;

            SelectedBreadCrumb = settingsMenuItem.BaseItem;
            NavigationLogic.CurrentNavigationItem = settingsMenuItem.BaseItem;
            settingsMenuItem.IsSelected = true;
        }

        private static void SelectedNavigationItemPropertyChangedCallBack(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var control = d as NavigationControlSettings;
            if (control == null)
                return;

            var newItem = e.NewValue as SettingsMenuItem;
            if (newItem == null)
                return;

            newItem.IsSelected = true;
            // Raises the logic's change event, which reloads ContentItems.
            control.NavigationLogic.CurrentNavigationItem = newItem.BaseItem;
            control.UpdateBreadCrumbs(newItem.BaseItem);
        }

        private static void OnItemsChangedCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as NavigationControlSettings;
            if (control == null)
                return;

            var oldItems = e.OldValue as ObservableCollection<SettingsMenuItem>;
            if (oldItems != null)
                oldItems.CollectionChanged -= control.NavigationItemsOnCollectionChanged;

            var items = (ObservableCollection<SettingsMenuItem>)e.NewValue;
            if (items != null)
                items.CollectionChanged += control.NavigationItemsOnCollectionChanged;
            control.IsNavigationItemsListVisible = items != null && items.Count > 0;
        }

        private void NavigationItemsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            IsNavigationItemsListVisible = NavigationItems.Count > 0;
        }

        /// <summary>
        /// Keeps the trail equal to the path to the selected item. If the item is already in the
        /// trail, crumbs are removed from the end up to and including it, and then it is re-added:
        /// [A, B, C] with B gives [A, B]. Otherwise the trail is rebuilt from its ancestors,
        /// leaving out the top node whose Parent is null: for Root &gt; A &gt; B, selecting B gives
        /// [A, B].
        /// </summary>
        private void UpdateBreadCrumbs(IViewNavigatorTreeItem selectedBreadCrumb)
        {
            if (BreadCrumbs == null)
                return;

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
                BreadCrumbs.Clear();
                BreadCrumbs.Add(selectedBreadCrumb);
                var parentCrumb = selectedBreadCrumb.Parent;
                while (parentCrumb != null && parentCrumb.Parent != null)
                {
                    BreadCrumbs.Insert(0, parentCrumb);
                    parentCrumb = parentCrumb.Parent;
                }
            }
            // The crumb callback then finds the wrapper for this same tree item.
            // SelectedNavigationItem therefore does not change, and no further callback runs.
            SelectedBreadCrumb = selectedBreadCrumb;
        }

        private static void SelectedBreadCrumbPropertyChangedCallBack(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var control = d as NavigationControlSettings;
            if (control == null)
                return;
            var viewNavigatorTreeItem = e.NewValue as IViewNavigatorTreeItem;
            if (viewNavigatorTreeItem == null)
                return;
            // If the tree item has no wrapper, the lookup yields null and the navigation callback
            // ignores it.
            control.SelectedNavigationItem = control.SettingsMenuItemFromViewNavigatorTreeItem(viewNavigatorTreeItem,
                control.NavigationItems);
        }

      /// <summary>
      /// Closes the window that hosts the control; when the control is not inside a window, nothing
      /// happens.
      /// </summary>
      private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
      {
        var window = Window.GetWindow(this);
        window?.Close();
      }
    }
}
