/*
 * Builds the add and remove label commands around the registered settings model and offers the
 * host's applications for the view to list. The commands exist before InitializeComponent runs.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using SELDAVEX.Common.UI.Commands;
using ZALNERO.Atlas.GDT.Logic;
using ZALNERO.Atlas.GDT.Model;
using ZALNERO.Atlas.Interface;
using ZALNERO.Atlas.MVVM;

namespace ZALNERO.Atlas.GDT.View
{
    /// <summary>
    /// Edits the GDT labels of the registered settings model for the host model's applications.
    /// The add command takes "application,module,module name,label,argument", as the
    /// CommaSeparatedValuesConverter joins them.
    /// </summary>
    public partial class InstrumentSettingsView
    {
        public InstrumentSettingsView()
        {
            var settingsModel = IoCBuilder.GetInstance<IGdtSettingsModel>();
            Applications = IoCBuilder.GetInstance<IGdtHostModel>().Applications;
            AddLabelCommand = new DelegateCommand(parameter =>
            {
                var values = ((string)parameter).Split(',');
                // The first two parts must parse as Guids, or Guid.Parse throws. The rest go
                // through as module name, label and argument.
                settingsModel.AddGdtLabel(Guid.Parse(values[0]), Guid.Parse(values[1]), values[2], values[3], values[4]);
            }, parameter => (parameter as string)?.Split(',').Length == 5);
            RemoveLabelCommand = new DelegateCommand(parameter => settingsModel.RemoveGdtLabel((GdtLabel)parameter));
            InitializeComponent();
            DataContext = settingsModel;
        }

        public IEnumerable<IApplication> Applications { get; }

        public Guid EmptyModule => Guid.Empty;

        public ICommand AddLabelCommand { get; }

        public ICommand RemoveLabelCommand { get; }
    }
}
