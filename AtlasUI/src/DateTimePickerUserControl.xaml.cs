/*
 * Lets the user edit one nullable date-time, exposed as SelectedDateTime, through separate private
 * date, hour and minute dependency properties plus an AM/PM toggle. Each part has a coerce
 * callback that clamps or refuses typed input, and a change callback that writes the accepted part
 * back into SelectedDateTime through Modify, setting it only when the result differs. The Loaded
 * handler goes the other way and splits an existing SelectedDateTime into the parts. Is24H is only
 * set from the culture in Loaded, so until then the hour range and arrow-key wrap use the 12-hour
 * default. Arrow keys step hour and minute with wrap-around, and losing focus pads both to two
 * digits.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using ZALNERO.Atlas.Tools;

namespace ZALNERO.Atlas.UI
{
   /// <summary>
   /// Interaction logic for DateTimePickerUserControl.xaml
   /// </summary>
   public partial class DateTimePickerUserControl : UserControl
   {
      //Bool to determine if clock is 24 hour format or not
      public bool Is24H
      {
         // Defaults to false and is overwritten from the current culture every time the control
         // loads, so a value set by a caller before loading does not survive.
         get => (bool) this.GetValue(Is24HProperty);
         set => this.SetValue(Is24HProperty, value);
      }

      /// <summary>
      /// Holds the AM/PM designator text; it is written in Loaded and by the toggle but never read
      /// back into SelectedDateTime, so changing it alone does not move the hour.
      /// </summary>
      public string SelectedPeriod
      {
         get => (string) this.GetValue(SelectedPeriodProperty);
         set => this.SetValue(SelectedPeriodProperty, value);
      }

      //Property for the selected date time value
      public DateTime? SelectedDateTime
      {
         get => (DateTime?) this.GetValue(SelectedDateTimeProperty);
         set => this.SetValue(SelectedDateTimeProperty, value);
      }
      /// <summary>
      /// Registered without callbacks, so setting SelectedDateTime from outside after load does not
      /// re-split it into date, hour and minute; only the Loaded handler does that split.
      /// </summary>
      public readonly static DependencyProperty SelectedDateTimeProperty = DependencyProperty.Register(nameof(SelectedDateTime), typeof(DateTime?), typeof(DateTimePickerUserControl), new PropertyMetadata(null));

      /// <summary>
      /// Kept as text so an empty or partly typed entry can exist; null and empty mean no hour yet,
      /// and any other text is parsed wherever it is used.
      /// </summary>
      private string SelectedHour
      {
         get => (string) this.GetValue(SelectedHourProperty);
         set => this.SetValue(SelectedHourProperty, value);
      }

      private readonly string am;

      /// <summary>
      /// Date part only; Loaded fills it with the time zeroed, and its change callback copies just
      /// year, month and day into SelectedDateTime.
      /// </summary>
      private DateTime? SelectedDate
      {
         get => (DateTime?) this.GetValue(SelectedDateProperty);
         set => this.SetValue(SelectedDateProperty, value);
      }

      private string SelectedMinute
      {
         get => (string) this.GetValue(SelectedMinuteProperty);
         set => this.SetValue(SelectedMinuteProperty, value);
      }

      public DateTime? DisplayDateStart
      {
         get => (DateTime?) this.GetValue(DisplayDateStartProperty);
         set => this.SetValue(DisplayDateStartProperty, value);
      }

      public DateTime? DisplayDateEnd
      {
         get => (DateTime?) this.GetValue(DisplayDateEndProperty);
         set => this.SetValue(DisplayDateEndProperty, value);
      }

      public bool ShowTime
      {
         get => (bool) this.GetValue(ShowTimeProperty);
         set => this.SetValue(ShowTimeProperty, value);
      }

      /// <summary>
      /// Date, hour and minute each get a coerce callback that runs before the value is stored and
      /// a change callback that runs after, so the change callbacks only ever see coerced values.
      /// </summary>
      public readonly static DependencyProperty SelectedDateProperty = DependencyProperty.Register(nameof(SelectedDate), typeof(DateTime?), typeof(DateTimePickerUserControl), new PropertyMetadata(null, OnSelectedDatePropertyChangedCallback, SelectedDateCoerceValueCallback));
      public readonly static DependencyProperty SelectedHourProperty = DependencyProperty.Register(nameof(SelectedHour), typeof(string), typeof(DateTimePickerUserControl), new PropertyMetadata(null, SelectedHourOnPropertyChangedCallback, SelectedHourCoerceValueCallback));
      public readonly static DependencyProperty SelectedMinuteProperty = DependencyProperty.Register(nameof(SelectedMinute), typeof(string), typeof(DateTimePickerUserControl), new PropertyMetadata(null, SelectedMinuteOnPropertyChangedCallback, SelectedMinuteCoerceValueCallback));
      public readonly static DependencyProperty DisplayDateStartProperty = DependencyProperty.Register(nameof(DisplayDateStart), typeof(DateTime?), typeof(DateTimePickerUserControl), new PropertyMetadata(null));
      public readonly static DependencyProperty DisplayDateEndProperty = DependencyProperty.Register(nameof(DisplayDateEnd), typeof(DateTime?), typeof(DateTimePickerUserControl), new PropertyMetadata(null));
      public readonly static DependencyProperty ShowTimeProperty = DependencyProperty.Register(nameof(ShowTime), typeof(bool), typeof(DateTimePickerUserControl), new PropertyMetadata(true));
      public readonly static DependencyProperty Is24HProperty = DependencyProperty.Register(nameof(Is24H), typeof(bool), typeof(DateTimePickerUserControl), new PropertyMetadata(false));
      public readonly static DependencyProperty SelectedPeriodProperty = DependencyProperty.Register(nameof(SelectedPeriod), typeof(string), typeof(DateTimePickerUserControl), new PropertyMetadata(null));

      public DateTimePickerUserControl()
      {
         InitializeComponent();
         // The current culture's AM designator, got by formatting a 01:00 time with the "tt"
         // pattern; Loaded shows it as the period when there is no value yet.
         am = new DateTime(2000, 1, 1 ,01 , 00, 00).ToString("tt");

         // Runs on every load: a capital H in the culture's short time pattern, as in "HH:mm",
         // means 24-hour, while "h:mm tt" means 12-hour; the handler then splits SelectedDateTime
         // into the edited parts.
         this.Loaded += (sender, args) =>
         {
            //The Culture setting determines if 24 hour or 12 hour formatted time
            Is24H = CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern.Contains("H");

            //If they haven't picked a date yet, show the time spinners blank
            if (!SelectedDateTime.HasValue)
            {
               // With no value all parts are cleared: the null hour and minute make their change
               // callbacks return early, and the null date sets SelectedDateTime to null, which it
               // already is.
               SelectedDate = null;
               SelectedHour = null;
               SelectedMinute = null;
               SelectedPeriod = am;
               return;
            }

            // The date part is set first; its change callback copies year, month and day back and
            // skips the write because they already match.
            SelectedDate = SelectedDateTime.Value.Modify(hour : 0, minute : 0, second : 0);
            // In 24-hour mode the hour is padded, e.g. 7 becomes "07"; in 12-hour mode the hour
            // of its period is passed, e.g. 15 becomes 3, and SelectedPeriod below shows PM.
            if (Is24H) SelectedHour = SelectedDateTime.Value.Hour.ToString(CultureInfo.InvariantCulture).PadLeft(2, '0');
            else SelectedHour = (SelectedDateTime.Value.Hour % 12).ToString(CultureInfo.InvariantCulture);

            // Minutes are always two digits, e.g. 5 becomes "05", which the minute coerce callback
            // accepts unchanged.
            SelectedMinute = SelectedDateTime.Value.Minute.ToString(CultureInfo.InvariantCulture).PadLeft(2, '0');
            // "tt" yields the AM designator for hours 0 to 11 and the PM designator for 12 to 23
            // of the full value.
            SelectedPeriod = SelectedDateTime.Value.ToString("tt");
         };
      }

      /// <summary>
      /// Callback for a change to the selected date
      /// Update the DateTime to reflect the new date
      /// </summary>
      /// <param name="d">The object triggering the change</param>
      /// <param name="e">Argument is unused</param>
      private static void OnSelectedDatePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
      {
         if (!(d is DateTimePickerUserControl dateTimePicker)) return;

         // Clearing the date clears the whole value, time included.
         if (!dateTimePicker.SelectedDate.HasValue)
         {
            dateTimePicker.SelectedDateTime = null;
            return;
         }

         var selectedDate = dateTimePicker.SelectedDate.Value;

         // With no value yet, starts from new DateTime(), midnight of 1 January of year 1, whose
         // date is then replaced by the picked one.
         if (dateTimePicker.SelectedDateTime == null) dateTimePicker.SelectedDateTime = new DateTime();

         var newDateTime = dateTimePicker.SelectedDateTime.Value.Modify(selectedDate.Year, selectedDate.Month, selectedDate.Day);
         // Writing only on a difference avoids a redundant set; SelectedDateTime has no change
         // callback of its own.
         if (!dateTimePicker.SelectedDateTime.Equals(newDateTime)) dateTimePicker.SelectedDateTime = newDateTime;
      }

      /// <summary>
      /// Callback to lock a selected date so it can be within the legal range and for proper display
      /// </summary>
      /// <param name="d">The object receiving the new value</param>
      /// <param name="basevalue">The keyboard selected date but no yet committed</param>
      /// <returns>The DateTime to set</returns>
      private static object SelectedDateCoerceValueCallback(DependencyObject d, object basevalue)
      {
         // A null date fails the is test, so it passes through uncoerced and then clears the value
         // in the change callback.
         if (!(d is DateTimePickerUserControl dateTimePicker) || !(basevalue is DateTime?)) return basevalue;

         // Out-of-range dates are clamped rather than refused: with DisplayDateStart on 5 March, a
         // picked 1 March is stored as 5 March, and DisplayDateEnd caps later dates the same way.
         var selectedDate = (DateTime) basevalue;

         //Check if selected date is out of range
         if (dateTimePicker.DisplayDateStart.HasValue && (selectedDate < dateTimePicker.DisplayDateStart)) return dateTimePicker.DisplayDateStart;

         if (dateTimePicker.DisplayDateEnd.HasValue && (selectedDate > dateTimePicker.DisplayDateEnd)) return dateTimePicker.DisplayDateEnd;

         //Else no coersion needed to change the selected date
         return basevalue;
      }


      /// <summary>
      /// Callback to lock a selected hour so it can be within the legal range and for proper display
      /// </summary>
      /// <param name="d">The object receiving the new value</param>
      /// <param name="basevalue">The keyboard selected hour but no yet committed</param>
      /// <returns>The hour to set</returns>
      private static object SelectedHourCoerceValueCallback(DependencyObject d, object basevalue)
      {
         //Verify parameters
         if (!(d is DateTimePickerUserControl dateTimePicker)) return basevalue;

         //Ignore null and empty string
         if (string.IsNullOrEmpty(basevalue as string)) return basevalue;

         //Lock value between 0 and 23 (0 and 11 for a 12 hour clock)
         if (!int.TryParse(basevalue as string, out var iHour) || (iHour < 0) || (iHour > (dateTimePicker.Is24H ? 23 : 11))) return dateTimePicker.SelectedHour;

         // Reaching here means the text parsed to an hour in range; a failed parse or out-of-range
         // hour already returned the current SelectedHour, so the edit is refused and the old text
         // stays. Only the last two characters are kept, e.g. "007" parses as 7 and is stored as
         // "07".
         string value = (string) basevalue;
         return value.Length > 2 ? value.Substring(value.Length-2, 2) : value;
      }

      /// <summary>
      /// Callback to update the time of the selected date
      /// </summary>
      /// <param name="d">The DateTimePickerUserControl</param>
      /// <param name="e">Argument is unused</param>
      private static void SelectedHourOnPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
      {
         //Verify parameters
         if (!(d is DateTimePickerUserControl dateTimePicker) || dateTimePicker.SelectedHour == null) return;


         //Modify time of selected date
         if (dateTimePicker.SelectedDateTime == null) dateTimePicker.SelectedDateTime = default(DateTime);
         // A null hour returned early above, so clearing the text leaves the stored hour
         // unchanged. In 12-hour mode the parsed hour keeps the period of the stored time, e.g. 3
         // in the afternoon is stored as 15; the toggle shifts by 12 separately.
         var hour = int.Parse(dateTimePicker.SelectedHour) + (!dateTimePicker.Is24H && dateTimePicker.SelectedDateTime.Value.Hour > 11 ? 12 : 0);
         var newDateTime = dateTimePicker.SelectedDateTime.Value.Modify(hour: hour);
         // Comparing the rebuilt value first means a change that keeps the number, such as padding
         // "7" to "07", sets nothing.
         if (newDateTime != dateTimePicker.SelectedDateTime)
            dateTimePicker.SelectedDateTime = newDateTime;
      }

      /// <summary>
      /// Callback for a change to the minute of the selected date. 
      /// Update the entire date to resolve the new time logic and update the binding
      /// </summary>
      /// <param name="d">The DateTimePickerUserControl</param>
      /// <param name="e">Argument is unused</param>
      private static void SelectedMinuteOnPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
      {
         //Verify parameters
         if (!(d is DateTimePickerUserControl dateTimePicker) || dateTimePicker.SelectedMinute == null) return;
         //Modify time of selected date


         if (dateTimePicker.SelectedDateTime == null) dateTimePicker.SelectedDateTime = default(DateTime);
         // Same pattern as the hour: a null minute returns early, otherwise the parsed minute is
         // applied, and the set is skipped when it equals the current value, e.g. after padding
         // "5" to "05".
         var newDateTime = dateTimePicker.SelectedDateTime.Value.Modify(minute: int.Parse(dateTimePicker.SelectedMinute));
         if (newDateTime != dateTimePicker.SelectedDateTime)
            dateTimePicker.SelectedDateTime = newDateTime;
      }

      /// <summary>
      /// Callback to lock a selected minute so it can be within the legal range and for proper display
      /// </summary>
      /// <param name="d">The object receiving the new value</param>
      /// <param name="basevalue">The keyboard selected minute but no yet committed</param>
      /// <returns>The minute to set</returns>
      private static object SelectedMinuteCoerceValueCallback(DependencyObject d, object basevalue)
      {
         //Verify parameters
         if (!(d is DateTimePickerUserControl dateTimePicker)) return basevalue;

         //Ignore null and empty string
         if (string.IsNullOrEmpty(basevalue as string)) return basevalue;

         //Lock value between 0 and 59
         if (!int.TryParse(basevalue as string, out var iMinute) || (iMinute < 0) || (iMinute > 59)) return dateTimePicker.SelectedMinute;

         // Reaching here means the text parsed to 0 to 59; otherwise the current minute was
         // returned and the typed text refused. Longer text is cut to its last two characters,
         // e.g. "0045" becomes "45".
         string value = (string) basevalue;
         return value.Length>2 ? value.Substring(value.Length-2, 2) : value;
      }

      /// <summary>
      /// Pad the values with a 0 if the width is ever 1 character
      /// </summary>
      /// <param name="sender">The UI control losing focus</param>
      /// <param name="e">Argument is unused</param>
      private void UIElement_OnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
      {
         // An empty field becomes "0" first so the padding below always has text; the change
         // callbacks then write 0 into SelectedDateTime, creating a default value if none existed.
         if (string.IsNullOrEmpty(SelectedHour)) SelectedHour = "0";
         if (string.IsNullOrEmpty(SelectedMinute)) SelectedMinute = "0";

         // Padding goes through coercion again and is accepted; e.g. "7" becomes "07" with no
         // change to the stored time.
         SelectedHour = SelectedHour.PadLeft(2, '0');
         SelectedMinute = SelectedMinute.PadLeft(2, '0');
      }

      [SuppressMessage("ReSharper", "UnusedParameter.Local")]
      private void HourTextBoxOnKeyDown(object sender, KeyEventArgs e)
      {
         // An empty hour steps from 0.
         int.TryParse(SelectedHour, out var selectedHour);
         if (e.Key == Key.Up)
         {
            // Up wraps at the clock's range: 23 goes to 0 on a 24-hour clock and 11 goes to 0 on a
            // 12-hour clock. The result stays unpadded until focus leaves.
            SelectedHour = ((selectedHour + 1) % (Is24H ? 24 : 12)).ToString(CultureInfo.InvariantCulture);
         }

         if (e.Key == Key.Down)
         {
            // Adding the range before the modulo keeps the result non-negative, so 0 steps down to
            // 23 or 11 rather than -1.
            SelectedHour = ((selectedHour - 1 + (Is24H ? 24 : 12)) % (Is24H ? 24 : 12)).ToString(CultureInfo.InvariantCulture);
         }
      }

      [SuppressMessage("ReSharper", "UnusedParameter.Local")]
      private void MinuteTextBoxOnKeyDown(object sender, KeyEventArgs e)
      {
         // An empty minute steps from 0.
         int.TryParse(SelectedMinute, out var selectedMinute);
         if (e.Key == Key.Up)
         {
            // 59 wraps to 0.
            SelectedMinute = ((selectedMinute + 1) % 60).ToString(CultureInfo.InvariantCulture);
         }

         if (e.Key == Key.Down)
         {
            // Adding 60 first makes 0 step down to 59 rather than -1.
            SelectedMinute = ((selectedMinute - 1 + 60) % 60).ToString(CultureInfo.InvariantCulture);
         }
      }

      /// <summary>
      /// Toggle the meridiem.
      /// If the time is 12 hour, adjust time by 12 hours and adjust the binding for AM/PM
      /// </summary>
      /// <param name="sender">The meridiem toggle</param>
      /// <param name="e">Argument is unused</param>
      [SuppressMessage("ReSharper", "UnusedParameter.Local")]
      private void ToggleAmPm_OnClick(object sender, RoutedEventArgs e)
      {
         if (SelectedDateTime == null) return;

         // Reads the 00 to 23 hour from the full value rather than from SelectedHour, so the shift
         // is the same in both clock modes.
         var currentHour = int.Parse(SelectedDateTime?.ToString("HH"));

         // Flips across noon: 14 becomes 2 and 9 becomes 21.
         currentHour = currentHour > 11 ? currentHour - 12 : currentHour + 12;

         // Only SelectedDateTime and SelectedPeriod change; SelectedHour keeps its text, so the
         // hour field shows the same digits after the toggle.
         SelectedDateTime = SelectedDateTime?.Modify(hour: currentHour);
         SelectedPeriod = SelectedDateTime?.ToString("tt");
      }
   }
}
