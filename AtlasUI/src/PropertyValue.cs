/*
 * Wraps one reflected property of a source object as an editable, bindable value with error and
 * warning text. Value reads and writes the property through reflection and then reports the edit
 * and revalidates through the optional IObjectMetaDataEdited. ConvertObjectToPropertyValues turns
 * comma-separated name lists into flags, builds one PropertyValue per public property, orders
 * them, validates them and filters them into the collection the control displays. Category
 * properties also share a list of user-defined entries, from which DeleteCategoryCommand removes
 * items after the user confirms. TrimStringProperties writes trimmed strings back through Value,
 * so the usual edit steps run again.
 */
using ZALNERO.Atlas.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows;
using System.Linq;
using ZALNERO.Atlas.Adapter;
using SELDAVEX.Common.UI.Commands;
using System.Windows.Input;
using AtlasUI.Localization;
using SELDAVEX.Common.UI;

namespace ZALNERO.Atlas.UI
{
	/// <summary>
	/// Its parameters match the triple that the Value setter passes to DataEditedInvoke.
	/// </summary>
	public delegate void PropertyValueChangedHandler(PropertyValue value, string propertyName, Object newValue);

	public class PropertyValue : PropertyValueBase, IDataErrorInfo
	{
		#region Internal Members For Testability

		/// <summary>
		/// Null when the constructor receives no logic. Every use goes through ?., so editing then
		/// only sets IsModified and raises PropertyChanged.
		/// </summary>
		private readonly IObjectMetaDataEdited editedLogic;

		#endregion Internal Members For Testability

		public ICommand DeleteCategoryCommand { get; set; }

		#region Variables

		/// <summary>
		/// Every PropertyValue built by one conversion points at the same source object, so writing
		/// through any of them changes that shared object.
		/// </summary>
		public readonly Object baseObject;

		/// <summary>
		///  Property value control's info.
		///  </summary>
		private readonly System.Reflection.PropertyInfo propertyInfo;

		// Only valid for enums.
		private string propertyTypeString;

		#endregion Variables

		#region Properties

		/// <summary>
		/// Set to true by the Value setter and by category deletion; nothing in this file sets it
		/// back to false. TrimStringProperties uses it to pick its targets.
		/// </summary>
		public bool IsModified { get; set; }

		/// <summary>
		/// Enable to set the initial focus on the control.
		/// </summary>
		public bool RequestFocus { get; set; }

		/// <summary>
		/// Provide the type of the object value.
		///  </summary>
		public Type PropertyType
		{
			get { return propertyInfo.PropertyType; }
		}

		/// <summary>
		/// Provide the type of the object value, only valid when type is enum.
		///  </summary>
		public string PropertyTypeString
		{
			// Falls back to the full type name when nothing has been assigned, such as
			// "System.String".
			get { return propertyTypeString ?? propertyInfo.PropertyType.ToString(); }
			set { propertyTypeString = value; }
		}

		/// <summary>
		/// Provide the max string length of the object value.
		///  </summary>
		public int? MaxLength { get; private set; }

		/// <summary>
		/// Provide the value of the property
		/// </summary>
		public Object Value
		{
			get
			{
				return propertyInfo.GetValue(baseObject, null);
			}
			set
			{
				// A boxed int? reports int from GetType, so an int value for an int? property
				// misses this branch and takes the int branch below.
				if (value == null || value.GetType() == propertyInfo.PropertyType)
				{
					propertyInfo.SetValue(baseObject, value, null);
				}
				else if (propertyInfo.PropertyType == typeof(int) || propertyInfo.PropertyType == typeof(int?))
				{
					if (value is int intValue)
					{
						propertyInfo.SetValue(baseObject, intValue, null);
					}
					else if (int.TryParse(value as string, out var val))
					{
						propertyInfo.SetValue(baseObject, val, null);
					}
				}
				else
				{
					// Left to PropertyInfo.SetValue, which accepts values assignable to the
					// property type and throws ArgumentException otherwise.
					propertyInfo.SetValue(baseObject, value, null);
				}

				IsModified = true;

				editedLogic?.DataEditedInvoke(this, Name, value);

				OnPropertyChanged("Value");

				// Validation runs after listeners have been told about the change, so Error can
				// change after the UI has read the new Value.
				editedLogic?.Validate?.Invoke(this);
			}
		}

