/*
 * Holds one criterion row of a search form, where the user enters text, a three-state yes/no value
 * or a date range. Every effective change bubbles a FieldTextChanged routed event, so a parent can
 * run the search again. Date bounds are coerced so that From never lies after To, and the To date
 * is moved to the end of its day. Both dates are mirrored as ISO 8601 strings in FieldTextGEQ and
 * FieldTextLEQ. Clear empties the input; remove empties it and bubbles RequestRemove, and emptying
 * SearchText resets every field.
 */
using SELDAVEX.Common.UI.Extensions;
using ZALNERO.Atlas.Tools;
using SELDAVEX.Common.UI.Commands;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZALNERO.Atlas.Interface;
using AtlasUI.Localization;

namespace ZALNERO.Atlas.UI
{
    public partial class SearchFieldControl
    {
        public SearchFieldControl()
        {
            InitializeComponent();
            ClearButtonCommand = new DelegateCommand(ClearButtonCommandImplementation);
            RemoveButtonCommand = new DelegateCommand(RemoveButtonCommandImplementation);
            // Each control gets its own list: the three localized gender names, then an empty
            // string as the last choice.
            Genders = new ObservableCollection<string>() { AtlasUI.Localization.Resources.ObjectMetaDataUserControl_Info_GenderFemale, AtlasUI.Localization.Resources.ObjectMetaDataUserControl_Info_GenderMale, AtlasUI.Localization.Resources.ObjectMetaDataUserControl_Info_GenderUnknown, string.Empty };
        }

        private void RemoveButtonCommandImplementation(object obj)
        {
            // Clearing comes first, so a parent sees FieldTextChanged for the emptied text, if the
            // text was not already empty, before RequestRemove asks it to drop this row.
            ClearInput();
            RaiseRoutedEvent(RequestRemoveEvent);
        }

        private void ClearButtonCommandImplementation(object obj)
        {
            ClearInput();
        }

        private void ClearInput()
        {
            // FieldNullableBool and SearchColumn are left as they are. Nulling a date that had a
            // value runs SelectedDateOnPropertyChanged, which rewrites the ISO bounds and raises
            // FieldTextChanged again.
            FieldText = string.Empty;
            FromSelectedDate = null;
            ToSelectedDate = null;
        }

        private void RaiseRoutedEvent(RoutedEvent routedEvent)
        {
            // The event starts at this control and bubbles upward, so one ancestor can handle it
            // for all rows.
            RaiseEvent(new RoutedEventArgs(routedEvent));
        }

        public string SearchText
        {
            get => (string)GetValue(SearchTextProperty);
            set => SetValue(SearchTextProperty, value);
        }

        public string FieldText
        {
            get => (string)GetValue(FieldTextProperty);
            set => SetValue(FieldTextProperty, value);
        }

        public bool? FieldNullableBool
        {
            get => (bool?)GetValue(FieldNullableBoolProperty);
            set => SetValue(FieldNullableBoolProperty, value);
        }

        public DateTime? FromSelectedDate
        {
            get => (DateTime?)GetValue(FromSelectedDateProperty);
            set => SetValue(FromSelectedDateProperty, value);
        }

        public DateTime? ToSelectedDate
        {
            get => (DateTime?)GetValue(ToSelectedDateProperty);
            set => SetValue(ToSelectedDateProperty, value);
        }

        public Column SearchColumn
        {
            get => (Column)GetValue(SearchColumnProperty);
            set => SetValue(SearchColumnProperty, value);
        }

        /// <summary>
        /// These are plain properties with no change notification. SelectedDateOnPropertyChanged
        /// keeps them in step with the dates and sets them to empty when a date is unset.
        /// </summary>
        public string FieldTextGEQ { get; set; }
        public string FieldTextLEQ { get; set; }

        public ObservableCollection<string> Genders
        {
            get => (ObservableCollection<string>)GetValue(GendersProperty);
            set => SetValue(GendersProperty, value);
        }

        /// <summary>
        /// HelperMethods builds the list anew on every read.
        /// </summary>
        public System.Collections.Generic.IEnumerable<RegionInfo> Countries => HelperMethods.GetCountries();

        public ICommand ClearButtonCommand { get; set; }
        public ICommand RemoveButtonCommand { get; set; }

        private void OnFromDateValidationError(object sender, DatePickerDateValidationErrorEventArgs e)
        {
            // A typed year on its own is taken as January 1 of that year.
            OnDateValidationError(sender as DatePicker, new DateTime(DateTime.Today.Year, 1, 1));
        }

