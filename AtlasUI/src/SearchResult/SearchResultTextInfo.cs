using AtlasUI.Localization;
using ZALNERO.Atlas.UI.SearchBox;

namespace ZALNERO.Atlas.UI.SearchResult
{
    /// <summary>
    /// The header of a result list: how many patients or sessions the search found, and for
    /// patients out of how many there are.
    /// </summary>
    public static class SearchResultTextInfo
    {
        public static string UpdatePageInfoString<T>(int searchResultSize, string lastSearchString, Counter counter)
        {
            if (typeof(T).Name == "Session")
            {
                return searchResultSize == 0
                    ? Resources.PatientListViewModel_Info_FoundZeroSessions
                    : $"{Resources.PatientListViewModel_Info_FoundOneOrMoreSessions}: {searchResultSize}";
            }

            if (searchResultSize == 0)
            {
                return Resources.PatientListViewModel_Info_FoundZeroPatients;
            }

            var total = counter?.GetPatientsCount();
            return total == null
                ? $"{Resources.PatientListViewModel_Info_FoundOneOrMorePatients}: {searchResultSize}"
                : $"{Resources.PatientListViewModel_Info_FoundOneOrMorePatients}: {searchResultSize} / {total} {Resources.PatientListViewModel_Info_PatientCountCompleteWordPatients}";
        }
    }
}
