/*
 * Counts the patients in the adapter's Patient set by calling Count on it each time
 * GetPatientsCount is asked, with no caching.
 */
using ZALNERO.Atlas.Adapter;
using ZALNERO.Atlas.Adapter.DataService;
using System.Linq;

namespace ZALNERO.Atlas.UI.SearchBox
{
    public class Counter
    {
        private readonly IAtlasAdapter adapter;

        public Counter(IAtlasAdapter adapter)
        {
            this.adapter = adapter;
        }

        public int GetPatientsCount()
        {
            return adapter.Entities.Patient.Count();
        }
    }
}