        private void OnToDateValidationError(object sender, DatePickerDateValidationErrorEventArgs e)
        {
            // A typed year on its own is taken as December 31 of that year, and the ToSelectedDate
            // coercion then moves it to 23:59:59.
            OnDateValidationError(sender as DatePicker, new DateTime(DateTime.Today.Year, 12, 31));
        }

        private static void OnDateValidationError(DatePicker datePicker, DateTime defaultDateTime)
        {
            if (datePicker == null)
                return;

            var validDateTime = DateTime.MinValue;
            // Spaces and colons are removed before the length test, so four digits followed by a
            // space become a four-character year, which is completed with the default month and
            // day. A 14-character result goes to ISO8601ToDateTime, and any other length leaves
            // SelectedDate unchanged.
            var dateTimeInputString = datePicker.Text.Replace(" ", "").Replace(":", "");
            var yearValue = 0;
            switch (dateTimeInputString.Length)
            {
                case 4:
                    if (int.TryParse(dateTimeInputString, out yearValue))
                        validDateTime = new DateTime(yearValue, defaultDateTime.Month, defaultDateTime.Day);
                    break;

                case 14:
                    validDateTime = DateTimeExtension.ISO8601ToDateTime(dateTimeInputString);
                    break;
            }
            // MinValue means no date was recognised, for example a four-character text that is not
            // a number.
            if (validDateTime != DateTime.MinValue)
                datePicker.SelectedDate = validDateTime;
        }

