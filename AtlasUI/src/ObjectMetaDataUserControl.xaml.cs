/*
 * Code-behind for a WPF user control that shows an object's property values as labelled fields,
 * with date pickers and an image area. Dependency properties bring in data, date bounds and
 * commands from bindings. Assigning either property-value collection runs one shared callback: it
 * keeps the longest label text in a static field and stores that text's measured bold size in
 * LongProperySize. Two commands built in the constructor do the rest. One puts back the previous
 * date when a picked date falls outside DatePickerDateStart and DatePickerDateEnd. The other
 * refuses a file drag unless it is a single image file, judged by its extension.
 */
using ZALNERO.Atlas.Tools;
using SELDAVEX.Common.UI.Commands;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
# pragma warning disable 1591

namespace ZALNERO.Atlas.UI
{
	public partial class ObjectMetaDataUserControl
	{
		/// <summary>
		/// One static brush object is the default PatientDataLabelColor of every instance that does
		/// not set its own.
		/// </summary>
		private static readonly SolidColorBrush DefaultLabelBrush = new SolidColorBrush(SELDAVEX.Common.UI.Resources.SeldavexColors.White);
		#region Variables

		/// <summary>
		/// Static, so one value is shared by every instance of the control. It starts empty and
		/// only ever grows, because OnPropertyValuesChanged replaces it only with a strictly longer
		/// label.
		/// </summary>
		private static string longProperyText = string.Empty;
		#endregion
		#region Dependency Properties

		/// <summary>
		/// Holds the bold caption size measured by OnPropertyValuesChanged. It stays at a 0 by 0
		/// size until a non-null collection is assigned to either property-value property.
		/// </summary>
		public Size LongProperySize
		{
			get { return (Size)GetValue(LongProperySizeProperty); }
			set { SetValue(LongProperySizeProperty, value); }
		}

		public static readonly DependencyProperty LongProperySizeProperty =
			DependencyProperty.Register("LongProperySize", typeof(Size), typeof(ObjectMetaDataUserControl),
			new PropertyMetadata(default(Size)));

		/// <summary>
		/// The default is the shared DefaultLabelBrush declared above.
		/// </summary>
		public SolidColorBrush PatientDataLabelColor
		{
			get { return (SolidColorBrush)GetValue(PatientDataLabelColorProperty); }
			set { SetValue(PatientDataLabelColorProperty, value); }
		}

		public static readonly DependencyProperty PatientDataLabelColorProperty =
			DependencyProperty.Register("PatientDataLabelColor", typeof(SolidColorBrush), typeof(ObjectMetaDataUserControl),
			new PropertyMetadata(DefaultLabelBrush));

		/// <summary>
		/// A null start or end bound leaves that side of the range open in
		/// SelectedDateChangedCommandImplementation.
		/// </summary>
		public DateTime? DatePickerDateStart
		{
			get { return (DateTime?)GetValue(DatePickerDateStartProperty); }
			set { SetValue(DatePickerDateStartProperty, value); }
		}

		public static readonly DependencyProperty DatePickerDateStartProperty =
			DependencyProperty.Register("DatePickerDateStart", typeof(DateTime?), typeof(ObjectMetaDataUserControl),
			new PropertyMetadata(null));

		public DateTime? DatePickerDateEnd
		{
			get { return (DateTime?)GetValue(DatePickerDateEndProperty); }
			set { SetValue(DatePickerDateEndProperty, value); }
		}

		public static readonly DependencyProperty DatePickerDateEndProperty =
			DependencyProperty.Register("DatePickerDateEnd", typeof(DateTime?), typeof(ObjectMetaDataUserControl),
			new PropertyMetadata(null));

		public DateTime DatePickerExpectedBirtDateEnd
		{
			get { return (DateTime)GetValue(DatePickerExpectedBirtDateEndProperty); }
			set { SetValue(DatePickerExpectedBirtDateEndProperty, value); }
		}

