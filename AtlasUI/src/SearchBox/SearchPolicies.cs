/*
 * Holds process-wide search settings in static members; while Gdpr is true AutoSuggestion reads as
 * int.MaxValue, and the stored value shows again once Gdpr is cleared.
 */
namespace ZALNERO.Atlas.UI.SearchBox
{
    public static class SearchPolicies
    {
        public static bool Gdpr { get; set; }
        private static int autoSuggestion;
        public static int AutoSuggestion
        {
            get
            {
                if (Gdpr)
                    return int.MaxValue;

                return autoSuggestion;

            }
            set
            {
                autoSuggestion = value;
            }
        }

        public static readonly string GdprFieldName = "GdprPolicy";
        public static readonly string AutoSuggestionFieldName = "ASTriggerNumber";
    }
}
