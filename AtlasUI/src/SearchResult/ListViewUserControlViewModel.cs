/*
 * Mirrors the results of an ISearchableQuery<T> into a bindable Items collection and drives
 * paging, sort arrows and column visibility for a WPF list view. A search starts when the host
 * reports a current context for T with a new Id, or when a column header is clicked, which
 * searches a fresh context sorted by that column. A change of SearchResult rebuilds Items and
 * restores the previous selection; pages from ResultsAdded are appended. After either, a
 * background-priority check requests the next page while the scroll end is reached, more results
 * exist and the query does not ask for a narrower search. Query events raised off the dispatcher
 * thread are re-posted to it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using ZALNERO.Atlas.Adapter;
using ZALNERO.Atlas.Interface;
using ZALNERO.Atlas.Tools;
using SELDAVEX.Common.UI.Commands;
using ZALNERO.Atlas.UI.SearchBox;

namespace ZALNERO.Atlas.UI.SearchResult
{
    public class ListViewUserControlViewModel<T> : DependencyObject, IListViewUserControlViewModelBase
    {
        private readonly ISearchableQuery<T> queryable;
        private readonly IHost host;
        private readonly Counter counter;
        /// <summary>
        /// Context of the last host-driven search; one with the same Id is not searched again.
        /// </summary>
        private IContext lastContext;
        /// <summary>
        /// True only while Items is being replaced, so any SelectedItems change in that window is
        /// not forwarded to Owner.
        /// </summary>
        private bool isListSourceUpdating;

        public static readonly DependencyProperty ItemsProperty =
            DependencyProperty.Register
            ("Items",
             typeof(ObservableCollection<T>),
             typeof(ListViewUserControlViewModel<T>),
             new PropertyMetadata(null));

        /// <summary>
        /// Binds two-way by default, so selection changes made in the view reach this property and
        /// its callback.
        /// </summary>
        public static readonly DependencyProperty SelectedItemsProperty =
            DependencyProperty.Register
            ("SelectedItems",
             typeof(ObservableCollection<object>),
             typeof(ListViewUserControlViewModel<T>),
             new FrameworkPropertyMetadata
             (
              null,
              PropertyChangedCallbackSelectedItems
              )
             {
                 BindsTwoWayByDefault = true
             }
            );

        public static readonly DependencyProperty ColumnConfigurationProperty =
            DependencyProperty.Register
            ("ColumnConfiguration",
             typeof(ColumnConfig),
             typeof(ListViewUserControlViewModel<T>),
             new PropertyMetadata(
                                  null,
                                  ColumnConfigurationPropertyChangedCallback
                                  )
            );

        public static readonly DependencyProperty ShowBirthTimeProperty =
            DependencyProperty.Register("ShowBirthTime",
                                        typeof(bool),
                                        typeof(ListViewUserControlViewModel<T>),
                                        new PropertyMetadata(false)
            );

        public static readonly DependencyProperty ListViewHeaderProperty =
            DependencyProperty.Register("ListViewHeader",
                                        typeof(string),
                                        typeof(ListViewUserControlViewModel<T>),
                                        new PropertyMetadata(null));

        /// <summary>
        /// Defaults to true, so the first result can already trigger a further page load when more
        /// results remain.
        /// </summary>
        public static readonly DependencyProperty HasReachedScrollEndProperty =
            DependencyProperty.Register("HasReachedScrollEnd",
                                        typeof(bool),
                                        typeof(ListViewUserControlViewModel<T>),
                new PropertyMetadata(true));

        public static readonly DependencyProperty AreItemsLoadingProperty =
            DependencyProperty.Register("AreItemsLoading",
                                        typeof(bool),
                                        typeof(ListViewUserControlViewModel<T>),
                                        new PropertyMetadata(false, OnAreItemsLoading));

        public static readonly DependencyProperty IsLoadEnabledProperty =
            DependencyProperty.Register("IsLoadEnabled",
                                        typeof(bool),
                                        typeof(ListViewUserControlViewModel<T>),
                                        new PropertyMetadata(false)
            );

        /// <summary>
        /// Copies the new loading state into IsLoadEnabled only when a result exists and the total
        /// size exceeds the entries fetched; e.g. 500 in total with 100 fetched passes the value
        /// on, while 100 of 100 leaves IsLoadEnabled unchanged.
        /// </summary>
        private static void OnAreItemsLoading(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if(!(d is ListViewUserControlViewModel<T> viewModel))
            {
                return;
            }

            if(viewModel.queryable.SearchResult == null)
            {
                return;
            }

            if(e.OldValue == e.NewValue)
            {
                return;
            }

            var totalCount = viewModel.queryable.SearchResultSize;
            var searchResultCount = viewModel.queryable.SearchResult.Count();
            if(totalCount > searchResultCount)
            {
                // load only if searched result count is less than total count
                viewModel.IsLoadEnabled = (bool)e.NewValue;
            }
        }

        #region Dependency Properties

        public bool AreItemsLoading
        {
            get
            {
                return (bool)GetValue(AreItemsLoadingProperty);
            }

            set
            {
                SetValue(AreItemsLoadingProperty, value);
            }
        }

        public bool HasReachedScrollEnd
        {
            get
            {
                return (bool)GetValue(HasReachedScrollEndProperty);
            }

            set
            {
                SetValue(HasReachedScrollEndProperty, value);
            }
        }

        public ObservableCollection<T> Items
        {
            get
            {
                return (ObservableCollection<T>)GetValue(ItemsProperty);
            }

            set
            {
                SetValue(ItemsProperty, value);
            }
        }

        public ObservableCollection<object> SelectedItems
        {
            get
            {
                return (ObservableCollection<object>)GetValue(SelectedItemsProperty);
            }

            set
            {
                SetValue(SelectedItemsProperty, value);
            }
        }

        public ColumnConfig ColumnConfiguration
        {
            get
            {
                return (ColumnConfig)GetValue(ColumnConfigurationProperty);
            }

            set
            {
                SetValue(ColumnConfigurationProperty, value);
            }
        }

        public bool ShowBirthTime
        {
            get
            {
                return (bool)GetValue(ShowBirthTimeProperty);
            }

            set
            {
                SetValue(ShowBirthTimeProperty, value);
            }
        }

        /// <summary>
        /// Receives selection changes from PropertyChangedCallbackSelectedItems.
        /// </summary>
        public IListViewUserControlCallBack<T> Owner { get; set; }

        public string ListViewHeader
        {
            get
            {
                return (string)GetValue(ListViewHeaderProperty);
            }

            set
            {
                SetValue(ListViewHeaderProperty, value);
            }
        }

        public bool IsLoadEnabled
        {
            get
            {
                return (bool)GetValue(IsLoadEnabledProperty);
            }
            set
            {
                SetValue(IsLoadEnabledProperty, value);
            }
        }
        #endregion Dependency Properties

        #region Commands

        public ICommand ContextMenuCommand { get; set; }

        public ICommand SwitchViewCommand { get; set; }

        public ICommand EnterKeyCommand { get; set; }

        public ICommand DeleteKeyCommand { get; set; }

        public ICommand EscapeKeyCommand { get; set; }

        public ICommand MouseDoubleClickCommand { get; set; }

        public ICommand PreviewMouseRightButtonDownCommand { get; set; }

        public ICommand ScrolledToEndCommand { get; set; }

        public ICommand HeaderClickedCommand { get; set; }


        #endregion Commands
        #region Constructor
        /// <summary>
        /// The query events are subscribed before the final context lookup, so a search started
        /// there is seen by these handlers.
        /// </summary>
        public ListViewUserControlViewModel(IListViewUserControlCallBack<T> owner, ISearchableQuery<T> queryable, IHost host, IAnalyzer analyzer, Counter counter)
        {
            this.Owner = owner;
            this.queryable = queryable;
            this.host = host;
            this.counter = counter;
            PreviewMouseRightButtonDownCommand = new DelegateCommand(UITools.IgnoreMouseEvent);
            // Each of these three commands does nothing when run and is given a can-execute check
            // that returns false.
            MouseDoubleClickCommand = new DelegateCommand(o => { }, o => false);
            DeleteKeyCommand = new DelegateCommand(o => { }, o => false);
            EnterKeyCommand = new DelegateCommand(o => { }, o => false);
            // Escape clears the selection with a new empty collection, which the SelectedItems
            // callback passes on to Owner.
            EscapeKeyCommand = new DelegateCommand(c => SelectedItems = new ObservableCollection<object>());
            Items = new ObservableCollection<T>();
            // Assigning this fires ColumnConfigurationPropertyChangedCallback: without a host it
            // already starts a CreateDate-descending search here, before the query events below
            // are subscribed; with a host it only marks sort arrows.
            ColumnConfiguration = new ColumnConfig();

            ContextMenuCommand = new DelegateCommand(ContextMenuCommandImplementation);
            SwitchViewCommand = new DelegateCommand(o =>
            {
                HelperMethods.StopWatch(this, analyzer, "SwitchView", typeof(T).Name);
                // Toggles between the two views; any mode other than CombinedView switches to
                // CombinedView.
                ColumnConfiguration.ViewMode = ColumnConfiguration.ViewMode == ViewMode.CombinedView ? ViewMode.ExtendedView : ViewMode.CombinedView;
            });
            ScrolledToEndCommand = new DelegateCommand(ScrolledToEndCommandImplementation);
            HeaderClickedCommand = new DelegateCommand(HeaderClickedCommandImplementation);

            if(host != null)
            {
                host.CurrentContextChanged += HostOnCurrentContextChanged;
            }
            queryable.PropertyChanged += QueryableOnPropertyChanged;
            queryable.ResultsAdded += QueryableOnResultsAdded;
            queryable.OnSearchExecuted += UpdatePageInfoString;

            // With a host this runs the first search from its context for T; without one
            // FindCurrentContext gives null and nothing happens.
            HostOnCurrentContextChanged(FindCurrentContext());
            
        }
        #endregion Constructor

        private void QueryableOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Items is a dependency property tied to the dispatcher thread, so a change raised
            // elsewhere is re-posted there and handled later.
            if(!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => QueryableOnPropertyChanged(sender, propertyChangedEventArgs)));
                return;
            }
            if(propertyChangedEventArgs.PropertyName != nameof(ISearchableQuery<T>.SearchResult))
            {
                return;
            }
            // The selection is captured before Items is replaced and assigned back afterwards, so
            // the selection held before the swap is restored; the flag keeps intermediate changes
            // from reaching Owner.
            var selectedItems = this.SelectedItems;

            this.isListSourceUpdating = true;
            Items = queryable.SearchResult != null ? new ObservableCollection<T>(queryable.SearchResult) : new ObservableCollection<T>();
            this.isListSourceUpdating = false;

            if(selectedItems != null)
            {
                SelectedItems = selectedItems;
            }
            LoadMoreEntriesIfAtScrollEnd();
        }

        private void QueryableOnResultsAdded(object sender, IEnumerable<T> results)
        {
            // Items is bound to the view, so the page is added on the owning dispatcher.
            if(!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => QueryableOnResultsAdded(sender, results)));
                return;
            }
            foreach(var result in results.OrEmptyIfNull())
            {
                Items.Add(result);
            }
            LoadMoreEntriesIfAtScrollEnd();
        }

        /// <summary>
        /// Queued at Background priority, so it runs after higher-priority dispatcher work such as
        /// layout. Example: 250 results in total, 100 fetched, scroll end reached, no narrowing
        /// asked: the next page is requested, HasReachedScrollEnd is cleared until set again, and
        /// IsLoadEnabled turns true; with 100 of 100 fetched IsLoadEnabled turns false.
        /// </summary>
        private void LoadMoreEntriesIfAtScrollEnd()
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                if(HasReachedScrollEnd && queryable.SearchResultSize > queryable.SearchResult.OrEmptyIfNull().Count() && !queryable.ShouldNarrowDownTheSearch)
                {
                    queryable.LoadMoreEntries();
                    HasReachedScrollEnd = false;
                    IsLoadEnabled = true;
                }
                else
                {
                    IsLoadEnabled = false;
                }
            }));
        }

        /// <summary>
        /// Runs after each executed search and rebuilds the header from the total size, the last
        /// search text and the patient counter.
        /// </summary>
        private void UpdatePageInfoString()
        {
            ListViewHeader = SearchResultTextInfo.UpdatePageInfoString<T>(queryable.SearchResultSize, queryable.LastSearchString, counter);
        }

        /// <summary>
        /// Requests the next page without the size and narrowing checks made in
        /// LoadMoreEntriesIfAtScrollEnd.
        /// </summary>
        private void ScrolledToEndCommandImplementation(object obj)
        {
            queryable.LoadMoreEntries();
        }

        private void ContextMenuCommandImplementation(object obj)
        {
            var contextMenu = obj as ContextMenu;
            if(contextMenu == null)
            {
                return;
            }
            // The menu lists the columns and resolves its bindings against this view model.
            contextMenu.DataContext = this;
            contextMenu.ItemsSource = ColumnConfiguration.Columns;
            contextMenu.IsOpen = true;
            // Removed first, so that opening the menu again does not add the handler twice.
            ColumnConfiguration.Columns.PropertyChanged -= ColumnsOnPropertyChanged;
            ColumnConfiguration.Columns.PropertyChanged += ColumnsOnPropertyChanged;
        }

        /// <summary>
        /// Keeps at least one column visible: when a change leaves none visible, the sender, if it
        /// is a Column, is made visible again, so unticking the last visible column turns it
        /// straight back on.
        /// </summary>
        private void ColumnsOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if(ColumnConfiguration.Columns.Count(c => c.IsVisible) < 1)
            {
                var column = sender as Column;
                if(column != null)
                {
                    column.IsVisible = true;
                }
            }
        }

        private void HeaderClickedCommandImplementation(object o)
        {
            var routedEventArgs = o as RoutedEventArgs;
            if (routedEventArgs == null)
            {
                return;
            }

            var headerClicked = routedEventArgs.OriginalSource as GridViewColumnHeader;
            if (headerClicked == null)
            {
                return;
            }

            var column = headerClicked.DataContext as Column;
            if(column == null)
            {
                return;
            }

            // The next direction is the opposite of the arrow shown: an up arrow gives Descending,
            // any other state Ascending.
            var currentDirection = column.IsVisibleUpArrow? ListSortDirection.Descending : ListSortDirection.Ascending;

            // All arrows are cleared first so only the clicked column shows one.
            UITools.ResetSortIndication(ColumnConfiguration);

            column.IsVisibleUpArrow = currentDirection.Equals(ListSortDirection.Ascending);
            column.IsVisibleDownArrow = currentDirection.Equals(ListSortDirection.Descending);

            string direction = currentDirection == ListSortDirection.Ascending ? "Ascending" : "Descending";

            // Keeps the dynamic context of the host's current context for T, or Patient when there
            // is none.
            var dynamicContext = DynamicContext.Patient;
            var item = FindCurrentContext();
            if(item != null)
            {
                dynamicContext = item.DynamicContext;
            }

            // A new Guid gives the context a fresh Id; it is searched directly, and lastContext is
            // left unchanged.
            var context = new Context(Guid.NewGuid(), "Context", typeof(T), null, new List<Tuple<string, string>> { new Tuple<string, string>(column.DataField, direction) }, "", dynamicContext);
            queryable.DoSearch(context);
        }

        /// <summary>
        /// Searches only for a non-null context whose Id differs from lastContext's, so the same
        /// context reported twice runs one search. Arrows then follow the new context's ordering.
        /// </summary>
        private void HostOnCurrentContextChanged(IContext context)
        {
            if(context != null && !context.Id.Equals(lastContext?.Id))
            {
                lastContext = context;
                queryable.DoSearch(context);
                SetSortIndication(context);
            }
        }

        /// <summary>
        /// The event argument is not used; the host's current context for T is read again.
        /// </summary>
        private void HostOnCurrentContextChanged(object sender, ObservableCollection<Tuple<Type, IContext>> context)
        {
            HostOnCurrentContextChanged(FindCurrentContext());
        }

        /// <summary>
        /// A context for another type returns before the reset and leaves arrows as they were.
        /// Arrows are shown only when the ordering has exactly one entry matching a column's
        /// DataField, using its "Ascending" or "Descending" text; any other direction text shows
        /// neither.
        /// </summary>
        private void SetSortIndication(IContext context)
        {
            if(context == null || context.QueryObjectType != typeof(T))
            {
                return;
            }

            UITools.ResetSortIndication(ColumnConfiguration);

            if(context.OrderBy.Count() != 1)
            {
                return;
            }
            string orderby = context.OrderBy.First().Item1;
            string direction = context.OrderBy.First().Item2;
            var column = ColumnConfiguration.Columns.FirstOrDefault(x => x.DataField.Equals(orderby));
            if(column == null)
            {
                return;
            }
            column.IsVisibleUpArrow = direction.Equals("Ascending");
            column.IsVisibleDownArrow = direction.Equals("Descending");
        }

        /// <summary>
        /// Forwards old and new selections to Owner except while Items is being replaced; a value
        /// that is not an ObservableCollection&lt;object&gt; arrives as null.
        /// </summary>
        private static void PropertyChangedCallbackSelectedItems(
            DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewModel = d as ListViewUserControlViewModel<T>;
            if (viewModel != null && viewModel.isListSourceUpdating)
            {
                return;
            }
            viewModel?.Owner.PropertyChangedCallbackSelectedItems(e.OldValue as ObservableCollection<object>, e.NewValue as ObservableCollection<object>);

        }

        /// <summary>
        /// Without a host, each new column set starts a search sorted by CreateDate descending with
        /// the Patient dynamic context; its new Guid always passes the lastContext check. With a
        /// host only the arrows are re-marked for the current context.
        /// </summary>
        private static void ColumnConfigurationPropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var viewModel = dependencyObject as ListViewUserControlViewModel<T>;
            if(viewModel == null)
            {
                return;
            }
            if(viewModel.host == null)
            {
                viewModel.HostOnCurrentContextChanged(new Context(Guid.NewGuid(), "Context", typeof(T), null, new List<Tuple<string, string>> { new Tuple<string, string>("CreateDate", "Descending") }, "", DynamicContext.Patient));
                return;
            }
            viewModel.SetSortIndication(viewModel.FindCurrentContext());
        }

        /// <summary>
        /// Takes the first entry for T in the host's current context list; null when there is no
        /// host, no list or no entry for T.
        /// </summary>
        private IContext FindCurrentContext()
        {
            var currentContext = host?.CurrentContext;
            return currentContext?.FirstOrDefault(x => x.Item1 == typeof(T))?.Item2;
        }
    }
}
