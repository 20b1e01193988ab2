/*
 * Turns typed text and per-column field entries into one search string and raises SearchRequest
 * with it. Text comes in through InputSearchString or SearchText. Each change of SearchText
 * recomputes the button states and raises a search in instant mode, or whenever the text becomes
 * empty. For advanced search, SelectedFieldsSource holds the visible columns of
 * SearchableFieldsSource in source order, and the control follows each column's IsVisible changes.
 * Field edits are merged into SearchText as property-operator-value terms, and a new term replaces
 * any earlier term for the same property and operator.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using ZALNERO.Atlas.Adapter.DataService;
using ZALNERO.Atlas.Tools;

namespace ZALNERO.Atlas.UI.SearchBox
{
    using System;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using ZALNERO.Atlas.Adapter.DataService;
    using Interface;
    using Log;
    using Commands = SELDAVEX.Common.UI.Commands;

    /// <summary>
    /// Interaction logic for SearchBoxUserControl.xaml
    /// </summary>
    public partial class SearchBoxUserControl : UserControl
    {
        private readonly ILog log;
        /// <summary>
        /// Set when InputSearchString becomes null. The next change of SearchText to an empty
        /// string clears it and skips the search that change would otherwise raise. A null
        /// SearchText does not consume it.
        /// </summary>
        private bool ignoreNextEmptySearch;
        /// <summary>
        /// A column that becomes visible while this many are already selected is switched back to
        /// hidden, and unselected columns are disabled at this count.
        /// </summary>
        private const int MaxSelectedFieldsCount = 5;

        /// <summary>
        /// The constructor attaches an empty handler, so the event is raised without a null check.
        /// </summary>
        public event EventHandler SearchRequest;

        #region dependency properties

        [SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
        public static readonly DependencyProperty CanCancelSearchProperty = DependencyProperty.Register(
            "CanCancelSearch",
            typeof(bool),
            typeof(SearchBoxUserControl),
            new PropertyMetadata(false));

        /// <summary>
        /// True whenever SearchText is non-empty, as set by UpdateStates.
        /// </summary>
        public bool CanCancelSearch
        {
            get
            {
                return (bool)GetValue(CanCancelSearchProperty);
            }

            set
            {
                SetValue(CanCancelSearchProperty, value);
            }
        }

        public static readonly DependencyProperty CanSearchProperty = DependencyProperty.Register(
            "CanSearch",
            typeof(bool),
            typeof(SearchBoxUserControl),
            new PropertyMetadata(false));

        /// <summary>
        /// True only outside instant mode with non-empty text. Each search sets it false until the
        /// next text change recomputes it, so Enter does not send the same text twice.
        /// </summary>
        public bool CanSearch
        {
            get
            {
                return (bool)GetValue(CanSearchProperty);
            }

            set
            {
                SetValue(CanSearchProperty, value);
            }
        }

        public static readonly DependencyProperty IsInstantSearchProperty = DependencyProperty.Register(
            "IsInstantSearch",
            typeof(bool),
            typeof(SearchBoxUserControl),
            new PropertyMetadata(false));

        public bool IsInstantSearch
        {
            get
            {
                return (bool)GetValue(IsInstantSearchProperty);
            }

            set
            {
                SetValue(IsInstantSearchProperty, value);
            }
        }

        /// <summary>
        /// Two-way by default. A non-null value is copied into SearchText, while null leaves
        /// SearchText alone and arms ignoreNextEmptySearch.
        /// </summary>
        public static readonly DependencyProperty InputSearchStringProperty = DependencyProperty.Register(
            "InputSearchString",
            typeof(string),
            typeof(SearchBoxUserControl),
            new FrameworkPropertyMetadata(null, OnInputSearchTextChanged) { BindsTwoWayByDefault = true });

        public string InputSearchString
        {
            get
            {
                return (string)GetValue(InputSearchStringProperty);
            }

            set
            {
                SetValue(InputSearchStringProperty, value);
            }
        }

        /// <summary>
        /// No default value is given, so it starts as null. Every change runs OnSearchTextChanged,
        /// which may raise a search.
        /// </summary>
        public static readonly DependencyProperty SearchTextProperty = DependencyProperty.Register(
            "SearchText",
            typeof(string),
            typeof(SearchBoxUserControl),
            new FrameworkPropertyMetadata(OnSearchTextChanged) { BindsTwoWayByDefault = true });

        public string SearchText
        {
            get
            {
                return (string)GetValue(SearchTextProperty);
            }

            set
            {
                SetValue(SearchTextProperty, value);
            }
        }

        public static readonly DependencyProperty IsVisibleSearchButtonProperty = DependencyProperty.Register(
            "IsVisibleSearchButton",
            typeof(bool),
            typeof(SearchBoxUserControl),
            new PropertyMetadata(false));

        /// <summary>
        /// Shown outside instant mode, or in instant mode while the text is empty.
        /// </summary>
        public bool IsVisibleSearchButton
        {
            get
            {
                return (bool)GetValue(IsVisibleSearchButtonProperty);
            }

            set
            {
                SetValue(IsVisibleSearchButtonProperty, value);
            }
        }

        public static readonly DependencyProperty WatermarkTextProperty =
            DependencyProperty.Register("WatermarkText", typeof(string), typeof(SearchBoxUserControl), new PropertyMetadata(null));

        public string WatermarkText
        {
            get
            {
                return (string)GetValue(WatermarkTextProperty);
            }

            set
            {
                SetValue(WatermarkTextProperty, value);
            }
        }

        /// <summary>
        /// Gates the mouse tooltip and whether keyboard focus reopens the advanced field panel.
        /// </summary>
        public static readonly DependencyProperty IsAdvancedSearchProperty = DependencyProperty.Register(
            "IsAdvancedSearch",
            typeof(bool),
            typeof(SearchBoxUserControl),
            new PropertyMetadata(false));

        public static readonly DependencyProperty SearchableFieldsSourceProperty = DependencyProperty.Register(
           "SearchableFieldsSource",
           typeof(TruelyObservableCollection<Column>),
           typeof(SearchBoxUserControl),
           new PropertyMetadata(null, OnFieldSourcesChanged));

        /// <summary>
        /// Only a non-empty collection rebuilds the selected fields, and the columns of the one it
        /// replaces are no longer followed. Assigning null or an empty collection leaves
        /// SelectedFieldsSource and the column subscriptions as they were.
        /// </summary>
        private static void OnFieldSourcesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var instance = d as SearchBoxUserControl;
            if (instance.SearchableFieldsSource != null && instance.SearchableFieldsSource.Count != 0)
            {
                // Unhooks each column of the replaced collection, so its IsVisible changes no
                // longer alter this control's selection.
                foreach (var column in (e.OldValue as TruelyObservableCollection<Column>).OrEmptyIfNull())
                {
                    column.PropertyChanged -= instance.FieldOnPropertyChanged;
                }

                // Rebuilds the selection from the new collection and subscribes each of its
                // columns.
                instance.InitializeSearchView();
            }
        }

        public bool IsAdvancedSearch
        {
            get
            {
                return (bool)GetValue(IsAdvancedSearchProperty);
            }

            set
            {
                SetValue(IsAdvancedSearchProperty, value);
            }
        }

        public TruelyObservableCollection<Column> SearchableFieldsSource
        {
            get
            {
                return (TruelyObservableCollection<Column>)GetValue(SearchableFieldsSourceProperty);
            }
            set
            {
                SetValue(SearchableFieldsSourceProperty, value);
            }
        }

        /// <summary>
        /// Holds the columns shown as advanced fields. The constructor stores a
        /// TruelyObservableCollection here.
        /// </summary>
        public static readonly DependencyProperty SelectedFieldsSourceProperty = DependencyProperty.Register(
          "SelectedFieldsSource", typeof(ObservableCollection<Column>), typeof(SearchBoxUserControl), new PropertyMetadata(null));

        public ObservableCollection<Column> SelectedFieldsSource
        {
            get
            {
                return (ObservableCollection<Column>)GetValue(SelectedFieldsSourceProperty);
            }
            set
            {
                SetValue(SelectedFieldsSourceProperty, value);
            }
        }

        /// <summary>
        /// Set on keyboard focus and cleared only when focus moves to a ListViewItem while the text
        /// is empty.
        /// </summary>
        public static readonly DependencyProperty ExpanderButtonIsVisibleProperty = DependencyProperty.Register(
            "ExpanderButtonIsVisible",
            typeof(bool),
            typeof(SearchBoxUserControl),
            new PropertyMetadata(false));

        public bool ExpanderButtonIsVisible
        {
            get
            {
                return (bool)GetValue(ExpanderButtonIsVisibleProperty);
            }

            set
            {
                SetValue(ExpanderButtonIsVisibleProperty, value);
            }
        }

        #endregion

        #region ICommands

        public ICommand SearchButtonClickedCommand { get; set; }

        public ICommand CancelButtonClickedCommand { get; set; }

        public ICommand InstantSearchCommand { get; set; }

        public ICommand DelayedSearchCommand { get; set; }

        public ICommand EnterCommand { get; set; }

        public ICommand EscapeCommand { get; set; }

        #endregion

        #region intialize componenets
        /// <summary>
        /// Initializes a new instance of the <see cref="SearchBoxUserControl"/> class.
        /// </summary>
        public SearchBoxUserControl()
        {
            this.log = LogManager.GetLog();
            this.SearchButtonClickedCommand = new Commands.DelegateCommand(this.SearchButtonClickedCommandImplementation);
            this.CancelButtonClickedCommand = new Commands.DelegateCommand(this.CancelButtonClickedCommandImplementation);
            this.EnterCommand = new Commands.DelegateCommand(this.EnterCommandImplementation);
            // Clearing non-empty text goes through OnSearchTextChanged, which raises a search for
            // the empty text unless ignoreNextEmptySearch is armed.
            this.EscapeCommand = new Commands.DelegateCommand(o => this.SearchText = string.Empty);
            // Searches unconditionally, without checking CanSearch.
            this.InstantSearchCommand = new Commands.DelegateCommand(c => this.SearchButtonClickedCommandImplementation(null));
            this.SearchRequest += (c, d) => { };
            // searchModeMenuItem exists only after InitializeComponent, so the next lines must
            // follow it.
            this.InitializeComponent();
            // When Gdpr is false and AutoSuggestion is above zero, the watermark uses the
            // auto-suggestion format with that count inserted. Otherwise it uses the plain text.
            this.WatermarkText = (SearchPolicies.Gdpr == false && SearchPolicies.AutoSuggestion > 0) ? string.Format(System.Globalization.CultureInfo.InvariantCulture, AtlasUI.Localization.Resources.SearchBoxUserControl_Action_TypeHereSearchWithAutoSuggestion, SearchPolicies.AutoSuggestion) : AtlasUI.Localization.Resources.SearchBoxUserControl_Action_TypeHereSearch;
            // The chained assignment turns on instant mode and checks the menu item together.
            this.IsInstantSearch = this.searchModeMenuItem.IsChecked = true;
            // SearchText is still null here, so this yields CanSearch false, CanCancelSearch false
            // and a visible search button.
            this.UpdateStates(this.SearchText);
            // SelectedFieldsSource is assigned first, so InitializeSearchView always has a
            // collection to clear. The empty searchable collection that follows does not pass the
            // count check in OnFieldSourcesChanged.
            this.SelectedFieldsSource = new TruelyObservableCollection<Column>();
            this.SearchableFieldsSource = new TruelyObservableCollection<Column>();
            tooltip = new ToolTip();
        }
        #endregion

        private static void OnInputSearchTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var owner = d as SearchBoxUserControl;
            if (owner == null)
            {
                return;
            }

            // A null input does not clear SearchText. It only marks that the next empty text
            // should not trigger a search.
            if (e.NewValue == null)
            {
                owner.ignoreNextEmptySearch = true;
                return;
            }

            owner.SearchText = e.NewValue as string;
        }

        /// <summary>
        /// Instant mode with "ab" searches. Non-instant mode with "ab" only enables the search
        /// button. Empty or null text searches in either mode, unless the ignore flag takes the
        /// empty case.
        /// </summary>
        private static void OnSearchTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var owner = d as SearchBoxUserControl;
            if (owner == null)
            {
                return;
            }

            owner.UpdateStates(owner.SearchText);

            if (owner.ignoreNextEmptySearch && owner.SearchText == string.Empty)
            {
                owner.ignoreNextEmptySearch = false;
                return;
            }

            if (!owner.IsInstantSearch && !string.IsNullOrEmpty(owner.SearchText))
            {
                return;
            }

            owner.SearchButtonClickedCommandImplementation(null);
        }

        /// <summary>
        /// In instant mode with "x": CanSearch false, CanCancelSearch true, search button hidden.
        /// In non-instant mode with "x": CanSearch true and the button shown. With empty text, only
        /// the button stays visible.
        /// </summary>
        private void UpdateStates(string searchText)
        {
            this.CanSearch = !this.IsInstantSearch && !string.IsNullOrEmpty(searchText);
            this.CanCancelSearch = !string.IsNullOrEmpty(searchText);
            this.IsVisibleSearchButton = !this.IsInstantSearch || (this.IsInstantSearch && string.IsNullOrEmpty(searchText));
        }

        /// <summary>
        /// Clearing the text raises a search for empty text through OnSearchTextChanged. The
        /// advanced panel is also collapsed.
        /// </summary>
        private void CancelButtonClickedCommandImplementation(object obj)
        {
            this.SearchText = string.Empty;
            AdvancedSearchContainer.Visibility = Visibility.Collapsed;
        }

        private void SearchButtonClickedCommandImplementation(object obj)
        {
            // The event carries the current SearchText. CanSearch then drops to false until the
            // next text change recomputes it.
            SearchRequest(this, new SearchRequestEventArgs(this.SearchText));
            this.CanSearch = false;
        }

        /// <summary>
        /// Enter searches only while CanSearch holds, that is, in non-instant mode with text that
        /// has not been sent.
        /// </summary>
        private void EnterCommandImplementation(object o)
        {
            if (!this.CanSearch)
            {
                return;
            }

            this.SearchButtonClickedCommandImplementation(null);
        }

        private void SearchModeMenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            // Switching to instant mode immediately searches the current text. UpdateStates runs
            // afterwards, so the states match the new mode after the search has reset CanSearch.
            this.IsInstantSearch = this.searchModeMenuItem.IsChecked;
            if (this.IsInstantSearch)
            {
                this.SearchButtonClickedCommandImplementation(null);
            }

            this.UpdateStates(this.SearchText);
        }

        /// <summary>
        /// SearchText is cleared first, which can raise a search for empty text. The visible
        /// columns are then copied in source order with no limit applied. Every column, hidden or
        /// not, is subscribed so that later IsVisible changes update the selection.
        /// </summary>
        private void InitializeSearchView()
        {
            this.SearchText = string.Empty;
            this.SelectedFieldsSource.Clear();

            foreach (var instance in this.SearchableFieldsSource)
            {
                if (instance.IsVisible)
                {
                    this.SelectedFieldsSource.Add(instance);
                }

                instance.PropertyChanged += this.FieldOnPropertyChanged;
            }
        }

        private void InstanceOnFieldTextChanged(object sender, RoutedEventArgs args)
        {
            var instance = sender as SearchFieldControl;
            if (instance == null)
            {
                return;
            }

            // Adds one term for each operator. A null value leaves that term alone, and an empty
            // string removes it.
            this.BuildQueryText(instance.SearchColumn.DataField, instance.FieldText, "=");
            this.BuildQueryText(instance.SearchColumn.DataField, instance.FieldTextGEQ, ">=");
            this.BuildQueryText(instance.SearchColumn.DataField, instance.FieldTextLEQ, "<=");
        }

        /// <summary>
        /// Only IsVisible changes from a Column matter. Other property notifications are ignored.
        /// </summary>
        private void FieldOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            var instance = sender as Column;
            if (instance == null || args.PropertyName != "IsVisible")
            {
                return;
            }

            this.UpdateAdvancedSearchFields(instance);
        }

        private void UpdateAdvancedSearchFields(Column column)
        {
            if (!column.IsVisible)
            {
                this.SelectedFieldsSource.Remove(column);
            }
            else
            {
                if (this.SelectedFieldsSource.Count >= MaxSelectedFieldsCount)
                {
                    // Reverting IsVisible re-enters through FieldOnPropertyChanged. The Remove
                    // call there finds nothing, since the column was never added.
                    column.IsVisible = false;
                }
                else
                {
                    // The column is placed after the visible columns that precede it in the
                    // source. For example, with source [A,B,C,D] and A and C selected, B becoming
                    // visible counts one visible column before it and is inserted at index 1,
                    // giving [A,B,C].
                    var position =
                        this.SearchableFieldsSource.TakeWhile(x => !Equals(x, column)).Count(x => x.IsVisible);
                    this.SelectedFieldsSource.Insert(position, column);
                }
            }

            // The panel is hidden once no fields remain selected.
            this.AdvancedSearchContainer.Visibility = this.SelectedFieldsSource == null || this.SelectedFieldsSource.Count == 0
                ? Visibility.Collapsed
                : Visibility.Visible;

            UpdateEnableStateOfFields();
        }

        /// <summary>
        /// Once five fields are selected, only the unselected columns are disabled. Every other
        /// column, in both inner branches, is enabled.
        /// </summary>
        private void UpdateEnableStateOfFields()
        {
            foreach (var searchableField in this.SearchableFieldsSource)
            {
                if (!this.SelectedFieldsSource.Contains(searchableField) && this.SelectedFieldsSource.Count >= MaxSelectedFieldsCount)

                {
                    searchableField.IsEnabled = false;
                }
                else
                {
                    if (this.SelectedFieldsSource.Contains(searchableField) && this.SelectedFieldsSource.Count < MaxSelectedFieldsCount)
                    {
                        searchableField.IsEnabled = true;
                    }
                    else
                    {
                        searchableField.IsEnabled = true;
                    }
                }
            }
        }
        /// <summary>
        /// Example: property LastName, text "Smith", operation "=" gives the term
        /// &lt;label&gt;="Smith", where &lt;label&gt; is the localized field string. For a property
        /// in the unquoted list, text "12 34" gives &lt;label&gt;=1234.
        /// </summary>
        private void BuildQueryText( string property, string text,string operation)
        {
            if (text == null)
            {
                return;
            }
            // Matched by raw property name. These values are written without quotes and with
            // whitespace removed, so their terms end at the next space.
            string[] doesNotNeedQoutesProperty = {"Gender","BirthDate","CreateDate","UpdateDate","Pid","IsTracked", 
                                                  "CountryId", "ExpectedBirthDate",
                                                  "IsInsured","IsImported" ,"AdjustedAge"};
            var newPropertyWithOperation = UITools.PatientLocalizedFieldStrings(property) + operation;
            string addingText;

            // An empty text produces an empty term, which removes any existing term for this label
            // and operator.
            if (text.Equals(string.Empty))
            {
                addingText = string.Empty;
            }
            else
            {
                if (doesNotNeedQoutesProperty.Any(x => x.Equals(property)))
                {
                    addingText = newPropertyWithOperation + text.RemoveWhitespace();
                }
                else
                {
                    addingText = newPropertyWithOperation + "\"" +text + "\"";
                }
            }

            var searchText = SearchText ?? string.Empty;
            // The term is located by its first ordinal occurrence of label plus operator.
            var currentPosition = searchText.IndexOf(newPropertyWithOperation, StringComparison.Ordinal);

            if (currentPosition < 0)
            {
                // Appends with one space between the parts and skips empty parts, so an empty term
                // with no existing match adds nothing.
                searchText = string.Join(" ",
                              new[] {searchText, addingText}.Where(x => !string.IsNullOrEmpty(x)));
            }
            else
            {
                int position;
                if (doesNotNeedQoutesProperty.Any(x => x.Equals(property)))
                {
                    // An unquoted term ends at the next space, or at the end of the string.
                    position = searchText.IndexOf(" ", currentPosition, StringComparison.Ordinal);
                    if (position < 0)
                    {
                        position = searchText.Length;
                    }
                }
                else
                {
                    // A quoted term ends just after its closing quote. For example, in A="x y" B=1
                    // the term at 0 finds its first quote at 2, and the next quote at 6 gives an
                    // end of 7, covering A="x y".
                    position = searchText.IndexOf("\"", currentPosition, StringComparison.Ordinal) + 1;
                    position = searchText.IndexOf("\"", position, StringComparison.Ordinal) + 1;
                }

                // Replace removes every identical occurrence of the old term. The new term is then
                // placed where the old one stood, between the trimmed left and right parts. For
                // example, A="x" B=1 with new value y becomes A="y" B=1.
                searchText = searchText.Replace(searchText.Substring(currentPosition, position - currentPosition), string.Empty);
                searchText = string.Join(" ", new[] 
                { searchText.Substring(0, currentPosition).Trim(),addingText,
                    searchText.Substring(currentPosition).Trim() }
                    .Where(x => !string.IsNullOrEmpty(x)));
            }
            // Assigning SearchText runs OnSearchTextChanged, so in instant mode each field edit
            // searches at once.
            this.SearchText = searchText;
        }
        private void SearchBoxUserControlOnGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            this.ExpanderButtonIsVisible = true;

            // The panel reopens on focus only in advanced mode with at least one selected field.
            if (this.IsAdvancedSearch && this.SelectedFieldsSource.OrEmptyIfNull().Any())
            {
                this.AdvancedSearchContainer.Visibility = Visibility.Visible;
            }
        }

        private void SearchBoxUserControlOnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // The panel and expander are hidden only when focus goes to a ListViewItem while the
            // text is empty. Any other focus loss keeps them.
            if (!(e.NewFocus is ListViewItem && string.IsNullOrEmpty(this.SearchText)))
            {
                return;
            }

            this.AdvancedSearchContainer.Visibility = Visibility.Collapsed;
            this.ExpanderButtonIsVisible = false;
        }

        private void ExpanderButtonOnClick(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (button != null)
            {
                // The menu is anchored to the clicked button and opened directly. The enable
                // states are refreshed afterwards, so columns beyond the limit show as disabled.
                var menu = button.ContextMenu;
                menu.PlacementTarget = button;
                menu.IsOpen = true;
            }

            this.UpdateEnableStateOfFields();
        }

        /// <summary>
        /// A single tooltip is created in the constructor. In advanced mode it opens on left mouse
        /// down and closes on left mouse up.
        /// </summary>
        private readonly ToolTip tooltip;
        private void SearchBoxOnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!this.IsAdvancedSearch)
            {
                return;
            }
            string currentSearch = ((TextBox)sender).Text;
            if (string.IsNullOrEmpty(currentSearch))
            {
                return;
            }

            // When SearchText is empty although the box has text, the tooltip shows the
            // default-search hint, built from the FirstName, LastName, BirthDate (with its
            // yyyyMMddhhmmss format) and Pid labels, followed by the box text. Otherwise it shows
            // the box text alone.
            if (string.IsNullOrEmpty(this.SearchText))
            {
                tooltip.Content = string.Format(AtlasUI.Localization.Resources.SearchBoxUserControl_InfoFormat_SearchBoxUserControlDefaultSearch, 
                    UITools.PropertyNameToLabelString("FirstName", typeof(Patient)), 
                    UITools.PropertyNameToLabelString("LastName", typeof(Patient)),
                    UITools.PropertyNameToLabelString("BirthDate", typeof(Patient)) + " - yyyyMMddhhmmss", 
                    UITools.PropertyNameToLabelString("Pid", typeof(Patient))) + currentSearch;
            }
            else
            {
                tooltip.Content = currentSearch;
            }

            tooltip.IsOpen = true;
        }

        private void SearchBoxOnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!this.IsAdvancedSearch)
            {
                return;
            }

            tooltip.IsOpen = false;
        }

        private void ExpanderButtonOnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Handling ContextMenuOpening stops WPF from opening the menu by right-click, so it
            // opens only through the click handler.
            e.Handled = true;
        }

        private void MenuItemOnMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Stops the right button release from routing further up from the menu item.
            e.Handled = true;
        }

        private void SearchFieldControlOnRequestRemove(object sender, RoutedEventArgs e)
        {
            var instance = sender as SearchFieldControl;
            if (instance == null)
            {
                return;
            }

            // Hiding the column may already remove it through FieldOnPropertyChanged. The explicit
            // call still removes it from the selection and refreshes panel visibility and enable
            // states, and Remove finds nothing if it is already gone.
            instance.SearchColumn.IsVisible = false;
            this.UpdateAdvancedSearchFields(instance.SearchColumn);
        }
    }
}
