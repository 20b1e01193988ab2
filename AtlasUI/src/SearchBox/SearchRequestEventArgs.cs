using System;

namespace ZALNERO.Atlas.UI.SearchBox
{
    /// <summary>
    /// The text of a search that the search box asks for.
    /// </summary>
    public class SearchRequestEventArgs : EventArgs
    {
        public SearchRequestEventArgs(string searchText)
        {
            SearchText = searchText;
        }

        public string SearchText { get; }
    }
}
