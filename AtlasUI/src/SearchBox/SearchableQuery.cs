/*
 * Runs paged searches over a subclass-supplied queryable and exposes the accumulated results for
 * binding. Every public entry point ends in SearchLogic, which either rebuilds the list (explicit
 * reload, or a new context id or search string) or appends the next page to the results already
 * held. A rebuild raises PropertyChanged and may put the adapter's current patient at the front;
 * an append raises ResultsAdded with only the new page. ReloadSearch and LoadMoreEntries refresh
 * the adapter's entities first and search inside the refresh callback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Services.Client;
using System.Linq;
using System.Runtime.CompilerServices;
using ZALNERO.Atlas.Adapter;
using ZALNERO.Atlas.Adapter.DataService;
using ZALNERO.Atlas.Interface;
using ZALNERO.Atlas.Tools;
using ZALNERO.Atlas.Tools.Search;
using ZALNERO.Atlas.UI.Properties;

namespace ZALNERO.Atlas.UI.SearchBox
{
	public abstract class SearchableQuery<T> : ISearchableQuery<T>, INotifyPropertyChanged
	{
		private IAtlasAdapter adapter;

		private readonly IAdapterModel adapterModel;

		private IEnumerable<T> searchResult;

		private readonly TakeCounter takeCounter;

		private readonly SearchCounter searchCounter;

		private bool selectedPatientAddedToSearchResults;

		public Action OnSearchExecuted { get; set; }

		/// <summary>
		/// When built from an adapter model, the adapter is read from it on first use and then
		/// cached.
		/// </summary>
		protected IAtlasAdapter Adapter => adapter ?? (adapter = adapterModel.Adapter);

		public string LastSearchString { get; set; }

		private IContext SearchContext { get; set; }

		public IEnumerable<T> SearchResult
		{
			get
			{
				return searchResult;
			}
			private set
			{
				searchResult = value;
				OnPropertyChanged("SearchResult");
			}
		}

		public int SearchResultSize { get; private set; }

		public bool ShouldNarrowDownTheSearch { get; private set; }

		protected abstract IQueryable<T> Queryable { get; }

		public event ResultsAddedHandler<T> ResultsAdded;

		protected SearchableQuery(IAtlasAdapter adapter)
			: this()
		{
			this.adapter = adapter;
		}

		protected SearchableQuery(IAdapterModel adapterModel)
			: this()
		{
			this.adapterModel = adapterModel;
		}

		private SearchableQuery()
		{
			takeCounter = new TakeCounter(TimeSpan.FromSeconds(Settings.Default.SearchLatency));
			searchCounter = new SearchCounter();
		}

		public void DoSearch(string searchString)
		{
			DoSearch(SearchContext, searchString);
		}

		public void DoSearch(IContext context)
		{
			DoSearch(context, LastSearchString);
		}

		private void DoSearch(IContext context, string searchString)
		{
			// Both ids being null counts as the same context, so repeating the last string in the
			// last context gives doReload false and appends another page.
			bool doReload = context?.Id != SearchContext?.Id || searchString != LastSearchString;
			SearchLogic(context, searchString, doReload);
		}

		public void RemoveSelectedPatientFromSearchResults()
		{
			if (!selectedPatientAddedToSearchResults)
			{
				return;
			}
			// Index 0 is where MakeSelectedPatientVisibleInSearchResults inserted the patient.
			if (SearchResult is List<Patient> list)
			{
				list.RemoveAt(0);
				OnPropertyChanged("SearchResult");
				selectedPatientAddedToSearchResults = false;
			}
		}

		public void ReloadSearch()
		{
			Adapter.Entities.Refresh(delegate
			{
				// OverwriteChanges makes the refreshed entities replace local values before the
				// search runs.
				SearchLogic(SearchContext, LastSearchString, doReload: true);
			}, MergeOption.OverwriteChanges);
		}

		public void LoadMoreEntries()
		{
			Adapter.Entities.Refresh(delegate
			{
				SearchLogic(SearchContext, LastSearchString, doReload: false);
			}, MergeOption.OverwriteChanges);
		}

		private void MakeSelectedPatientVisibleInSearchResults(IEnumerable<T> list)
		{
			selectedPatientAddedToSearchResults = false;
			if (typeof(T) != typeof(Patient))
			{
				return;
			}
			if (list is List<Patient> patients)
			{
				Patient currentPatient = Adapter.CurrentPatient;
				if (currentPatient != null && !patients.Contains(currentPatient))
				{
					patients.Insert(0, currentPatient);
					selectedPatientAddedToSearchResults = true;
				}
			}
		}

		private void SearchLogic(IContext context, string searchString, bool doReload)
		{
			// A context aimed at another object type is ignored, and the search state stays as it
			// was.
			if (Queryable == null || (context != null && context.QueryObjectType != typeof(T)))
			{
				return;
			}
			searchCounter.Add();
			// On append the current results are copied, so the comparison below can still see the
			// old list.
			List<T> list = (doReload ? new List<T>() : HelperMethods.OrEmptyIfNull(searchResult).ToList());
			// The number of results already held becomes the skip offset for the next page; the
			// selected patient inserted at the top is no result of the search.
			int count = list.Count - (!doReload && selectedPatientAddedToSearchResults ? 1 : 0);
			int takeCount = takeCounter.GetTakeCount();
			TypedSearchResult<T> typedSearchResult = TypedSearchResult<T>.Create(context, searchString, Queryable, Adapter, count, takeCount);
			list.AddRange(typedSearchResult.Results);
			SearchContext = context;
			LastSearchString = searchString;
			// An appended page that adds nothing leaves the list equal to the old one, so no state
			// changes unless the old results were empty.
			if (doReload || !list.SequenceEqual(HelperMethods.OrEmptyIfNull(SearchResult)) || !HelperMethods.OrEmptyIfNull(SearchResult).Any())
			{
				SearchResultSize = typedSearchResult.SearchResultSize;
				ShouldNarrowDownTheSearch = typedSearchResult.ShouldNarrowDownTheSearch;
				// Setting the field directly means an append raises no PropertyChanged; listeners
				// get the new items through ResultsAdded instead.
				searchResult = list;
				if (doReload)
				{
					// The patient is inserted before the property is set, so the change
					// notification already includes it.
					MakeSelectedPatientVisibleInSearchResults(list);
					SearchResult = list;
				}
				else
				{
					this.ResultsAdded?.Invoke(this, typedSearchResult.Results);
				}
			}
			searchCounter.Remove();
			OnSearchExecuted?.Invoke();
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