		public static readonly DependencyProperty DatePickerExpectedBirtDateEndProperty =
			DependencyProperty.Register("DatePickerExpectedBirtDateEnd", typeof(DateTime), typeof(ObjectMetaDataUserControl),
			new PropertyMetadata(default(DateTime)));

		public DateTime DatePickerExpectedBirtDateStart
		{
			get { return (DateTime)GetValue(DatePickerExpectedBirtDateStartProperty); }
			set { SetValue(DatePickerExpectedBirtDateStartProperty, value); }
		}

		public static readonly DependencyProperty DatePickerExpectedBirtDateStartProperty =
			DependencyProperty.Register("DatePickerExpectedBirtDateStart", typeof(DateTime), typeof(ObjectMetaDataUserControl),
			new PropertyMetadata(default(DateTime)));

		public bool IsEditable
		{
			get { return (bool)GetValue(IsEditableProperty); }
			set { SetValue(IsEditableProperty, value); }
		}
		public static readonly DependencyProperty IsEditableProperty =
			DependencyProperty.Register("IsEditable", typeof(bool), typeof(ObjectMetaDataUserControl),
			new PropertyMetadata(false));

		public bool RequiredPatientPropertiesSet
		{
			get { return (bool)GetValue(RequiredPatientPropertiesSetProperty); }
			set { SetValue(RequiredPatientPropertiesSetProperty, value); }
		}

		/// <summary>
		/// Bindings to this property are two-way unless the binding states another mode.
		/// </summary>
		public static readonly DependencyProperty RequiredPatientPropertiesSetProperty =
			DependencyProperty.Register("RequiredPatientPropertiesSet", typeof(bool), typeof(ObjectMetaDataUserControl),
			new FrameworkPropertyMetadata(false)
			{
				BindsTwoWayByDefault = true
			});

		public ObservableCollection<PropertyValue> PrimaryPropertyValues
		{
			get { return (ObservableCollection<PropertyValue>)GetValue(PrimaryPropertyValuesProperty); }
			set { SetValue(PrimaryPropertyValuesProperty, value); }
		}

		/// <summary>
		/// Both collections share OnPropertyValuesChanged. Only replacing the collection triggers
		/// it; adding items to the existing collection does not.
		/// </summary>
		public static readonly DependencyProperty PrimaryPropertyValuesProperty =
			DependencyProperty.Register("PrimaryPropertyValues", typeof(ObservableCollection<PropertyValue>), typeof(ObjectMetaDataUserControl),
			new PropertyMetadata(null, OnPropertyValuesChanged));

		public ObservableCollection<PropertyValue> SecondaryPropertyValues
		{
			get { return (ObservableCollection<PropertyValue>)GetValue(SecondaryPropertyValuesProperty); }
			set { SetValue(SecondaryPropertyValuesProperty, value); }
		}

		public static readonly DependencyProperty SecondaryPropertyValuesProperty =
			DependencyProperty.Register("SecondaryPropertyValues", typeof(ObservableCollection<PropertyValue>), typeof(ObjectMetaDataUserControl),
			new PropertyMetadata(null, OnPropertyValuesChanged));

		public bool ShowBirthTime
		{
			get { return (bool)GetValue(ShowBirthTimeProperty); }
			set { SetValue(ShowBirthTimeProperty, value); }
		}

		public static readonly DependencyProperty ShowBirthTimeProperty =
			DependencyProperty.Register("ShowBirthTime", typeof(bool), typeof(ObjectMetaDataUserControl),
			new PropertyMetadata(false));

		/// <summary>
		/// Typed as a GDI+ System.Drawing.Bitmap rather than a WPF image source.
		/// </summary>
		public System.Drawing.Bitmap DefaultImage
		{
			get { return (System.Drawing.Bitmap)GetValue(DefaultImageProperty); }
			set { SetValue(DefaultImageProperty, value); }
		}