		/// <summary>
		///  Provide the country region information.
		///  </summary>
		public IEnumerable<System.Globalization.RegionInfo> Countries
		{
			// Computed again on every read.
			get { return HelperMethods.GetCountries(); }
		}

		public int SelectedCountryIndex
		{
			get { return (int)GetValue(SelectedCountryIndexProperty); }
			set { SetValue(SelectedCountryIndexProperty, value); }
		}

		public static readonly DependencyProperty SelectedCountryIndexProperty =
			DependencyProperty.Register("SelectedCountryIndex", typeof(int),
			typeof(PropertyValue), new PropertyMetadata(0));

		/// <summary>
		/// UpdateValidation fails only on true; null and false both pass.
		/// </summary>
		public bool? IsRequiredIndication
		{
			get { return (bool?)GetValue(IsRequiredIndicationProperty); }
			set { SetValue(IsRequiredIndicationProperty, value); }
		}

		public static readonly DependencyProperty IsRequiredIndicationProperty =
			DependencyProperty.Register("IsRequiredIndication", typeof(bool?),
			typeof(PropertyValue), new PropertyMetadata(null));

		public ObservableCollection<String> UserDefinedCategoryFieldList { get; set; }

		#endregion Properties

		#region Constructor

		/// <summary>
		/// baseObject must not be null, because the base call reads its type before the body runs.
		/// </summary>
		public PropertyValue(System.Reflection.PropertyInfo propertyInfo,
			Object baseObject, bool isEditable, bool isPrimary, bool isHidden, bool isRequired,
			int? maxLength, IObjectMetaDataEdited editedLogic,
			ObservableCollection<ObservableCollection<String>> userDefinedList) :
			base(baseObject.GetType(), propertyInfo.Name)
		{
			this.propertyInfo = propertyInfo;
			this.baseObject = baseObject;

			IsEditable = isEditable;

			IsReadOnly = !isEditable;
			IsPrimary = isPrimary;
			IsHidden = isHidden;
			IsRequired = isRequired;
			RequestFocus = false;

			if (editedLogic != null)
			{
				this.editedLogic = editedLogic;
				// MaxLength is stored only when logic is supplied. Without logic it stays null
				// even if maxLength has a value.
				MaxLength = maxLength;
				// Validation runs here before the category list and DeleteCategoryCommand are
				// assigned.
				editedLogic.Validate?.Invoke(this);
			}

			if (userDefinedList != null && userDefinedList.Count != 0)
			{
				UpdateCategoriesList(userDefinedList);
			}

			DeleteCategoryCommand = new DelegateCommand(OnDeleteCategoryCommand);
		}

		/// <summary>
		/// Removes every entry equal to obj.ToString(), so obj must not be null and the category
		/// list must have been assigned.
		/// </summary>
		void OnDeleteCategoryCommand(object obj)
		{
			var result = MessageDialog.Show(Resources.PropertyValue_Info_DeleteCategoryQuestion,
				Resources.PropertyValue_InfoHeader_DeleteCategory,
				SELDAVEX.Common.UI.Resources.DialogButtons.YesNo,
				SELDAVEX.Common.UI.Resources.DialogIcon.Info, MessageBoxResult.No);

			// The dialog's default is No, so any answer other than Yes keeps the list.
			if (result != MessageBoxResult.Yes)
				return;

			for (var i = 0; i < UserDefinedCategoryFieldList.Count; i++)
			{
				if (UserDefinedCategoryFieldList[i] != obj.ToString()) continue;
				// Stepping i back rechecks the slot the next item shifts into. With
				// ["A","B","B","C"] and "B", both "B" entries go, leaving ["A","C"]. An edit
				// notification is sent for each removal.
				UserDefinedCategoryFieldList.RemoveAt(i--);
				IsModified = true;
				editedLogic?.DataEditedInvoke(this, Name, obj);
			}
		}

