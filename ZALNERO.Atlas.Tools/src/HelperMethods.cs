using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using ZALNERO.Atlas.Interface;

namespace ZALNERO.Atlas.Tools
{
    /// <summary>
    /// Small helpers shared by the parts.
    /// </summary>
    public static class HelperMethods
    {
        /// <summary>
        /// Breaks into an attached debugger, so unexpected states are seen while debugging; does
        /// nothing otherwise.
        /// </summary>
        public static void BreakIfDebuggerIsAttached(string message = null)
        {
            if (Debugger.IsAttached)
            {
                Debug.WriteLine(message);
                Debugger.Break();
            }
        }

        public static TValue GetValueOrDefault<TKey, TValue>(IDictionary<TKey, TValue> dictionary, TKey key)
        {
            return dictionary.TryGetValue(key, out var value) ? value : default(TValue);
        }

        /// <summary>
        /// Doubles the curly braces of a text, so that it passes through string.Format unchanged;
        /// null stays null. For example, "a{1}" gives "a{{1}}".
        /// </summary>
        public static string EscapeCurlyBraces(string text)
        {
            return text?.Replace("{", "{{").Replace("}", "}}");
        }

        public static IEnumerable<T> OrEmptyIfNull<T>(this IEnumerable<T> source)
        {
            return source ?? Enumerable.Empty<T>();
        }

        /// <summary>The text without any white space.</summary>
        public static string RemoveWhitespace(this string text)
        {
            return new string(text.Where(c => !char.IsWhiteSpace(c)).ToArray());
        }

        /// <summary>
        /// Hands a user action to the analyzer, when there is one.
        /// </summary>
        public static void StopWatch(object sender, IAnalyzer analyzer, string action, string name)
        {
            analyzer?.Record(sender, action, name);
        }

        /// <summary>
        /// The countries of the specific cultures, once each, ordered by their display name.
        /// </summary>
        public static IEnumerable<RegionInfo> GetCountries()
        {
            return CultureInfo.GetCultures(CultureTypes.SpecificCultures)
                .Select(c => new RegionInfo(c.Name))
                .GroupBy(r => r.TwoLetterISORegionName)
                .Select(g => g.First())
                .OrderBy(r => r.DisplayName)
                .ToList();
        }

        /// <summary>
        /// The application's name in the culture, or in its language, or else its ApplicationName.
        /// </summary>
        public static string GetLocalizedApplicationName(IApplication application, CultureInfo culture)
        {
            var names = application.LocalizedNames;
            if (names != null && (names.TryGetValue(culture.Name, out var name) || names.TryGetValue(culture.TwoLetterISOLanguageName, out name)))
            {
                return name;
            }

            return application.ApplicationName;
        }

        /// <summary>
        /// The names of the connected applications that do not let the patient be switched, comma
        /// separated; empty when there are none or no applications are known.
        /// </summary>
        public static string ApplicationsLockingPatient(IEnumerable<IApplication> applications)
        {
            return NamesOf(applications, a => !a.AllowSwitchPatient);
        }

        /// <summary>
        /// The names of the connected applications that have unsaved data, comma separated.
        /// </summary>
        public static string ApplicationsWithUnsavedData(IEnumerable<IApplication> applications)
        {
            return NamesOf(applications, a => a.HasUnsavedData);
        }

        private static string NamesOf(IEnumerable<IApplication> applications, Func<IApplication, bool> condition)
        {
            return string.Join(", ", OrEmptyIfNull(applications).Where(a => a.IsConnected && condition(a))
                .Select(a => GetLocalizedApplicationName(a, CultureInfo.CurrentUICulture)));
        }
    }
}
