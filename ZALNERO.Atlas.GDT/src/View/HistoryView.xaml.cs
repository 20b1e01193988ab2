using System;
using ZALNERO.Atlas.GDT.Model;
using ZALNERO.Atlas.MVVM;

namespace ZALNERO.Atlas.GDT.View
{
    /// <summary>
    /// Shows the registered history model. Its list of entries stays the same object, so the list
    /// is refreshed on each change.
    /// </summary>
    public partial class HistoryView
    {
        public HistoryView()
        {
            InitializeComponent();
            var historyModel = IoCBuilder.GetInstance<IHistoryModel>();
            DataContext = historyModel;
            historyModel.PropertyChanged += (sender, args) => Dispatcher.BeginInvoke(new Action(EntryList.Items.Refresh));
        }
    }
}