		private void UpdateCategoriesList(ObservableCollection<ObservableCollection<String>> userDefinedList)
		{
			// Maps Category1 to Category7 onto indexes 0 to 6. Any other property name leaves the
			// list null, and a list with too few entries throws for a higher-numbered category.
			// The inner collection is assigned by reference, so deletions change the caller's
			// list.
			switch (propertyInfo.Name)
			{
				case "Category1":
					UserDefinedCategoryFieldList = userDefinedList[0];
					break;

				case "Category2":
					UserDefinedCategoryFieldList = userDefinedList[1];
					break;

				case "Category3":
					UserDefinedCategoryFieldList = userDefinedList[2];
					break;

				case "Category4":
					UserDefinedCategoryFieldList = userDefinedList[3];
					break;

				case "Category5":
					UserDefinedCategoryFieldList = userDefinedList[4];
					break;

				case "Category6":
					UserDefinedCategoryFieldList = userDefinedList[5];
					break;

				case "Category7":
					UserDefinedCategoryFieldList = userDefinedList[6];
					break;
			}
		}

		#endregion Constructor

		#region Event Methods

		#region Dependency Properties
		public static readonly DependencyProperty ErrorProperty =
			DependencyProperty.Register("Error", typeof(string),
			typeof(PropertyValue), new PropertyMetadata(null));

		public string Error
		{
			get { return (string)GetValue(ErrorProperty); }
			set { SetValue(ErrorProperty, value); }
		}

		public void SetError(string error)
		{
			Error = error;
		}

		public static readonly DependencyProperty WarningProperty =
			DependencyProperty.Register("Warning", typeof(string),
			typeof(PropertyValue), new PropertyMetadata(null));

		public string Warning
		{
			get { return (string)GetValue(WarningProperty); }
			set { SetValue(WarningProperty, value); }
		}

		public void SetWarning(string warning)
		{
			Warning = warning;
		}
		#endregion

		/// <summary>
		/// Returns the error message for the property with the given name.
		/// Implementation of the IDataErrorInfo interface.
		///  </summary>
		public string this[string columnName]
		{
			// WPF calls this for bindings that validate through IDataErrorInfo. "Value" reruns
			// validation first; any column name gets the same Error.
			get
			{
				if (columnName == "Value")
				{
					editedLogic?.Validate?.Invoke(this);
				}

				return Error;
			}
		}
		#endregion Event Methods

		#region Public Methods

		/// <summary>
		/// Clears only this instance's Error, then validates every item passed in. An empty
		/// sequence returns true.
		/// </summary>
		public bool UpdateValidation(IEnumerable<PropertyValue> primaryProperties)
		{
			var validationPassed = true;

			Error = null;

			foreach (var propertyValue in primaryProperties)
			{
				//Check all properties for validation and update the tab header with a red border.
				//Do not abort earlier in failure mode.
				editedLogic?.Validate?.Invoke(propertyValue);

				// Once a result is false the && skips the remaining checks, but the Validate call
				// above still runs for every item.
				validationPassed = validationPassed
								   && propertyValue.IsRequiredIndication != true
								   && string.IsNullOrEmpty(propertyValue.Error);
			}

			return validationPassed;
		}

		#endregion Public Methods

		#region Public Static Methods

