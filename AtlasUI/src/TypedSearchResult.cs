/*
 * Runs a free-text search over a queryable source of sessions or patients and returns one page of
 * matches along with the total match count. Create picks a field-name mapping and default search
 * fields for the type. It then calls CreateAndApplyQuery, which parses the text into criteria,
 * rewrites a Gender value, filters, and then applies the caller's context: its own where clause, a
 * current patient or examiner filter, and its ordering. Create counts the result and asks the
 * search policies whether the user must narrow the search; if not, it fetches the skip/take page.
 * The mapping is stored in static QueryBuilder state on every call, before any parsing happens.
 */
using System;
using System.Collections.Generic;
using System.Data.Services.Client;
using System.Diagnostics;
using System.Linq;
using ZALNERO.Atlas.Adapter;
using ZALNERO.Atlas.Interface;
using ZALNERO.Atlas.Tools.Search;
using ZALNERO.Atlas.UI.Converters;
using ZALNERO.Atlas.Adapter.DataService;
using ZALNERO.Atlas.Tools.Converters;
using ZALNERO.Atlas.UI.Properties;
using ZALNERO.Atlas.UI.SearchBox;
using ZALNERO.Atlas.UI.SearchResult;

namespace ZALNERO.Atlas.UI
{
    internal class TypedSearchResult<T>
    {
        /// <summary>
        /// Holds at most one page of matches; an empty collection also stands for "narrow down" and
        /// for failed searches.
        /// </summary>
        public IReadOnlyCollection<T> Results { get; }

        /// <summary>
        /// Total number of matches before paging, so it can be larger than Results.Count.
        /// </summary>
        public int SearchResultSize { get; }

        /// <summary>
        /// When true, Results is empty even though SearchResultSize may be non-zero, because the
        /// matches are withheld on purpose.
        /// </summary>
        public bool ShouldNarrowDownTheSearch { get; }

        /// <summary>
        /// Shared result for unsupported types and for any parse or query error, with a count of 0.
        /// </summary>
        private static readonly TypedSearchResult<T> Empty = new TypedSearchResult<T>(Enumerable.Empty<T>(), 0, false);

        /// <summary>
        /// Compares only the simple type name, so any type named Patient, in any namespace, counts
        /// as a patient search.
        /// </summary>
        private static bool PatientSearch => typeof(T).Name == "Patient";

        private TypedSearchResult(IEnumerable<T> results, int searchResultSize, bool shouldNarrowDownTheSearch = false)
        {
            this.Results = results.ToList();
            this.SearchResultSize = searchResultSize;
            this.ShouldNarrowDownTheSearch = shouldNarrowDownTheSearch;
        }

        /*
         * Create and apply search expression tree's to the queryable object (source)
         * To limit the requests to the local database/service as much as possible
         * and to assure that we're only controlling the data that we're going to display
         */

        public static TypedSearchResult<T> Create(IContext currentContext, string text, IQueryable<T> queryable, IAtlasAdapter adapter, int skip, int take)
        {
            string[] defaultSearchFields;
            // Only Session and Patient are searchable; any other T returns Empty without running
            // anything against the queryable.
            switch (typeof(T).Name)
            {
                case nameof(Session):
                    // Stored in static QueryBuilder state, so the mapping in effect is whichever
                    // one the latest Create call assigned.
                    QueryBuilder.FieldStrings = SessionFieldStrings;
                    // Passed to QueryBuilder.Where as the default field list for this type's
                    // criteria.
                    defaultSearchFields = new[]
                    {
                        "name",
                        "createdate",
                        "updatedate",
                        "PatientId",
                        "ExaminerId"
                    };
                    break;
                case nameof(Patient):
                    QueryBuilder.FieldStrings = PatientFieldStrings;
                    defaultSearchFields = new[]
                    {
                        "firstname",
                        "lastname",
                        "birthdate",
                        "Pid"
                    };
                    break;
                default:
                    return Empty;
            }

            // After a parse error this is an empty in-memory queryable, so the count below is 0
            // and an empty result comes back.
            var query = CreateAndApplyQuery(currentContext, text, queryable, adapter, defaultSearchFields);

            try
            {
                // Counts every match, not just the requested page, so the caller can show the full
                // size.
                var count = query.Count();

                // Example: GDPR policy on, patient text "smith" matching 3 rows gives an empty
                // result with count 3 and the narrow-down flag set.
                if (ShouldNarrowDownTheSearchInternal(text, count))
                {
                    return new TypedSearchResult<T>(Enumerable.Empty<T>(), count, true);
                }

                // The count and the constructor's ToList run the query here, so errors from
                // executing it land in this catch.
                return new TypedSearchResult<T>(query.Skip(skip).Take(take), count);
            }
            catch (Exception e) // Shortly: Syntax error, whatever..
            {
                // The error only goes to the console; callers get Empty and cannot tell it apart
                // from a search with no matches.
                Console.WriteLine(e.Message);
                return Empty;
            }
        }

