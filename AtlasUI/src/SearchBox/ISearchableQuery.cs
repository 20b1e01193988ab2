using System;
using System.Collections.Generic;
using System.ComponentModel;
using ZALNERO.Atlas.Interface;

namespace ZALNERO.Atlas.UI.SearchBox
{
    /// <summary>
    /// A delegate type for accepting queries whose results are stored as list of objects of the given type T.
    /// </summary>
    /// <typeparam name="T">Type of the objects of the list which holds the results of the query.</typeparam>
    /// <param name="sender">The object that results the event.</param>
    /// <param name="results">Enumerable list of the obtained results.</param>
    public delegate void ResultsAddedHandler<in T>(object sender, IEnumerable<T> results);

    /// <summary>
    /// Interface which contains the definition of a query result by a search key.
    /// </summary>
    /// <typeparam name="T">Type of the objects of the list which holds the results of the query.</typeparam>
    public interface ISearchableQuery<out T> : INotifyPropertyChanged
    {
        /// <summary>
        /// When the search results are recieved this event must be raised to indicate that
        /// the subscribers can act on the search results
        /// </summary>
        event ResultsAddedHandler<T> ResultsAdded;

        /// <summary>
        /// Gets or sets the on search executed.
        /// </summary>
        /// <value>The on search executed.</value>
        Action OnSearchExecuted { get; set; }

        /// <summary>
        /// Gets the search result.
        /// </summary>
        /// <value>The search result.</value>
        IEnumerable<T> SearchResult { get; }

        /// <summary>
        /// Gets the size of the search result.
        /// </summary>
        /// <value>The size of the search result.</value>
        int SearchResultSize { get; }

        /// <summary>
        /// Executes the search on the provided context
        /// </summary>
        void DoSearch(IContext context);

        /// <summary>
        /// Executes the search on the provided search string
        /// </summary>
        /// <param name="searchString">A string containing the words to look for in the order given.</param>
        void DoSearch(string searchString);

        /// <summary>
        /// Executes the same search again obtaining a new list of results.
        /// </summary>
        void ReloadSearch();

        /// <summary>
        /// Load more entries in the list according to the list paging ratio.
        /// </summary>
        void LoadMoreEntries();

        /// <summary>
        /// Gets the last search string.
        /// </summary>
        /// <value>The last search string.</value>
        string LastSearchString { get; }

        /// <summary>
        /// Gets a value indicating whether [should narrow down the search].
        /// </summary>
        /// <value><c>true</c> if [should narrow down the search]; otherwise, <c>false</c>.</value>
        bool ShouldNarrowDownTheSearch { get; }

    }
}