		/// <summary>
		/// Convert source object properties into a collection of property value.
		/// </summary>
		public static TruelyObservableCollection<PropertyValue> ConvertObjectToPropertyValues(
			Object sourceObject, string parameter, bool isEditable,
			string hiddenProperties, string requiredProperties, string propertyOrder,
			string primaryProperties,
			ObservableCollection<ObservableCollection<String>> userDefinedCategoryFieldList,
			IObjectMetaDataEdited patientLogic, IAtlasAdapter adapter)
		{
			hiddenProperties = hiddenProperties ?? "";

			// A null list becomes "", whose split yields one empty name that matches no property.
			// Names must match exactly: "Name, Sex" yields " Sex", which does not match Sex.
			var hPropertyList = new List<string>(hiddenProperties.Split(','));

			requiredProperties = requiredProperties ?? "";

			var rPropertyList = new List<string>(requiredProperties.Split(','));

			propertyOrder = propertyOrder ?? "";

			var pPropertiesList = new List<string>(propertyOrder.Split(','));

			primaryProperties = primaryProperties ?? "";

			var primaryPropertyList = new List<string>(primaryProperties.Split(','));

			// Listed properties sort by their position in propertyOrder; all others get
			// int.MaxValue. OrderBy is stable, so unlisted properties keep reflection's order
			// after the listed ones. With order "Sex,Name", Sex comes first and Name second.
			// adapter must not be null, because it is queried for each property's max length.
			var patientPropertyValues =
				ConvertPatientToPropertyValues(
					sourceObject, parameter, isEditable,
					hPropertyList,
					rPropertyList,
					pPropertiesList,
					primaryPropertyList,
					userDefinedCategoryFieldList,
					patientLogic, adapter);

			// Hidden properties never arrive. A parameter that is not a string counts as "All".
			// Any text containing "All" keeps every visible property. Text containing "Primary"
			// keeps only primary ones, and any other text, such as "Secondary", keeps only
			// non-primary ones.
			var propertyValues = new TruelyObservableCollection<PropertyValue>();

			// Copy from enumerable to TruelyObservableCollection enumerable into a list.
			foreach (var propertyValue in patientPropertyValues)
			{
				// Enumerating here runs the deferred query built in
				// ConvertPatientToPropertyValues.
				propertyValues.Add(propertyValue);
			}

			return propertyValues;
		}

		/// <summary>
		/// Convert patient properties into a collection of property value.
		/// </summary>
		private static IEnumerable<PropertyValue> ConvertPatientToPropertyValues(
			Object sourceObject, object parameter, bool isEditable,
			List<string> hiddenProperties, List<string> requiredProperties,
			List<string> propertyOrder, List<string> primaryProperties,
			ObservableCollection<ObservableCollection<String>> categoryFieldList,
			IObjectMetaDataEdited patientLogic, IAtlasAdapter adapter)
		{
			// Convert patient properties into a collection of property value.
			var patientPropertyValues =
				sourceObject.GetType().GetProperties().
				Select(p => new PropertyValue(p, sourceObject, isEditable, primaryProperties.Contains(p.Name),
				hiddenProperties.Contains(p.Name), requiredProperties.Contains(p.Name),
				adapter.GetMaxLength(sourceObject.GetType().Name, p.Name),
				patientLogic, categoryFieldList)).
				OrderBy(value => (!propertyOrder.Contains(value.Name))
				? int.MaxValue : propertyOrder.IndexOf(value.Name));

			// FirstOrDefault is null when the source type has no public properties, and validation
			// is then skipped.
			var firstObject = patientPropertyValues.FirstOrDefault();

			//Update validation if existing
			//Ensure that the tabs are initially updated, if necessary.
			firstObject?.UpdateValidation(patientPropertyValues);

			// Create a string value containing the parameter or the default "All" value.
			var parameterString = parameter as String ?? "All";

			// Remove the properties which must be hidden, Otherwise, remove the properties based
			// on the Parameter property.
			return from p in patientPropertyValues
				   where !p.IsHidden &&
						 (parameterString.Contains("All") ||
						 (parameterString.Contains("Primary") && primaryProperties.Contains(p.Name)) ||
						 (!parameterString.Contains("Primary") && !primaryProperties.Contains(p.Name)))
				   select p;
		}

		/// <summary>
		/// Only values flagged as modified are trimmed. Each write goes through the Value setter,
		/// so every one sends an edit notification and revalidates even when nothing was trimmed.
		/// </summary>
		public static void TrimStringProperties(IEnumerable<PropertyValue> propertyValues)
		{
			// Gets the modified property values.
			var patientPropertyValues = from p in propertyValues
										where p.IsModified
										select p;

			// Trims the value of the string properties.
			foreach (var propertyValue in patientPropertyValues)
			{
				// Non-string values, including null, are skipped.
				if (!(propertyValue.Value is String patientValue)) continue;
				propertyValue.Value = patientValue.Trim();
			}
		}

		#endregion Public Static Methods
	}
}
