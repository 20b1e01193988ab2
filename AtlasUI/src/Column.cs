using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using ZALNERO.Atlas.Tools;

namespace ZALNERO.Atlas.UI
{
    /// <summary>
    /// Describes a column of a data grid.
    /// </summary>
    public class Column : System.Windows.DependencyObject, INotifyPropertyChanged
    {
        private Type sourceObjectType;
        private string dataField;

        private double width;
        private string header;
        private bool isVisible;
        private bool isVisibleDownArrow;
        private bool isVisibleUpArrow;
        private bool isEnabled;
        private ColumnDataTypes columnDataType;


        /// <summary>
        /// Get type of this data attribute.
        /// </summary>
        public Type SourceObjectType
        {
            get { return sourceObjectType; }
            private set
            {
                sourceObjectType = value; OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets the type of the column data.
        /// </summary>
        public ColumnDataTypes ColumnDataType
        {
            get { return columnDataType; }
            private set
            {
                columnDataType = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Get or set Header
        /// </summary>
        public string Header
        {
            get { return header; }
            set
            {
                header = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Occurs when a property value is changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Get or set DataField.
        /// </summary>
        public string DataField
        {
            get { return dataField; }
            private set
            {
                if (Equals(value, dataField)) return;
                dataField = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Get or set Width
        /// </summary>
        public double Width
        {
            get { return width; }
            set
            {
                if (Math.Abs(value - width) < 0.01) return;
                width = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Get Default Width for columns
        /// </summary>
        public static double DefaultWidth
        {
            get { return 150; }
        }


        /// <summary>
        /// Get or set IsEnabled
        /// </summary>
        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                if (value.Equals(isEnabled))
                    return;

                isEnabled = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Get or set IsVisible.
        /// </summary>
        public bool IsVisible
        {
            get { return isVisible; }
            set
            {
                if (value.Equals(isVisible))
                    return;

                isVisible = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Get or set IsVisibleUpArrow.
        /// </summary>
        public bool IsVisibleUpArrow
        {
            get { return isVisibleUpArrow; }
            set
            {
                if (value.Equals(isVisibleUpArrow))
                    return;

                isVisibleUpArrow = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Get or set IsVisibleDownArrow.
        /// </summary>
        public bool IsVisibleDownArrow
        {
            get { return isVisibleDownArrow; }
            set
            {
                if (value.Equals(isVisibleDownArrow))
                    return;

                isVisibleDownArrow = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Constructor for this Column object (for datagrid).
        /// </summary>
        /// <param name="sourceObjectType">Type of the source object</param>
        /// <param name="dataField">The data field name.</param>
        public Column(Type sourceObjectType, string dataField)
        {
            if(sourceObjectType == null || dataField == null) return;

            SourceObjectType = sourceObjectType;

            DataField = dataField;
            ColumnDataType = UITools.GetFieldType(dataField, SourceObjectType);
            Header = UITools.PropertyNameToLabelString(dataField, sourceObjectType);
        }

        #region OnPropertyChanged

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
