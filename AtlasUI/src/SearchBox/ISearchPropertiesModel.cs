/*
 * Change-notifying model that exposes the patient columns searches can use.
 */
using System.ComponentModel;
using ZALNERO.Atlas.Tools;

namespace ZALNERO.Atlas.UI.SearchBox
{
    public interface ISearchPropertiesModel : INotifyPropertyChanged
    {
        TruelyObservableCollection<Column> SearchableFieldsOnPatient { get; }
        
    }
}