		public static readonly DependencyProperty DefaultImageProperty =
			DependencyProperty.Register("DefaultImage", typeof(System.Drawing.Bitmap), typeof(ObjectMetaDataUserControl),
			new PropertyMetadata(null));

		public ICommand ImageMouseLeftButtonDownCommand
		{
			get { return (ICommand)GetValue(ImageMouseLeftButtonDownCommandProperty); }
			set { SetValue(ImageMouseLeftButtonDownCommandProperty, value); }
		}

		public static readonly DependencyProperty ImageMouseLeftButtonDownCommandProperty =
			DependencyProperty.Register("ImageMouseLeftButtonDownCommand", typeof(ICommand), typeof(ObjectMetaDataUserControl),
			new PropertyMetadata(null));

		public ICommand ImageDropCommand
		{
			get { return (ICommand)GetValue(ImageDropCommandProperty); }
			set { SetValue(ImageDropCommandProperty, value); }
		}

		public static readonly DependencyProperty ImageDropCommandProperty =
			DependencyProperty.Register("ImageDropCommand", typeof(ICommand), typeof(ObjectMetaDataUserControl),
			new PropertyMetadata(null));

		public ICommand ImageDeleteCommand
		{
			get { return (ICommand)GetValue(ImageDeleteCommandProperty); }
			set { SetValue(ImageDeleteCommandProperty, value); }
		}

		public static readonly DependencyProperty ImageDeleteCommandProperty =
			DependencyProperty.Register("ImageDeleteCommand", typeof(ICommand), typeof(ObjectMetaDataUserControl),
			new PropertyMetadata(null));

		/// <summary>
		/// Plain get-only property, assigned once in the constructor; it is not a dependency
		/// property.
		/// </summary>
		public ICommand ImagePreviewDragOverCommand { get; }

		public ICommand SelectedDateChangedCommand { get; }

		#endregion Dependency Properties

		#region Contructor

		public ObjectMetaDataUserControl()
		{
			InitializeComponent();
			// Both commands are created after InitializeComponent and are never replaced.
			ImagePreviewDragOverCommand = new DelegateCommand(ImagePreviewDragOverCommandImplementation);
			SelectedDateChangedCommand = new DelegateCommand(SelectedDateChangedCommandImplementation);
		}

		#endregion

		#region Private Method

		/// <summary>
		/// Receives the picker's SelectionChangedEventArgs through the command parameter. Any other
		/// parameter is ignored.
		/// </summary>
		private void SelectedDateChangedCommandImplementation(object obj)
		{
			if (!(obj is SelectionChangedEventArgs selectionChangedEventArgs)) return;

			// FirstOrDefault yields null when AddedItems is empty, and the next check then
			// returns.
			var addedDateChanged = selectionChangedEventArgs.AddedItems.Cast<DateTime?>()
				.Select(addedItem => addedItem)
				.FirstOrDefault();

			if (addedDateChanged == null) return;
			// A null bound sets no limit on its side.
			if ((DatePickerDateStart == null || addedDateChanged >= DatePickerDateStart)
				&& (DatePickerDateEnd == null || addedDateChanged <= DatePickerDateEnd)) return;

			// Only a change raised by a DatePicker can be reverted; a change from any other source
			// is left as it is.
			var changedDatePicker = selectionChangedEventArgs.OriginalSource as DatePicker;

			if (changedDatePicker == null) return;

			var removedDateChanged = selectionChangedEventArgs.RemovedItems.Cast<DateTime?>()
				.Select(removedItem => removedItem)
				.FirstOrDefault();

			// The previous date is restored only if it is itself in range; a null bound compares
			// false, so it keeps no date out. A null previous date compares false on both sides and
			// is restored, which clears the picker. With a range
			// of day 10 to day 20 and a previous day 15, picking day 25 restores day 15; with a
			// previous day 30, day 25 stays.
			if (removedDateChanged < DatePickerDateStart
				|| removedDateChanged > DatePickerDateEnd) return;

			// The restored value is in range or null, so the handler raised by this assignment
			// returns early.
			changedDatePicker.SelectedDate = removedDateChanged;
		}

