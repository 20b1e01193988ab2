/*
 * Serves as a WPF base class for a patient list view model. Paging text, the searchable columns
 * and the inner patient list view model are stored as dependency properties, so bindings are
 * notified when any of them is replaced. The two commands are plain properties that are assigned
 * from outside the class. The selected-items callback is virtual and does nothing, so subclasses
 * override it to react.
 */
using ZALNERO.Atlas.Adapter.DataService;
using ZALNERO.Atlas.Interface;
using ZALNERO.Atlas.Tools;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using static ZALNERO.Atlas.Tools.Tools;

namespace ZALNERO.Atlas.UI.SearchResult
{
    public class PatientListViewModelBase : DependencyObject, IListViewUserControlCallBack<Patient>
    {
        #region Fields
        /// <summary>
        /// Registered with a null default, so bound text stays empty until a caller assigns a
        /// string.
        /// </summary>
        public static readonly DependencyProperty PageInfoStringProperty =
            DependencyProperty.Register("PageInfoString", typeof(string), typeof(PatientListViewModelBase), new PropertyMetadata(default(string)));
        public string PageInfoString
        {
            get
            {
                return (string)GetValue(PageInfoStringProperty);
            }
            set
            {
                SetValue(PageInfoStringProperty, value);
            }
        }

        /// <summary>
        /// The default is null, so no collection exists until one is assigned, and code that reads
        /// it must allow for null.
        /// </summary>
        public static readonly DependencyProperty SearchableFieldsSourceProperty =
           DependencyProperty.Register("SearchableFieldsSource", typeof(TruelyObservableCollection<Column>), typeof(PatientListViewModelBase), new PropertyMetadata(default(TruelyObservableCollection<Column>)));
        public TruelyObservableCollection<Column> SearchableFieldsSource
        {
            get
            {
                return (TruelyObservableCollection<Column>)GetValue(SearchableFieldsSourceProperty);
            }
            set
            {
                SetValue(SearchableFieldsSourceProperty, value);
            }
        }

        /// <summary>
        /// Stored through GetValue and SetValue, so replacing the whole inner view model refreshes
        /// bindings that point at it.
        /// </summary>
        public static readonly DependencyProperty ListViewViewModelProperty =
           DependencyProperty.Register("ListViewViewModel", typeof(ListViewUserControlViewModel<Patient>), typeof(PatientListViewModelBase), new PropertyMetadata(default(ListViewUserControlViewModel<Patient>)));
        public ListViewUserControlViewModel<Patient> ListViewViewModel
        {
            get
            {
                return (ListViewUserControlViewModel<Patient>)GetValue(ListViewViewModelProperty);
            }
            set
            {
                SetValue(ListViewViewModelProperty, value);
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// This is a plain auto-property, not a dependency property, so assigning a new command
        /// after a binding has read it raises no change notification.
        /// </summary>
        public ICommand SearchRequestCommand { set; get; }

        public ICommand AddPatientShortCutCommand { set; get; }
        #endregion
        #region Callbacks
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        public virtual void PropertyChangedCallbackSelectedItems(ObservableCollection<object> oldValue, ObservableCollection<object> newValue) { }
        #endregion Callbacks

        #region Constructors
        /// <summary>
        /// Does nothing, so every dependency property keeps its registered null default until
        /// assigned.
        /// </summary>
        public PatientListViewModelBase()
        {

        }

        #endregion
    }//End of class
}//End of namespace