        /// <summary>
        /// Non-patient searches never need narrowing. Under GDPR, "smith" with 1 match gives false,
        /// while empty text or 2 or more matches gives true. Otherwise only empty text with
        /// AutoSuggestion above 0 gives true, so AutoSuggestion 0 with empty text gives false.
        /// </summary>
        private static bool ShouldNarrowDownTheSearchInternal(string text, int count)
        {
            if (!PatientSearch)
            {
                return false;
            }

            var isEmptySearch = string.IsNullOrWhiteSpace(text);

            // Under GDPR we consider not narrowing down 
            // the search result an offence.
            if (SearchPolicies.Gdpr)
            {
                // More than one result or empty search
                // means that we must narrow down the search.
                return count > 1 || isEmptySearch;
            }

            // We shall only disable auto suggestion if allowed,
            // I.e. auto suggestion > 0, aka not 0.
            return SearchPolicies.AutoSuggestion > 0 && isEmptySearch;
        }

        private static IQueryable<T> CreateAndApplyQuery(IContext context, string text, IQueryable<T> query, IAtlasAdapter adapter, string[] defaultSearchFields)
        {
            QueryParser qp = new QueryParser();
            List<Criteria> criteriaList;
            try
            {
                // A parse failure gives an empty in-memory queryable instead of throwing, so
                // Create still returns a count of 0.
                criteriaList = qp.GetCriteria(text, SearchPolicies.AutoSuggestion, PatientSearch);
            }
            catch (Exception) // Shortly: Syntax error, whatever..
            {
                return new List<T>().AsQueryable();
            }

            // Finds the criterion right after the first non-value "Gender" entry; the +1 makes 0
            // mean "not found". Example: [Gender, "2"] finds Gender at 0, so i is 1 and
            // criteriaList[1] is converted.
            var i = criteriaList
                .Where(c => c.Text == "Gender" && c.IsValue == false)
                .Select(c => criteriaList.IndexOf(c) + 1)
                .FirstOrDefault();

            if (i != 0)
            {
                var genderconverter = new IntegerToSexConverter();
                // Converts the typed value back with IntegerToSexConverter; a null conversion
                // result falls back to the literal "100".
                criteriaList[i].Text = genderconverter.ConvertBack(criteriaList[i].Text, null, null, null)?.ToString() ?? "100";
            }
            // With auto suggestion on, a patient search with no criteria matches nothing instead
            // of everything, so there is nothing to filter or order by the context.
            if (PatientSearch
                && SearchPolicies.AutoSuggestion > 0 // I.e. auto suggestion is set to true
                    && !criteriaList.Any())
            {
                return Enumerable.Empty<T>().AsQueryable();
            }
            else
            {
                // Applies the user's parsed criteria to the source using this type's default
                // fields.
                query = QueryBuilder.Where(query, criteriaList, defaultSearchFields);
            }

            // Without a context there is no extra filter and no ordering, so the query is returned
            // as filtered so far.
            if (context == null)
            {
                return query;
            }

            // Builds an extra clause from the current patient or examiner. Example: a Patient
            // context with current patient Id 42 gives "PatientId = 42 ". With no current patient
            // the Id is 0.
            var whereString = "";
            if (context.DynamicContext == DynamicContext.Patient)
            {
                whereString += "PatientId = " + (adapter.CurrentPatient?.Id ?? 0) + " ";
            }

            if (context.DynamicContext == DynamicContext.Examiner)
            {
                whereString += "ExaminerId =" + (adapter.CurrentExaminer?.Id ?? 0) + " ";
            }

            try
            {
                // Replaces the user's criteria with the context clause plus the patient or
                // examiner filter; a parse failure here also empties the result.
                criteriaList = qp.GetCriteria(context.Where + whereString, SearchPolicies.AutoSuggestion, PatientSearch);
            }
            catch (Exception) // Shortly: Syntax error, whatever..
            {
                return new List<T>().AsQueryable();
            }

            // The context clause always uses the session field list as its defaults, whatever T
            // is.
            query = QueryBuilder.Where(query, criteriaList, new[] { "name", "createdate", "updatedate", "PatientId", "ExaminerId" });

            var isFirst = true;
            // The first non-empty property uses OrderBy and later ones use ThenBy; empty names are
            // skipped and do not use up the first slot. Example: ("",x), ("Name","Ascending"),
            // ("CreateDate","Descending") gives Name ascending, then CreateDate descending.
            foreach (var pair in context.OrderBy)
            {
                if (!string.IsNullOrEmpty(pair.Item1))
                {
                    query = isFirst
                        ? OrderBy(query, pair.Item1, pair.Item2)
                        : ThenBy(query, pair.Item1, pair.Item2);
                    isFirst = false;
                }
            }

            return query;
        }

