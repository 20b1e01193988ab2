/*
 * Callback that receives the old and new selected-items collections when that property changes.
 */
using System.Collections.ObjectModel;

namespace ZALNERO.Atlas.UI.SearchResult
{
  public interface IListViewUserControlCallBack<T>
  {
    void PropertyChangedCallbackSelectedItems(ObservableCollection<object> oldValue, ObservableCollection<object> newValue);
  }
}