		/// <summary>
		/// Runs during drag-over. If it does not set Effects to None, the drag keeps whatever
		/// effect it already has.
		/// </summary>
		private void ImagePreviewDragOverCommandImplementation(object param)
		{
			if (!(param is DragEventArgs e)) return;
			if (!e.Data.GetDataPresent(DataFormats.FileDrop)) return;

			var isAllowedFormat = false;

			// A null array fails the single-file check below and is refused, like a drop of two or
			// more files.
			var files = (string[])e.Data.GetData(DataFormats.FileDrop);

			if (files?.Length == 1)
			{
				var atlasFilter = "*.jpeg;*.png;*.jpg;*.gif;*.bmp;*.tif;*.tiff";
				var filelayouts = atlasFilter.Split(';');
				var filename = files[0];

				foreach (var filter in filelayouts)
				{
					// Substring(1) turns a filter such as "*.png" into ".png", and the name is
					// lowercased first. "Photo.PNG" therefore matches, while "photo.png.txt"
					// matches none and is refused.
					if (!filename.ToLower().EndsWith(filter.Substring(1))) continue;
					isAllowedFormat = true;
					break;
				}
			}

			if (isAllowedFormat) return;

			// Handled stops later handlers from setting another effect for this drag event.
			e.Effects = DragDropEffects.None;
			e.Handled = true;
		}

		/// <summary>
		///  Returns the size necessary to
		///  display the text in a label with the bold font style.
		///  </summary>
		///
		/// <param name="visual"> - Visual element</param>
		/// <param name="label"> - Label that text will be displayed in </param>
		/// <returns> Returns the size </returns>
		private static Size MeasureCaptionSize(Visual visual, string label)
		{
			// The control is passed as the visual so the text is measured at that control's DPI
			// scale.
			var fontSize = SELDAVEX.Common.UI.Resources.FontSizes.Normal;
			// The appended "X" makes the measured width one bold character wider than the label
			// alone.
			var formatedText = new FormattedText(
				label + "X",
				System.Globalization.CultureInfo.CurrentUICulture,
				FlowDirection.LeftToRight,
				new Typeface(
					SELDAVEX.Common.UI.Resources.FontFamilies.Bold,
					FontStyles.Normal,
					FontWeights.Bold,
					FontStretches.Normal),
				fontSize,
				Brushes.Black,
				VisualTreeHelper.GetDpi(visual).PixelsPerDip);

			return new Size(formatedText.Width, formatedText.Height);
		}

		/// <summary>
		/// Callback changed event for PrimaryPropertyValuesProperty and SecondaryPropertyValuesProperty.
		/// </summary>
		private static void OnPropertyValuesChanged(DependencyObject d,
			DependencyPropertyChangedEventArgs arg)
		{
			// Check that we have obtained propertyValues collection passed by DP.
			if (!(arg.NewValue is ObservableCollection<PropertyValue> propertyValues)) return;

			//Compare to get the longest propery text.
			foreach (var propertyValue in propertyValues)
			{
				// With labels "Name" and "Date of birth", the text becomes "Date of birth". A
				// later collection whose longest label is "Sex" leaves it unchanged, because the
				// comparison needs a strictly longer label.
				if (propertyValue.LabelString.Length > longProperyText.Length)
				{
					longProperyText = propertyValue.LabelString;
				}
			}

			// Update the size necessary to display longest text with the bold font style.
			if (!(d is ObjectMetaDataUserControl current)) return;
			// Measured after the whole collection has been scanned. A null collection returns
			// earlier, so the size from any previous assignment stays.
			current.LongProperySize = MeasureCaptionSize(current, longProperyText);
		}

		#endregion Private Method
	}
}