        private static void FieldTextPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is SearchFieldControl searchField))
                return;

            // The quote-free text is assigned back, which runs this callback again. The early
            // return leaves the event to that second pass, so typing a"b gives one
            // FieldTextChanged with the text ab.
            if (searchField.FieldText?.Contains("\"") == true)
            {
                searchField.FieldText = searchField.FieldText.Replace("\"", "");
                return;
            }

            searchField.RaiseRoutedEvent(FieldTextChangedEvent);
        }

        public event RoutedEventHandler FieldTextChanged
        {
            add => AddHandler(FieldTextChangedEvent, value);
            remove => RemoveHandler(FieldTextChangedEvent, value);
        }

        public event RoutedEventHandler RequestRemove
        {
            add => AddHandler(RequestRemoveEvent, value);
            remove => RemoveHandler(RequestRemoveEvent, value);
        }

        private static object FromSelectedDateCoerceValueCallback(DependencyObject d, object basevalue)
        {
            if (!(d is SearchFieldControl searchField))
                return null;

            // A From date later than the current To date is coerced to null, which clears the
            // lower bound instead of letting the range turn around.
            return GetValidSelectedDate((DateTime?)basevalue, null, searchField.ToSelectedDate);
        }

        private static object ToSelectedDateCoerceValueCallback(DependencyObject d, object basevalue)
        {
            if (!(d is SearchFieldControl searchField))
                return null;

            // The To date is moved to 23:59:59 on its own day, so the range covers that whole day:
            // midnight of day D becomes D 23:59:59. A result earlier than From is then coerced to
            // null. Each bound is checked only when that bound itself is set.
            var newValue = (DateTime?)basevalue;
            if (newValue != null)
                newValue = new DateTime(newValue.Value.Year, newValue.Value.Month, newValue.Value.Day, 23, 59, 59);

            return GetValidSelectedDate(newValue, searchField.FromSelectedDate, null);
        }

        private static object GetValidSelectedDate(DateTime? inputDateTime, DateTime? minDateTime, DateTime? maxDateTime)
        {
            // A comparison with a null input is false, so null always passes through. With a
            // minimum at noon, an input at 09:00 on the same day returns null.
            if (minDateTime != null && inputDateTime < minDateTime)
            {
                return null;
            }
            return maxDateTime != null && inputDateTime > maxDateTime ? null : inputDateTime;
        }

        private static void SelectedDateOnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is SearchFieldControl searchField))
                return;
            // Both date properties share this callback. It rebuilds both ISO strings from the
            // current values, not only the changed one, and then raises FieldTextChanged.
            searchField.FieldTextGEQ = searchField.FromSelectedDate.HasValue ? searchField.FromSelectedDate.Value.ToISO8601String() : string.Empty;
            searchField.FieldTextLEQ = searchField.ToSelectedDate.HasValue ? searchField.ToSelectedDate.Value.ToISO8601String() : string.Empty;
            searchField.RaiseRoutedEvent(FieldTextChangedEvent);
        }

        private static void FieldNullableBoolPropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            if (!(dependencyObject is SearchFieldControl searchField))
                return;
            var newValue = dependencyPropertyChangedEventArgs.NewValue as bool?;
            // An indeterminate value becomes the text Null, and a set value becomes True or False.
            // Assigning FieldText can already raise FieldTextChanged from its own callback, so one
            // toggle can bubble the event twice.
            searchField.FieldText = newValue == null ? "Null" : newValue.ToString();
            searchField.RaiseRoutedEvent(FieldTextChangedEvent);
        }

        /// <summary>
        /// The coerce callbacks run before the change callback, so SelectedDateOnPropertyChanged
        /// sees the coerced values.
        /// </summary>
        public static readonly DependencyProperty FromSelectedDateProperty =
            DependencyProperty.Register("FromSelectedDate", typeof(DateTime?), typeof(SearchFieldControl),
                new PropertyMetadata(null, SelectedDateOnPropertyChanged, FromSelectedDateCoerceValueCallback));

        public static readonly DependencyProperty ToSelectedDateProperty =
            DependencyProperty.Register("ToSelectedDate", typeof(DateTime?), typeof(SearchFieldControl),
                new PropertyMetadata(null, SelectedDateOnPropertyChanged, ToSelectedDateCoerceValueCallback));

        public static readonly RoutedEvent FieldTextChangedEvent =
            EventManager.RegisterRoutedEvent("FieldTextChanged", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(SearchFieldControl));

        public static readonly RoutedEvent RequestRemoveEvent =
            EventManager.RegisterRoutedEvent("RequestRemove", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(SearchFieldControl));

        public static readonly DependencyProperty SearchColumnProperty =
            DependencyProperty.Register("SearchColumn", typeof(Column), typeof(SearchFieldControl),
                new PropertyMetadata(null));

        public static readonly DependencyProperty GendersProperty =
            DependencyProperty.Register("Genders", typeof(ObservableCollection<string>), typeof(SearchFieldControl),
                new PropertyMetadata(null));

        /// <summary>
        /// When this property is the target of a binding, the binding is two-way by default, so a
        /// parent's bound value receives the user's edits.
        /// </summary>
        public static readonly DependencyProperty FieldTextProperty = DependencyProperty.Register(
            "FieldText", typeof(string), typeof(SearchFieldControl),
            new FrameworkPropertyMetadata(string.Empty, FieldTextPropertyChangedCallback) { BindsTwoWayByDefault = true });

        public static readonly DependencyProperty FieldNullableBoolProperty = DependencyProperty.Register(
            "FieldNullableBool", typeof(bool?), typeof(SearchFieldControl),
            new FrameworkPropertyMetadata(null, FieldNullableBoolPropertyChangedCallback) { BindsTwoWayByDefault = true });

        public static readonly DependencyProperty SearchTextProperty = DependencyProperty.Register(
            "SearchText", typeof(string), typeof(SearchFieldControl),
            new PropertyMetadata(null, SearchTextPropertyChangedCallback));

        private static void SearchTextPropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            if (!(dependencyObject is SearchFieldControl searchField))
                return;

            // Only an empty or null SearchText has an effect; any other value leaves the fields
            // alone.
            if (string.IsNullOrEmpty(searchField.SearchText))
                searchField.ResetFields();
        }

        private void ResetFields()
        {
            // FieldText becomes null here rather than empty. If a date had a value, nulling it
            // runs SelectedDateOnPropertyChanged, which turns the GEQ and LEQ just set to null
            // back into empty strings.
            FieldText = null;
            FieldTextGEQ = null;
            FieldTextLEQ = null;
            FromSelectedDate = null;
            ToSelectedDate = null;
        }

        private void OnCountryTextChanged(object sender, RoutedEventArgs e)
        {
            // FieldText is cleared whenever the original source is not a CountryComboBox, or is
            // one whose Text is null.
            var comboBox = e.OriginalSource as CountryComboBox;
            if (comboBox?.Text != null)
                return;

            FieldText = string.Empty;
        }

        private void CheckBoxOnKeyUp(object sender, KeyEventArgs e)
        {
            // For a key press on the template's CheckBox the source is not a ComboBox, so the cast
            // gives null and FieldText is cleared. Only a ComboBox source with a selected item
            // keeps the text.
            var comboBox = e.Source as ComboBox;
            if (comboBox?.SelectedItem != null)
                return;
            FieldText = string.Empty;
        }

        private void CheckBoxOnLoaded(object sender, RoutedEventArgs e)
        {
            if (!(sender is CheckBox checkBox))
                return;
            // A new row with no text starts checked. Through the two-way IsChecked binding, this
            // sets FieldNullableBool to true and FieldText to True.
            if (string.IsNullOrEmpty(FieldText))
                checkBox.IsChecked = true;
        }
    }
}
