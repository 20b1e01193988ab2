/*
 * Implements an hour/minute/second picker whose time parts live in the protected Hour, Minutes and
 * Seconds dependency properties and are mirrored into the two-way DateTime property. Changing a
 * part fires OnTimeChanged, which rebuilds DateTime from its date plus the three parts. Setting
 * DateTime runs CoerceDateTime, which writes the parts back while the isUpdating flag suppresses
 * the rebuild. The template reaches behavior through the ICommand properties created in the
 * instance constructor. Unit selection sets SelectedUnit, which recolors the three border brushes,
 * and the counting, key, text, evaluation and mouse commands adjust or validate the selected part.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;
using SELDAVEX.Common.UI.Resources;
using System.Windows.Media;
using SELDAVEX.Common.UI.Commands;

namespace SELDAVEX.Common.UI
{
    [TemplatePart(Name = "PART_Body", Type = typeof(StackPanel))]
    [TemplatePart(Name = "PART_Hour", Type = typeof(Button))]
    [TemplatePart(Name = "PART_Minutes", Type = typeof(Button))]
    [TemplatePart(Name = "PART_Seconds", Type = typeof(Button))]
    public class TimePicker : Control
    {
        public static readonly DependencyProperty SecondsBorderProperty;
        public static readonly DependencyProperty MinutesBorderProperty;
        public static readonly DependencyProperty HourBorderProperty;
        public static readonly DependencyProperty DragEnabledProperty;
        protected static readonly DependencyProperty HourProperty;
        protected static readonly DependencyProperty MinutesProperty;
        protected static readonly DependencyProperty SecondsProperty;
        public static readonly DependencyProperty ShowSecondsProperty;
        protected static readonly DependencyProperty SelectedUnitProperty;
        public static readonly DependencyProperty DateTimeProperty;
        /// <summary>
        /// True only while CoerceDateTime is writing the parts from a DateTime, so OnTimeChanged
        /// does not feed those writes back into DateTime.
        /// </summary>
        private bool isUpdating;

        public ICommand CountUp { get; private set; }
        public ICommand CountDown { get; private set; }
        public ICommand SelectUnit { get; private set; }
        public ICommand TextChanged { get; private set; }
        public ICommand KeyPressed { get; private set; }
        public ICommand Evaluate { get; private set; }
        public ICommand MouseDown { get; private set; }
        public ICommand MouseUp { get; private set; }
        
        public Brush SecondsBorder
        {
            get => (Brush) GetValue(SecondsBorderProperty);
            set => SetValue(SecondsBorderProperty, value);
        }
        
        public Brush MinutesBorder
        {
            get => (Brush) GetValue(MinutesBorderProperty);
            set => SetValue(MinutesBorderProperty, value);
        }
        
        public Brush HourBorder
        {
            get => (Brush) GetValue(HourBorderProperty);
            set => SetValue(HourBorderProperty, value);
        }
        public bool DragEnabled { get => (bool)GetValue(DragEnabledProperty); set => SetValue(DragEnabledProperty, value); }
        protected int Hour { get => (int)GetValue(HourProperty); set => SetValue(HourProperty, value); }
        protected int Minutes { get => (int)GetValue(MinutesProperty); set => SetValue(MinutesProperty, value); }
        protected int Seconds { get => (int)GetValue(SecondsProperty); set => SetValue(SecondsProperty, value); }
        public Visibility ShowSeconds { get => (Visibility)GetValue(ShowSecondsProperty); set => SetValue(ShowSecondsProperty, value); }
        protected int SelectedUnit { get => (int)GetValue(SelectedUnitProperty); set => SetValue(SelectedUnitProperty, value); }
        public DateTime DateTime { get => (DateTime)GetValue(DateTimeProperty); set => SetValue(DateTimeProperty, value); }

        /// <summary>
        /// Each command is created per instance because its handlers read this control's state. The
        /// counting commands use CanCount, which requires a selected unit; all the others are
        /// enabled exactly when the control is enabled.
        /// </summary>
        public TimePicker()
        {
            CountUp = new DelegateCommand(OnCountUp, CanCount);
            CountDown = new DelegateCommand(OnCountDown, CanCount);
            SelectUnit = new DelegateCommand(OnUnitSelected, CanSelectUnit);
            TextChanged = new DelegateCommand(OnTextChanged, CanChangeText);
            MouseDown = new DelegateCommand(OnMouseDown, CanMouseDragIt);
            MouseUp = new DelegateCommand(OnMouseUp, CanMouseDragIt);
            KeyPressed = new DelegateCommand(OnKeyPressed, CanPressKey);
            Evaluate = new DelegateCommand(OnEvaluate, CanEvaluate);
        }

        static TimePicker()
        {
            SecondsBorderProperty =
                 DependencyProperty.Register("SecondsBorder", typeof(Brush), typeof(TimePicker),
                                             new PropertyMetadata(new SolidColorBrush(SeldavexColors.Gray)));
            MinutesBorderProperty =
                 DependencyProperty.Register("MinutesBorder", typeof(Brush), typeof(TimePicker),
                                             new PropertyMetadata(new SolidColorBrush(SeldavexColors.Gray)));
            HourBorderProperty =
                 DependencyProperty.Register("HourBorder", typeof(Brush), typeof(TimePicker),
                                             new PropertyMetadata(new SolidColorBrush(SeldavexColors.Gray)));
            DragEnabledProperty =
                 DependencyProperty.Register("DragEnabled", typeof(bool), typeof(TimePicker),
                                             new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender));
            HourProperty =
                 DependencyProperty.Register("Hour", typeof(int), typeof(TimePicker),
                                             new PropertyMetadata(0, OnTimeChanged));
            MinutesProperty =
                 DependencyProperty.Register("Minutes", typeof(int), typeof(TimePicker),
                                             new PropertyMetadata(0, OnTimeChanged));
            SecondsProperty =
                 DependencyProperty.Register("Seconds", typeof(int), typeof(TimePicker),
                                             new PropertyMetadata(0, OnTimeChanged));
            ShowSecondsProperty =
                 DependencyProperty.Register("ShowSeconds", typeof(Visibility), typeof(TimePicker),
                                             new PropertyMetadata(Visibility.Visible));
            SelectedUnitProperty =
                 DependencyProperty.Register("SelectedUnit", typeof(int), typeof(TimePicker),
                                             new PropertyMetadata(0, OnSelectedUnitChanged));
            // The coercion callback returns the value unchanged; its effect is to copy the hour,
            // minute and second of every new DateTime into the part properties.
            DateTimeProperty =
                 DependencyProperty.Register("DateTime", typeof(DateTime), typeof(TimePicker),
                                             new FrameworkPropertyMetadata(default(DateTime), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, null, new CoerceValueCallback(CoerceDateTime)));
            // Makes WPF look up a style keyed by TimePicker, so the control's template comes from
            // that style rather than the base Control style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TimePicker),
                                                     new FrameworkPropertyMetadata(typeof(TimePicker)));
        }

        private bool CanEvaluate(object obj)
        {
            return IsEnabled;
        }

        /// <summary>
        /// Highlights the selected unit's border in sky blue and sets the other two to gray, where
        /// 1 is the hour, 2 the minutes and 3 the seconds. Any other value, such as 0, leaves the
        /// brushes as they were.
        /// </summary>
        private static void OnSelectedUnitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is null)
            {
                return;
            }

            var timepicker = (TimePicker)d;
            if (timepicker.SelectedUnit == 1)
            {
                timepicker.SecondsBorder = new SolidColorBrush(SeldavexColors.Gray);
                timepicker.MinutesBorder = new SolidColorBrush(SeldavexColors.Gray);
                timepicker.HourBorder = new SolidColorBrush(SeldavexColors.SkyBlue);
            }

            if (timepicker.SelectedUnit == 2)
            {
                timepicker.SecondsBorder = new SolidColorBrush(SeldavexColors.Gray);
                timepicker.MinutesBorder = new SolidColorBrush(SeldavexColors.SkyBlue);
                timepicker.HourBorder = new SolidColorBrush(SeldavexColors.Gray);
            }

            if (timepicker.SelectedUnit == 3)
            {
                timepicker.SecondsBorder = new SolidColorBrush(SeldavexColors.SkyBlue);
                timepicker.MinutesBorder = new SolidColorBrush(SeldavexColors.Gray);
                timepicker.HourBorder = new SolidColorBrush(SeldavexColors.Gray);
            }
        }

        /// <summary>
        /// Runs with the routed event's source TextBox. Text that parses as an int is left alone;
        /// anything else, for example an empty box, becomes "00" and is pushed to the bound source
        /// at once.
        /// </summary>
        private void OnEvaluate(object obj)
        {
            var box = (TextBox)((RoutedEventArgs)obj).Source;
            if (int.TryParse(box.Text, out _))
            {
                return;
            }

            box.Text = "00";

            var expression = box.GetBindingExpression(TextBox.TextProperty);
            expression?.UpdateSource();
        }

        private bool CanPressKey(object obj)
        {
            return IsEnabled;
        }

        /// <summary>
        /// The Up and Down arrow keys step the selected unit the same way the count commands do;
        /// other keys are ignored.
        /// </summary>
        private void OnKeyPressed(object obj)
        {
            var keyArgs = (KeyEventArgs)obj;
            if (keyArgs.Key == Key.Up)
            {
                OnCountUp(null);
                return;
            }

            if (keyArgs.Key == Key.Down)
            {
                OnCountDown(null);
            }
        }

        private bool CanChangeText(object obj)
        {
            return IsEnabled;
        }

        private void OnTextChanged(object obj)
        {
            var args = (TextCompositionEventArgs)obj;

            var box = (TextBox)args.Source;

            // Setting Handled rejects the typed text. Input containing anything but digits is
            // refused, and so is any input while the box holds exactly two characters. For
            // example, typing "7" into "1" is accepted, while typing "7" into "12" or "a" into "1"
            // is not.
            args.Handled = !Regex.IsMatch(args.Text, "^[0-9]+$") || box.Text.Length == 2;
        }

        private bool CanMouseDragIt(object obj)
        {
            return IsEnabled;
        }

        private void OnMouseDown(object obj)
        {
            // Hides the pointer during a drag; OnMouseUp clears the override and returns focus to
            // the control.
            Mouse.OverrideCursor = Cursors.None;
        }

        private void OnMouseUp(object obj)
        {
            Mouse.OverrideCursor = null;
            Focus();
        }

        /// <summary>
        /// Counting is possible only once a unit has been selected, since SelectedUnit 0 matches no
        /// case in OnCountUp or OnCountDown.
        /// </summary>
        private bool CanCount(object obj)
        {
            return SelectedUnit > 0;
        }

        private static void OnTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is null || e.NewValue is null)
            {
                return;
            }

            var timepicker = (TimePicker)d;

            if (timepicker.isUpdating)
            {
                return;
            }

            // DateTime.Date drops the old time of day, and the sum replaces it with the three
            // parts, so any fraction of a second is lost. At 14:05:30.250, changing Hour to 15
            // gives 15:05:30 on the same day. Setting DateTime here re-enters CoerceDateTime,
            // which writes back the same parts.
            timepicker.DateTime = timepicker.DateTime.Date + new TimeSpan(timepicker.Hour, timepicker.Minutes, timepicker.Seconds);
        }

        private static object CoerceDateTime(DependencyObject dependencyObject, object baseValue)
        {
            if (dependencyObject is null)
            {
                return baseValue;
            }

            var timepicker = (TimePicker)dependencyObject;
            var value = (DateTime)baseValue;
            // The flag brackets the three writes so each OnTimeChanged they trigger returns early.
            // Otherwise DateTime would be set again from a half-updated set of parts.
            timepicker.isUpdating = true;
            timepicker.Hour = value.Hour;
            timepicker.Minutes = value.Minute;
            timepicker.Seconds = value.Second;
            timepicker.isUpdating = false;
            return value;
        }

        /// <summary>
        /// The command parameter is the unit name: "Hour", "Minutes" and "Seconds" select 1, 2 and
        /// 3, and any other string clears the selection to 0. A non-string parameter fails the
        /// cast.
        /// </summary>
        private void OnUnitSelected(object obj)
        {
            if (obj is null)
            {
                return;
            }

            switch ((string)obj)
            {
                case "Hour":
                    SelectedUnit = 1;
                    break;
                case "Minutes":
                    SelectedUnit = 2;
                    break;
                case "Seconds":
                    SelectedUnit = 3;
                    break;
                default:
                    SelectedUnit = 0;
                    break;
            }
        }

        private bool CanSelectUnit(object obj)
        {
            return IsEnabled;
        }

        /// <summary>
        /// Decrements the selected part, wrapping 0 to the top of its range: hours go to 23, and
        /// minutes and seconds go to 59. Each change goes through OnTimeChanged and updates
        /// DateTime.
        /// </summary>
        private void OnCountDown(object obj)
        {
            switch (SelectedUnit)
            {
                case 1:
                    if (Hour == 0)
                    {
                        Hour = 23;
                        break;
                    }

                    Hour--;
                    break;
                case 2:
                    if (Minutes == 0)
                    {
                        Minutes = 59;
                        break;
                    }

                    Minutes--;
                    break;
                case 3:
                    if (Seconds == 0)
                    {
                        Seconds = 59;
                        break;
                    }

                    Seconds--;
                    break;
            }
        }

        /// <summary>
        /// Increments the selected part, wrapping past the top of its range back to 0. Hour 23
        /// becomes 0, and minute or second 59 becomes 0, without carrying into the next larger
        /// unit.
        /// </summary>
        private void OnCountUp(object obj)
        {
            switch (SelectedUnit)
            {
                case 1:
                    if (Hour == 23)
                    {
                        Hour = 0;
                        break;
                    }

                    Hour++;
                    break;
                case 2:
                    if (Minutes == 59)
                    {
                        Minutes = 0;
                        break;
                    }

                    Minutes++;
                    break;
                case 3:
                    if (Seconds == 59)
                    {
                        Seconds = 0;
                        break;
                    }

                    Seconds++;
                    break;
            }
        }
    }
}
