/*
 * Code-behind that turns list view events into commands on a view model. ViewModel is typed as
 * object and cast to IListViewUserControlViewModelBase at each event. If it is unset or of another
 * type, the events do nothing. Width and selection mode are exposed as dependency properties with
 * defaults of 0 and Single.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZALNERO.Atlas.UI.SearchResult
{
    /// <summary>
    /// Interaction logic for ListViewUserControl.xaml
    /// </summary>

    public partial class ListViewUserControl : UserControl
    {
        /// <summary>
        /// Defaults to null, so the handlers below do nothing until a matching view model is set.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register("ViewModel", typeof(object), typeof(ListViewUserControl),
                new PropertyMetadata(null));

        public object ViewModel
        {
            get => GetValue(ViewModelProperty);
            set => SetValue(ViewModelProperty, value);
        }

        public static readonly DependencyProperty ListViewWidthProperty =
            DependencyProperty.Register("ListViewWidth", typeof(double), typeof(ListViewUserControl),
                new PropertyMetadata(0d));

        public double ListViewWidth
        {
            get => (double)GetValue(ListViewWidthProperty);
            set => SetValue(ListViewWidthProperty, value);
        }


        public static readonly DependencyProperty ListSelectionModeProperty =
    DependencyProperty.Register("ListSelectionMode", typeof(SelectionMode), typeof(ListViewUserControl),
        new PropertyMetadata(SelectionMode.Single));


        public SelectionMode ListSelectionMode
        {
            get => (SelectionMode)GetValue(ListSelectionModeProperty);
            set => SetValue(ListSelectionModeProperty, value);
        }




        public ListViewUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Passes the routed event arguments as the command parameter and executes without a
        /// CanExecute check, unlike the double-click handler.
        /// </summary>
        private void ListViewOnHeaderClick(object sender, RoutedEventArgs e)
        {
            (ViewModel as IListViewUserControlViewModelBase)?.HeaderClickedCommand.Execute(e);
        }

        private void ListViewItemOnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var command = (ViewModel as IListViewUserControlViewModelBase)?.MouseDoubleClickCommand;
            // Comparing with true treats a missing view model or command as false. The parameter
            // is the list's current selection, not the clicked item, and it is null when nothing
            // is selected.
            if (command?.CanExecute(listView.SelectedItem) == true)
            {
                command.Execute(listView.SelectedItem);
            }
        }

        /// <summary>
        /// Scrolling down to the end of the list asks the view model for the next page.
        /// </summary>
        private void ListViewOnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Only downward scrolling counts. For example, with extent 500, viewport 100 and
            // offset 400, 400 + 100 ≥ 500 fires the command, and each further downward change at
            // the bottom fires it again.
            if (e.VerticalChange > 0 && e.VerticalOffset + e.ViewportHeight >= e.ExtentHeight)
            {
                (ViewModel as IListViewUserControlViewModelBase)?.ScrolledToEndCommand.Execute(null);
            }
        }
    }
}
