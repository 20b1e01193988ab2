using System.Collections.Generic;
using ZALNERO.Atlas.UI.Properties;

namespace ZALNERO.Atlas.UI
{
    /// <summary>
    /// The names the practice gives the patient's category fields, by position; until they are
    /// set, the default names.
    /// </summary>
    public sealed class UserDefinedFieldsSingleton
    {
        public static UserDefinedFieldsSingleton Instance { get; } = new UserDefinedFieldsSingleton();

        private UserDefinedFieldsSingleton()
        {
            UserDefinedList = (Settings.Default.CategoryDefaultFields ?? string.Empty).Split(',');
        }

        public IList<string> UserDefinedList { get; set; }
    }
}
