using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using ZALNERO.Atlas.Tools;

namespace ZALNERO.Atlas.UI
{
	/// <summary>
	/// Unknown is the first member, so it is also the default value a Column keeps when its
	/// constructor returns early.
	/// </summary>
	public enum ColumnDataTypes
	{
		Unknown,
		Bit,
		TinyInt,
		SmallInt,
		Int,
		BigInt,
		DateTime,
		Decimal,
		Numeric,
		Smallmoney,
		Money,
		Real,
		NVarChar,
		Variant,
		Geometry,
	}

	/// <summary>
	/// Gets and caches information about a datafield
	/// </summary>
	public class Column : DependencyObject, INotifyPropertyChanged
	{
		/// <summary>
		/// The Type that this column represents in the UI
		/// </summary>
		public Type SourceObjectType
		{
			get => sourceObjectType;
			private set
			{
				sourceObjectType = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// The type of data that this column represents.
		/// </summary>
		public ColumnDataTypes ColumnDataType
		{
			get => columnDataType;
			private set
			{
				columnDataType = value;
				OnPropertyChanged();
			}
		}


		/// <summary>
		/// The string to be displayed in the UI
		/// </summary>
		public string Header
		{
			get => header;
			set
			{
				header = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// The path to the field we are interested in i.e. in a CompanyDetails in CompniesSearch it may be CompanyDetails.Name
		/// </summary>
		public string DataField
		{
			get => dataField;
			private set
			{
				// Assigning the same path raises no notification.
				if (value == dataField)
					return;
				dataField = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Width of the column
		/// </summary>
		public double Width
		{
			get => width;
			set
			{
				// Changes smaller than 0.01 are ignored, so rounding noise does not notify. For
				// example, 150.004 replacing 150 raises nothing.
				if (Math.Abs(value - width) < 0.01) return;
				width = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// The with with which the column should be initialised
		/// </summary>
		public static double DefaultWidth
		{
			get => 150.0;
		}

		/// <summary>
		/// Whether the column should be editable or not
		/// </summary>
		public bool IsEnabled
		{
			get => isEnabled;
			set
			{
				if (value.Equals(isEnabled))
					return;
				isEnabled = value;
				OnPropertyChanged();
			}
		}

		private Type sourceObjectType;
		private string dataField;
		private double width;
		private string header;
		private bool isVisible;
		/// <summary>
		/// Whether the field should be seen by the user
		/// </summary>
		public bool IsVisible
		{
			get => isVisible;
			set
			{
				if (value.Equals(isVisible))
					return;
				isVisible = value;
				OnPropertyChanged();
			}
		}

		private bool isVisibleDownArrow;
		public bool IsVisibleUpArrow
		{
			get => isVisibleUpArrow;
			set
			{
				if (value.Equals(isVisibleUpArrow))
					return;
				isVisibleUpArrow = value;
				OnPropertyChanged();
			}
		}

		private bool isVisibleUpArrow;
		private bool isEnabled;
		private ColumnDataTypes columnDataType;

		public bool IsVisibleDownArrow
		{
			get => isVisibleDownArrow;
			set
			{
				if (value.Equals(isVisibleDownArrow))
					return;
				isVisibleDownArrow = value;
				OnPropertyChanged();
			}
		}

		/// <param name="sourceObjectType">What type are we looking at</param>
		/// <param name="dataField">The member of that type that we are returning data from.</param>
		public Column(Type sourceObjectType, string dataField)
		{
			// A null type or field leaves every property at its default: null header and path,
			// Unknown data type, width 0.
			if (sourceObjectType == null || dataField == null)
				return;
			SourceObjectType = sourceObjectType;
			DataField = dataField;
			// This must follow the SourceObjectType assignment because it reads that property.
			ColumnDataType = UITools.GetFieldType(dataField, SourceObjectType);
		   
			// Header is derived from the field path, but its setter is public, so callers may
			// override it afterwards.
			Header = UITools.PropertyNameToLabelString(dataField, sourceObjectType);
		}

		public event PropertyChangedEventHandler PropertyChanged;

		[NotifyPropertyChangedInvocator]
		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
