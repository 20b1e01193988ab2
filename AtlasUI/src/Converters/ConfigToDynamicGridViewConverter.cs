/*
 * Builds the column layout for a list view from a column configuration held by its view model. Two
 * views are built on every call: a combined view with one fixed-width column whose cells use a
 * shared template, and a grid view with one column per configured entry. The view mode in the
 * configuration picks which one is returned. The grid view stays linked to the configuration:
 * column widths are bound two-way to the entries, and reordering the columns by drag moves the
 * entries to match.
 */
namespace ZALNERO.Atlas.UI.Converters
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Media.Imaging;

    using AtlasUI.Localization;

    using SELDAVEX.Common.UI.Converters;

    using global::ZALNERO.Atlas.Tools.Converters;
    using global::ZALNERO.Atlas.UI.SearchResult;

    /// <summary>
    ///     The config to dynamic grid view converter.
    /// </summary>
    [ValueConversion(typeof(object), typeof(GridView))]
    public class ConfigToDynamicGridViewConverter : global::System.Windows.Data.IMultiValueConverter
    {
        /// <summary>
        ///     The resource dictionary.
        /// </summary>
        private static readonly ResourceDictionary resourceDictionary;

        /// <summary>
        ///     The data template resource dictionary.
        /// </summary>
        private static readonly ResourceDictionary dataTemplateResourceDictionary;

        /// <summary>
        ///     Initializes static members of the <see cref="ConfigToDynamicGridViewConverter" /> class.
        /// </summary>
        static ConfigToDynamicGridViewConverter()
        {
            // The static constructor runs once, on the first use of the class, so both
            // dictionaries are loaded once and shared by every conversion.
            resourceDictionary = new ResourceDictionary();
            dataTemplateResourceDictionary = new ResourceDictionary();
            resourceDictionary.Source = new Uri("/AtlasUI;component/Icons.xaml", UriKind.RelativeOrAbsolute);
            dataTemplateResourceDictionary.Source = new Uri("/AtlasUI;component/DataTemplates.xaml", UriKind.RelativeOrAbsolute);
        }

        /// <summary>
        /// The convert.
        /// </summary>
        /// <param name="values">
        /// The values.
        /// </param>
        /// <param name="targetType">
        /// The target type.
        /// </param>
        /// <param name="parameter">
        /// The parameter.
        /// </param>
        /// <param name="culture">
        /// The culture.
        /// </param>
        /// <returns>
        /// The grid view.
        /// </returns>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only values[0] (the view model) and values[2] (the available width) are read. A
            // width that is missing, not a double, or zero gives 0 and stops here, so nothing is
            // built before layout has measured the control.
            var width = (values[2] as double?) ?? 0;

            if (width < double.Epsilon)
            {
                return Binding.DoNothing;
            }

            var information = values[0] as IListViewUserControlViewModelBase;
            if (information == null)
            {
                return Binding.DoNothing;
            }

            var columnConfiguration = information.ColumnConfiguration;
            if (columnConfiguration == null)
            {
                return Binding.DoNothing;
            }

            var viewMode = columnConfiguration.ViewMode;

            var config = columnConfiguration.Columns;
            if (config == null)
            {
                return Binding.DoNothing;
            }

            var headerColumn = new GridViewColumnFixedWidth { Header = new GridViewColumnHeader { Content = Resources.UITools_InfoHeader_CombinedView, HorizontalAlignment = HorizontalAlignment.Stretch } };
            var combinedView = new GridView();

            // The single column fills the width minus a 12 unit margin and the vertical scroll
            // bar. For example, a width of 500 with a 17 unit scroll bar gives 471. Any width at
            // or below that allowance gives 0 rather than a negative width.
            headerColumn.FixedWidth = width > 12 + SystemParameters.VerticalScrollBarWidth ? width - (12 + SystemParameters.VerticalScrollBarWidth) : 0;
            headerColumn.CellTemplate = this.ConstructDataTemplate();

            combinedView.Columns.Add(headerColumn);

            var gridView = new GridView();

            foreach (var column in config)
            {
                // The cell binding path is the entry's DataField, and the width binding's source
                // is the entry itself, so dragging a header edge writes the new width back into
                // the configuration.
                var displayMemberBinding = new Binding(column.DataField);
                var widthBinding = new Binding("Width") { Source = column, Mode = BindingMode.TwoWay };

                var gridViewColumnHeader = new GridViewColumnHeader
                {
                    ContentTemplate = ColumnHeaderTemplate(),
                    DataContext = column,
                    ToolTip = string.Format(Resources.ConfigToDynamicGridViewConverter_InfoFormatToolTip_SortBy, column.Header)
                };
                var gvc = new GridViewColumn { DisplayMemberBinding = displayMemberBinding, Header = gridViewColumnHeader };

                // The three date fields are formatted by a shared converter. BirthDate switches to
                // the "ShortDate" form when the view model turns birth time off.
                if (column.DataField == "BirthDate" || column.DataField == "CreateDate" || column.DataField == "UpdateDate")
                {
                   displayMemberBinding.Converter = new DateTimeStringToStringConverter();
                   if (column.DataField == "BirthDate" && information.ShowBirthTime == false)
                   {
                       displayMemberBinding.ConverterParameter = "ShortDate";
                   }
                }

                if (column.DataField == "Gender")
                {
                    displayMemberBinding.Converter = new IntegerToSexConverter();
                }

                if (column.DataField == "CountryId")
                {
                    displayMemberBinding.Converter = new LcidToRegionInfoConverter();
                    displayMemberBinding.ConverterParameter = "DisplayName";
                }

                // Picture columns show a 30 by 30 image in a template. The same binding, now
                // carrying the image converter, becomes the Image source.
                if (column.DataField == "Files")
                {
                    displayMemberBinding.Converter = new ImageStreamConverter();

                    var imageTemplate = new DataTemplate
                    {
                        DataType = typeof(BitmapImage)
                    };
                    var imageFactory = new FrameworkElementFactory(typeof(Image));
                    imageFactory.SetBinding(Image.SourceProperty, displayMemberBinding);
                    imageFactory.SetValue(Image.WidthProperty, 30.0D);
                    imageFactory.SetValue(Image.HeightProperty, 30.0D);
                    imageTemplate.VisualTree = imageFactory;

                    // DisplayMemberBinding is cleared because a GridViewColumn ignores
                    // CellTemplate while DisplayMemberBinding is set.
                    gvc.DisplayMemberBinding = null;
                    gvc.Width = 40;
                    gvc.CellTemplate = imageTemplate;
                }

                // This binding is set after the Files branch, so a bound Width replaces the local
                // value given there.
                BindingOperations.SetBinding(gvc, GridViewColumn.WidthProperty, widthBinding);

                // Double-clicking a header copies the rendered width into the entry. Through the
                // two-way binding, this fixes the column at the size it currently shows.
                gridViewColumnHeader.MouseDoubleClick += (c, d) => { column.Width = gvc.ActualWidth; };

                ((INotifyPropertyChanged)gvc).PropertyChanged += (sender, e) =>
                {
                    var gridViewColumn = sender as GridViewColumn;
                    var columnHeader = gridViewColumn?.Header as GridViewColumnHeader;
                    if (columnHeader == null)
                    {
                        return;
                    }

                    if (e.PropertyName != "ActualWidth")
                    {
                        return;
                    }

                    // The header's DataContext is the entry it was built for, so this finds that
                    // entry again in the configuration.
                    var model = config.Where(x => x.Equals(columnHeader.DataContext)).FirstOrDefault();
                    if (model == null)
                    {
                        return;
                    }

                    // Visibility follows the entry's stored Width, not ActualWidth. A column
                    // dragged to 0 is marked hidden, and any width of 0.01 or more marks it
                    // visible again.
                    model.IsVisible = !(model.Width < 0.01);
                };

                gridView.Columns.Add(gvc);
            }

            // Only Move actions matter. Moving the entry from the old index to the new index keeps
            // the configuration in the same order as the columns on screen. A reorder also forces
            // the saved view mode to GridView.
            gridView.Columns.CollectionChanged += (sender, args) =>
                {
                    if (args.Action != global::System.Collections.Specialized.NotifyCollectionChangedAction.Move)
                    {
                        return;
                    }

                    config.Move(args.OldStartingIndex, args.NewStartingIndex);
                    columnConfiguration.ViewMode = ViewMode.GridView;
                };

            return viewMode.Equals(ViewMode.CombinedView) ? combinedView : gridView;
        }

        /// <summary>
        /// The convert back.
        /// </summary>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <param name="targetTypes">
        /// The target Types.
        /// </param>
        /// <param name="parameter">
        /// The parameter.
        /// </param>
        /// <param name="culture">
        /// The culture.
        /// </param>
        /// <returns>
        /// The <see cref="object"/>.
        /// </returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // The multi-value back conversion gives null, so no values flow back to the sources.
            return null;
        }

        /// <summary>
        /// The convert back.
        /// </summary>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <param name="targetType">
        /// The target type.
        /// </param>
        /// <param name="parameter">
        /// The parameter.
        /// </param>
        /// <param name="culture">
        /// The culture.
        /// </param>
        /// <returns>
        /// The <see cref="object"/>.
        /// </returns>
        /// <exception cref="NotSupportedException">
        /// </exception>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The construct data template.
        /// </summary>
        /// <returns>
        /// The <see cref="DataTemplate"/>.
        /// </returns>
        private DataTemplate ConstructDataTemplate()
        {
            // The lookup by key gives null if the key is missing or the resource is not a
            // DataTemplate.
            return dataTemplateResourceDictionary["GridViewCombinedViewTemplate"] as DataTemplate;
        }

        /// <summary>
        /// The column header template.
        /// </summary>
        /// <returns>
        /// The <see cref="DataTemplate"/>.
        /// </returns>
        private static DataTemplate ColumnHeaderTemplate()
        {
            return dataTemplateResourceDictionary["ColumnHeaderTemplate"] as DataTemplate;
        }
    }
}
