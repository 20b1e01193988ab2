/*
 * Provides static WPF helpers: localized labels for entity properties, the reverse lookup from a
 * localized patient label to its property name, and column data types for patient properties. It
 * also finds visual-tree ancestors, keeps a property in sync with a stored setting, clears column
 * sort arrows and marks mouse events handled. Label lookups rely on each comma-separated settings
 * string of property names having the same order as the matching resource label list, because a
 * property's position in the setting picks its label. Patient labels first pass through
 * ConvertUserDefinedFields, which swaps default category names for user-defined ones.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using AtlasUI.Localization;
using ZALNERO.Atlas.Adapter;
using ZALNERO.Atlas.Adapter.DataService;
using ZALNERO.Atlas.Log;
using ZALNERO.Atlas.Tools;
using ZALNERO.Atlas.UI.Properties;
using ZALNERO.Atlas.UI.SearchResult;

namespace ZALNERO.Atlas.UI
{
    public static class UITools
    {
        /// <summary>
        /// Returns the plain label with no required marker.
        /// </summary>
        public static string PropertyNameToLabelString(string propertyName, Type baseObjectType)
        {
            return PropertyNameToLabelString(propertyName, baseObjectType, false, false, false);
        }

        /// <summary>
        /// The " *" marker needs both flags true; this overload always passes isReadOnly as false.
        /// </summary>
        public static string PropertyNameToLabelString(string propertyName, Type baseObjectType, bool addIsRequiredIndicator, bool isRequired)
        {
            return PropertyNameToLabelString(propertyName, baseObjectType, addIsRequiredIndicator, isRequired, false);
        }

        /// <summary>
        /// An empty property name or a null type, or a type without a name, gives an empty string;
        /// a type not handled in the switch is logged and then thrown.
        /// </summary>
        private static string PropertyNameToLabelString(string propertyName, Type baseObjectType, bool addIsRequiredIndicator, bool isRequired, bool isReadOnly)
        {
            if (string.IsNullOrEmpty(propertyName) || baseObjectType?.Name is null)
            {
                return string.Empty;
            }

            var postfix = string.Empty;

            // Example: "LastName" with both flags set and not read-only gives the translated label
            // followed by " *".
            if (addIsRequiredIndicator && isRequired && !isReadOnly)
            {
                postfix = " *";
            }

            // Lower-cases both the settings list and propertyName and returns the label at the
            // same position. The label list must have at least as many entries as the setting. A
            // name not in the setting is returned as given, without the required marker.
            string GetTranslatedFieldName(string commaSeparatedFieldNames, IList<string> translatedFields)
            {
                var objectFields = new List<string>(commaSeparatedFieldNames.ToLower().Split(','));
                var index = objectFields.IndexOf(propertyName.ToLower());
                if (index >= 0)
                {
                    return translatedFields[index] + postfix;
                }
                return propertyName;
            }

            // Dispatches on the simple type name, so any class with one of these names takes that
            // branch.
            switch (baseObjectType.Name)
            {
                case nameof(Patient):
                    // Patient labels are renamed for user-defined categories before the lookup, so
                    // those columns show the user's names.
                    return GetTranslatedFieldName(Settings.Default.PatientObjectFields, ConvertUserDefinedFields(PatientPropertiesAsLabels()));

                case nameof(Session):
                    return GetTranslatedFieldName(Settings.Default.SessionObjectFields, SessionPropertiesAsLabels());

                case nameof(Examiner):
                    return GetTranslatedFieldName(Settings.Default.ExaminerObjectFields, ExaminerPropertiesAsLabels());

                case nameof(User):
                    return GetTranslatedFieldName(Settings.Default.UserObjectFields, UserPropertiesAsLabels());

                case nameof(Clinic):
                    return GetTranslatedFieldName(Settings.Default.ClinicObjectFields, ClinicPropertiesAsLabels());

                default:
                    // Breaks into an attached debugger, logs the error, and then throws it to the
                    // caller.
                    HelperMethods.BreakIfDebuggerIsAttached("Base object not in switch statement");
                    var e = new Exception($"No property name to label conversion is defined for base object: {baseObjectType?.Name}.");
                    LogManager.GetLog().Error(e);
                    throw e;
            }
        }

        /// <summary>
        /// Walks up the visual tree one parent at a time, recursively. The starting object itself
        /// is never returned, and null means no ancestor of type T exists up to the root.
        /// </summary>
        public static T FindAncestor<T>(DependencyObject dependencyObject) where T : DependencyObject
        {
            var parent = VisualTreeHelper.GetParent(dependencyObject);
            if (parent is null)
            {
                return null;
            }
            var ancestor = parent as T;
            if (ancestor is null)
            {
                ancestor = FindAncestor<T>(parent);
            }
            return ancestor;
        }

        /// <summary>
        /// Reverse of the label lookup: an exact, case-sensitive match on a localized patient label
        /// returns the property name at the same position in PatientObjectFields. Example: the
        /// label at position 19 returns the 20th setting entry. Unmatched text is returned
        /// unchanged.
        /// </summary>
        public static string PatientLocalizedFieldStrings(string s)
        {
            var localizedFields = ConvertUserDefinedFields(PatientPropertiesAsLabels());
            var defaultFields = new List<string>(Settings.Default.PatientObjectFields.Split(','));
            // Different counts mean the positions no longer line up, so the debugger stops here
            // when one is attached.
            if (localizedFields.Count != defaultFields.Count && System.Diagnostics.Debugger.IsAttached)
            {
                System.Diagnostics.Debugger.Break();
            }

            var localizedList = new List<string>(localizedFields);
            var index = localizedList.IndexOf(s);
            if (index < 0)
            {
                return s;
            }

            return defaultFields[index];
        }

        #region Class Localization

        /// <summary>
        /// The order must match the ClinicObjectFields setting, because labels are picked by
        /// position.
        /// </summary>
        private static List<string> ClinicPropertiesAsLabels()
        {
            return new List<string>
            {
                Resources.UITools_Info_ClinicPropertyImage,
                Resources.UITools_Info_ClinicPropertyName,
                Resources.UITools_Info_ClinicPropertyAddress,
                Resources.UITools_Info_ClinicPropertyAddress2,
                Resources.UITools_Info_ClinicPropertyZipCode,
                Resources.UITools_Info_ClinicPropertyCity,
                Resources.UITools_Info_ClinicPropertyState,
                Resources.UITools_Info_ClinicPropertyCounty,
                Resources.UITools_Info_ClinicPropertyCountry,
                Resources.UITools_Info_ClinicPropertyTelephone,
                Resources.UITools_Info_ClinicPropertyFax,
                Resources.UITools_Info_ClinicPropertyEmail,
                Resources.UITools_Info_ClinicPropertyVatNo,
                Resources.UITools_Info_ClinicPropertyRemarks,
                Resources.UITools_Info_ClinicPropertyUniqueId,
                Resources.UITools_Info_ClinicPropertyCreateDate,
                Resources.UITools_Info_ClinicPropertyUpdateDate,
                Resources.UITools_Info_ClinicPropertyId,
                Resources.UITools_Info_ClinicPropertyXmlInfo,
                Resources.UITools_Info_ClinicPropertyImageId,
                Resources.UITools_Info_ClinicPropertyExaminers,
                Resources.UITools_Info_ClinicPropertyPatients
            };
        }

        /// <summary>
        /// The order must match the ExaminerObjectFields setting, because labels are picked by
        /// position.
        /// </summary>
        private static List<string> ExaminerPropertiesAsLabels()
        {
            return new List<string>
            {
                Resources.UITools_Info_ExaminerProperyName,
                Resources.UITools_Info_ExaminerProperyInitials,
                Resources.UITools_Info_ExaminerProperyMobileWork,
                Resources.UITools_Info_ExaminerProperyEmailWork,
                Resources.UITools_Info_ExaminerProperyPhoneWork,
                Resources.UITools_Info_ExaminerProperyEmail,
                Resources.UITools_Info_ExaminerProperyId,
                Resources.UITools_Info_ExaminerProperyRemarks,
                Resources.UITools_Info_ExaminerProperyDepartment,
                Resources.UITools_Info_ExaminerProperyTitle,
                Resources.UITools_Info_ExaminerProperyClinic,
                Resources.UITools_Info_ExaminerProperyImage,
                Resources.UITools_Info_ExaminerProperyIsEvaluator,
                Resources.UITools_Info_ExaminerProperyWorkDirect,
                Resources.UITools_Info_ExaminerProperyCountry,
                Resources.UITools_Info_ExaminerProperyTelephone,
                Resources.UITools_Info_ExaminerProperyFax,
                Resources.UITools_Info_ExaminerProperyAddress,
                Resources.UITools_Info_ExaminerProperyAddress2,
                Resources.UITools_Info_ExaminerProperyZipCode,
                Resources.UITools_Info_ExaminerProperyState,
                Resources.UITools_Info_ExaminerProperyCounty,
                Resources.UITools_Info_ExaminerProperyUniqueId,
                Resources.UITools_Info_ExaminerProperyClinicId,
                Resources.UITools_Info_ExaminerProperyCreateDate,
                Resources.UITools_Info_ExaminerProperyUpdateDate,
                Resources.UITools_Info_ExaminerProperyCity
            };
        }

        /// <summary>
        /// The order must match the PatientObjectFields setting; the category entries are the ones
        /// ConvertUserDefinedFields may rename.
        /// </summary>
        private static List<string> PatientPropertiesAsLabels()
        {
            return new List<string>
            {
                Resources.UITools_Info_PatientPropertySessions,
                Resources.UITools_Info_PatientPropertyReports,
                Resources.UITools_Info_PatientPropertyImage,
                Resources.UITools_Info_PatientPropertyClinic,
                Resources.UITools_Info_PatientPropertyImageId,
                Resources.UITools_Info_PatientProperty_XmlInfo,
                Resources.UITools_Info_PatientPropertyClinicId,
                Resources.UITools_Info_PatientPropertyId,
                Resources.UITools_Info_PatientPropertyGuid,
                Resources.UITools_Info_PatientPropertyCreateDate,
                Resources.UITools_Info_PatientPropertyUpdateDate,
                Resources.UITools_Info_PatientPropertyBirthDate,
                Resources.UITools_Info_PatientPropertyPatientId,
                Resources.UITools_Info_PatientPropertyInsurer,
                Resources.UITools_Info_PatientPropertyInsuranceNumber,
                Resources.UITools_Info_PatientPropertyIsInsured,
                Resources.UITools_Info_PatientPropertyBillingNumber,
                Resources.UITools_Info_PatientPropertyAlternateId,
                Resources.UITools_Info_PatientPropertyMotherName,
                Resources.UITools_Info_PatientPropertyFirstName,
                Resources.UITools_Info_PatientPropertyLastName,
                Resources.UITools_Info_PatientPropertyInitials,
                Resources.UITools_Info_PatientPropertyOccupation,
                Resources.UITools_Info_PatientPropertyAddress,
                Resources.UITools_Info_PatientPropertyAddress2,
                Resources.UITools_Info_PatientPropertyZipCode,
                Resources.UITools_Info_PatientPropertyCity,
                Resources.UITools_Info_PatientPropertyState,
                Resources.UITools_Info_PatientPropertyCounty,
                Resources.UITools_Info_PatientPropertyMunicipal,
                Resources.UITools_Info_PatientPropertyCountry,
                Resources.UITools_Info_PatientPropertyTelephone,
                Resources.UITools_Info_PatientPropertyFax,
                Resources.UITools_Info_PatientPropertyMobile,
                Resources.UITools_Info_PatientPropertyEmail,
                Resources.UITools_Info_PatientPropertyRemarks,
                Resources.UITools_Info_PatientPropertyIsImported,
                Resources.UITools_Info_PatientPropertyImportSource,
                Resources.UITools_Info_PatientPropertyPhysician,
                Resources.UITools_Info_PatientPropertyReferredBy,
                Resources.UITools_Info_PatientPropertyCategory1,
                Resources.UITools_Info_PatientPropertyCategory2,
                Resources.UITools_Info_PatientPropertyCategory3,
                Resources.UITools_Info_PatientPropertyCategory4,
                Resources.UITools_Info_PatientPropertyCategory5,
                Resources.UITools_Info_PatientPropertyCategory6,
                Resources.UITools_Info_PatientPropertyCategory7,
                Resources.UITools_Info_PatientPropertyIsActive,
                Resources.UITools_Info_PatientPropertyTrackingId,
                Resources.UITools_Info_PatientPropertyIsTracked,
                Resources.UITools_Info_PatientPropertyExpectedBirthdate,
                Resources.UITools_Info_PatientPropertyGender,
                Resources.UITools_Info_PatientPropertyAdjustedAge
            };
        }

        /// <summary>
        /// The order must match the SessionObjectFields setting, because labels are picked by
        /// position.
        /// </summary>
        private static List<string> SessionPropertiesAsLabels()
        {
            return new List<string>
            {
                Resources.UITools_Info_SessionPropertySessionName,
                Resources.UITools_Info_SessionPropertyCreateDate,
                Resources.UITools_Info_SessionPropertyUpdatedate,
                Resources.UITools_Info_SessionPropertyExaminer,
                Resources.UITools_Info_SessionPropertyModule,
                Resources.UITools_Info_SessionPropertyFirstName,
                Resources.UITools_Info_SessionPropertyLastName,
                Resources.UITools_Info_SessionPropertyStage

            };
        }

        /// <summary>
        /// The order must match the UserObjectFields setting, because labels are picked by
        /// position.
        /// </summary>
        private static List<string> UserPropertiesAsLabels()
        {
            return new List<string>
            {
                Resources.UITools_Info_UserPropertyUserName,
                Resources.UITools_Info_UserPropertyPassword,
                Resources.UITools_Info_UserPropertyWindowsLogon,
                Resources.UITools_Info_UserPropertyUserEnabled
            };

        }

        #endregion

        #region user defined fields handling

        /// <summary>
        /// Changes the given list in place. For each position where the user-defined list differs
        /// from CategoryDefaultFields, every label equal to that default name is replaced with the
        /// user's name. Example: defaults "Category1,Category2" with user list
        /// ["Category1","Allergies"] turns a "Category2" label into "Allergies". The user-defined
        /// list must have at least as many entries as the defaults.
        /// </summary>
        private static IList<string> ConvertUserDefinedFields(IList<string> objectFields)
        {
            var userdefined = UserDefinedFieldsSingleton.Instance.UserDefinedList;
            if (userdefined == null)
            {
                // With no user-defined list the labels come back unchanged.
                return objectFields;
            }

            // A missing setting becomes an empty string, which splits into one empty entry rather
            // than none.
            var defaultFields = new List<string>((Settings.Default.CategoryDefaultFields ?? "").Split(','));
            for (var i = 0; i < defaultFields.Count; i++)
            {
                if (userdefined[i] != defaultFields[i])
                {
                    for (var j = 0; j < objectFields.Count; j++)
                    {
                        if (defaultFields[i] == objectFields[j])
                        {
                            objectFields[j] = userdefined[i];
                        }
                    }
                }
            }

            return objectFields;
        }

        #endregion

        #region type functions

        /// <summary>
        /// Only Patient properties get specific types, and their names must match exactly, case
        /// included; every other property or type is treated as a string column. A null type
        /// throws.
        /// </summary>
        public static ColumnDataTypes GetFieldType(string propertyName, Type baseObjectType)
        {
            if (baseObjectType == null)
            {
                throw new ArgumentNullException(nameof(baseObjectType));
            }

            var type = ColumnDataTypes.DataTypeString;
            switch (baseObjectType.Name)
            {
                case nameof(Patient):
                    switch (propertyName)
                    {
                        case "IsTracked":
                        case "IsInsured":
                        case "IsImported":
                            type = ColumnDataTypes.DataTypeNullableBool;
                            break;
                        case "CountryId":
                            type = ColumnDataTypes.DataTypeCountryId;
                            break;
                        case "Gender":
                            type = ColumnDataTypes.DataTypeGender;
                            break;
                        case "BirthDate":
                        case "ExpectedBirthDate":
                        case "CreateDate":
                        case "UpdateDate":
                            type = ColumnDataTypes.DataTypeDateTime;
                            break;
                    }
                    break;
            }

            return type;
        }

        #endregion

        #region Property Loading

        /// <summary>
        /// Finds the property by reflection and returns silently if it does not exist, so no
        /// handler is attached. The initial value comes from the settings helper only when the
        /// helper exists and holds the setting, and otherwise from defaultValue.
        /// </summary>
        public static void LoadAutoSavingProperty<T>(INotifyPropertyChanged baseObject, ISettingsHelper settingsHelper, string settingName, SettingScope settingScope, T defaultValue, string propertyName)
        {
            var baseObjectProperty = baseObject.GetType().GetProperty(propertyName);
            if (baseObjectProperty == null)
            {
                return;
            }
            var value = settingsHelper != null && settingsHelper.Exists(settingName, settingScope) ? settingsHelper.GetSetting<T>(settingName, settingScope) : defaultValue;
            // The value is set before the handler below is attached, so loading it does not write
            // it straight back to the settings.
            baseObjectProperty.SetValue(baseObject, value, null);

            // Each later change to this one property saves its current value. The handler is not
            // removed here, so it lasts as long as the object raises events.
            baseObject.PropertyChanged += delegate (object sender, PropertyChangedEventArgs args)
            {
                if (args.PropertyName == propertyName)
                {
                    settingsHelper?.SetSetting(baseObject, settingName, settingScope, baseObjectProperty.GetValue(baseObject, null));
                }
            };
        }

        #endregion

        #region Sorting

        /// <summary>
        /// A null config is ignored; otherwise both sort arrows are hidden on every column.
        /// </summary>
        public static void ResetSortIndication(ColumnConfig columnConfig)
        {
            if (columnConfig == null)
            {
                return;
            }

            foreach (var column in columnConfig.Columns)
            {
                column.IsVisibleUpArrow = false;
                column.IsVisibleDownArrow = false;
            }
        }

        #endregion

        #region UI helper methods

        /// <summary>
        /// Anything that is not a MouseButtonEventArgs is ignored. Marking the event handled stops
        /// WPF from routing it any further.
        /// </summary>
        public static void IgnoreMouseEvent(object mouseButtonEventArgs)
        {
            var args = mouseButtonEventArgs as MouseButtonEventArgs;
            if (args == null)
            {
                return;
            }

            args.Handled = true;
        }

        #endregion
    }
}