        /// <summary>
        /// Any direction other than "Ascending" sorts descending. A dotted path becomes an OData
        /// $orderby option, for example "Patient.LastName" descending becomes "Patient/LastName
        /// desc". That branch casts to DataServiceQuery, so the source must be one.
        /// </summary>
        private static IQueryable<T> OrderBy(IQueryable<T> queryable, string property, string sortDirection)
        {
            if (property.Contains("."))
            {
                var p = property.Replace('.', '/') + " " + (sortDirection == "Ascending" ? "asc" : "desc");
                return ((DataServiceQuery<T>)queryable).AddQueryOption("$orderby", p);
            }

            if (sortDirection == "Ascending")
            {
                return QueryBuilder.OrderBy(queryable, property);
            }

            return QueryBuilder.OrderByDescending(queryable, property);
        }

        /// <summary>
        /// Dotted paths are not applied as secondary sorts; the debugger breaks if one is attached,
        /// and the query keeps its current order.
        /// </summary>
        private static IQueryable<T> ThenBy(IQueryable<T> queryable, string property, string sortDirection)
        {
            if (property.Contains("."))
            {
                if (Debugger.IsAttached)
                {
                    Debugger.Break();
                }

                return queryable;
            }

            return sortDirection == "Ascending" ? QueryBuilder.ThenBy(queryable, property) : QueryBuilder.ThenByDescending(queryable, property);
        }

        /// <summary>
        /// Looks up s case-insensitively in the comma-separated SessionFieldStrings setting and
        /// returns the entry at that position with the setting's own casing. Example: setting
        /// "Name,CreateDate" with s "name" gives "Name". Unknown names come back unchanged, and the
        /// setting is re-read on every call.
        /// </summary>
        private static string SessionFieldStrings(string s)
        {
            var localizedFields = Settings.Default.SessionFieldStrings.Split(',');
            var defaultFields = new List<string>(Settings.Default.SessionFieldStrings.ToLowerInvariant().Split(','));
            var index = defaultFields.IndexOf(s.ToLowerInvariant());
            if (index < 0)
            {
                return s;
            }

            return localizedFields[index];
        }

        /*
         * Only used to convert empty fieldstrings for searching in patient objects.
         * not used for tableobjects.
         */

        private static string PatientFieldStrings(string s)
        {
            // Same lookup as SessionFieldStrings but over the PatientObjectFields setting: a
            // case-insensitive match returns the setting's casing, and no match returns s as
            // given.
            var localizedFields = Settings.Default.PatientObjectFields.Split(',');
            var defaultFields = new List<string>(Settings.Default.PatientObjectFields.ToLowerInvariant().Split(','));
            if (localizedFields.Length != defaultFields.Count && Debugger.IsAttached)
            {
                Debugger.Break();
            }

            var index = defaultFields.IndexOf(s.ToLowerInvariant());
            if (index < 0)
            {
                return s;
            }

            return localizedFields[index];
        }
    }
}
