using System.Windows.Input;

namespace ZALNERO.Atlas.UI.SearchResult
{
    public interface IListViewUserControlViewModelBase
    {
        /// <summary>
        /// Settable, so each host list supplies its own column layout.
        /// </summary>
        ColumnConfig ColumnConfiguration { get; set; }

        /// <summary>
        /// It is very much possible, that we want to use this listviewController in other places
        /// beside in search result, e.g, we want to show a similar pane where the duplicate names are listed
        /// in those cases, we would not show the birth time which for patient_search is shown
        /// </summary>
        bool ShowBirthTime { get; set; }

        /// <summary>
        /// Sorts by the column whose header was clicked; the parameter is the click's event arguments.
        /// </summary>
        ICommand HeaderClickedCommand { get; }

        /// <summary>
        /// Loads the next page when the list is scrolled to its end.
        /// </summary>
        ICommand ScrolledToEndCommand { get; }

        /// <summary>
        /// Runs with the selected item when a row is double-clicked.
        /// </summary>
        ICommand MouseDoubleClickCommand { get; }
    }
}
