/*
 * Supplies the bottom toolbar with the signed-in user, the current clinic, a selectable list of UI
 * languages and a help command. The constructor wires everything up. It builds the language list,
 * preselects the active resource culture in the list's default collection view, and saves any
 * later selection as the application's culture setting. It subscribes to the adapter's UserChanged
 * and ClinicChanged events and also calls each update method once, so both properties hold values
 * before any event fires.
 */
using System;
using System.Collections.ObjectModel;
using System.Data.Services.Client;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using SELDAVEX.Common.UI;
using SELDAVEX.Common.UI.Commands;
using SELDAVEX.Common.UI.Resources;
using GDT.Localization;
using ZALNERO.Atlas.Adapter;
using ZALNERO.Atlas.Adapter.DataService;
using ZALNERO.Atlas.Tools;
using ZALNERO.Atlas.UI.Help;

namespace ZALNERO.Atlas.GDT.ViewModel
{
    /// <summary>
    /// ViewModel for BottomToolbar
    /// </summary>
    internal class BottomToolBarViewModel : DependencyObject
    {
        #region Fields

        /// <summary>
        /// These are dependency properties so that bindings in the toolbar view pick up each
        /// reassignment made by the update methods.
        /// </summary>
        public static readonly DependencyProperty CurrentUserProperty = 
            DependencyProperty.Register("CurrentUser", typeof(User), typeof(BottomToolBarViewModel),
            new PropertyMetadata(null));

        public static readonly DependencyProperty CurrentClinicProperty =
            DependencyProperty.Register("CurrentClinic", typeof(Clinic), typeof(BottomToolBarViewModel),
            new PropertyMetadata(null));

        public static readonly DependencyProperty LanguagesProperty = 
            DependencyProperty.Register("Languages", typeof(ObservableCollection<CultureInfo>), typeof(BottomToolBarViewModel), new PropertyMetadata(null));

        private readonly IAtlasAdapter atlasAdapter;
        private readonly ISettingsHelper settingsHelper;
        private readonly HelpModel helpModel;

        #endregion

        #region Properties

        public User CurrentUser
        {
            get { return (User)GetValue(CurrentUserProperty); }
            set { SetValue(CurrentUserProperty, value); }
        }

        public Clinic CurrentClinic
        {
            get { return (Clinic)GetValue(CurrentClinicProperty); }
            set { SetValue(CurrentClinicProperty, value); }
        }

        public ObservableCollection<CultureInfo> Languages
        {
            get { return (ObservableCollection<CultureInfo>)GetValue(LanguagesProperty); }
            set { SetValue(LanguagesProperty, value); }
        }

        public ICommand HelpCommand { get; set; }

        #endregion

        #region Constructors

        public BottomToolBarViewModel(IAtlasAdapter atlasAdapter, ISettingsHelper settingsHelper, HelpModel helpModel)
        {
            this.atlasAdapter = atlasAdapter;
            this.settingsHelper = settingsHelper;
            this.helpModel = helpModel;

            HelpCommand = new DelegateCommand(HelpCommandImplementation);

            Languages = GetSupportedCultures();

            // Bound list controls share the default view, so moving its current item preselects
            // the active culture. This happens before CurrentChanged is subscribed, so the initial
            // positioning does not run the handler.
            var view = (CollectionView)CollectionViewSource.GetDefaultView(Languages);
            view.MoveCurrentTo(Resources.Culture);

            view.CurrentChanged += delegate
            {
                var selectedCulture = view.CurrentItem as CultureInfo;

                // The saved setting is read on every change, so the language notice appears only
                // when the selection differs from the saved name. For example, with "de-DE" saved
                // and "en-US" selected, the notice is shown.
                var storedCulture = new CultureInfo(settingsHelper.GetSetting<string>("SelectedCulture", SettingScope.Application));

                if (selectedCulture != null && selectedCulture.Name != storedCulture.Name)
                    MessageDialog.Show(Resources.BottomToolBarViewModel_Info_ChangeLanguage, Resources.BottomToolBarViewModel_InfoHeader_ChangeLanguge, DialogButtons.Ok, DialogIcon.None, MessageBoxResult.None);
                if (selectedCulture != null)
                {
                    // This runs even when the names match. The culture is reassigned, the setting
                    // is written and the app config is backed up on every non-null selection.
                    Resources.Culture = selectedCulture;
                    this.settingsHelper.SetSetting(this, "SelectedCulture", SettingScope.Application, selectedCulture.Name);
                    new SettingsValidator().BackupAppConfig();
                }
                    
            };

            // Each event just re-queries, so the property always reflects the ids the service
            // currently reports.
            atlasAdapter.UserChanged += delegate { UpdateCurrentUser(); };
            UpdateCurrentUser();

            atlasAdapter.ClinicChanged += delegate { UpdateCurrentClinic(); };
            UpdateCurrentClinic();
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Update the current user according to user id. 
        /// </summary>
        private void UpdateCurrentUser()
        {
            // The query filters users by the service's current user id and expands Examiner so it
            // loads with the user. FirstOrDefault sets CurrentUser to null when no user matches.
            CurrentUser = AsyncExtension.Expand(atlasAdapter.Entities, atlasAdapter.Entities.User.Expand("Examiner").Where(u => u.Id == atlasAdapter.Service.CurrentUserId), null).FirstOrDefault();
        }

        /// <summary>
        /// Update the current clinic according to clinic id.
        /// </summary>
        private void UpdateCurrentClinic()
        {
            // Same pattern as the user lookup, but without an expansion. CurrentClinic becomes
            // null when no clinic has the current id.
            CurrentClinic = AsyncExtension.Expand(atlasAdapter.Entities, atlasAdapter.Entities.Clinic.Where(c => c.Id == atlasAdapter.Service.CurrentClinicId), null).FirstOrDefault();
        }

        /// <summary>
        /// Delegate for the HelpCommand
        /// </summary>
        private void HelpCommandImplementation(object obj)
        {
            helpModel.Open();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// en-US is always added first. Every non-invariant culture is then added only if the
        /// ResourceManager has a resource set for that exact culture, because tryParents is false.
        /// The Contains check stops en-US from being added twice. A culture that throws
        /// CultureNotFoundException is skipped, so the rest of the scan continues.
        /// </summary>
        private static ObservableCollection<CultureInfo> GetSupportedCultures()
        {
            ObservableCollection <CultureInfo> supportedLanguages = new ObservableCollection<CultureInfo>();
            supportedLanguages.Add(CultureInfo.GetCultureInfo("en-US"));

            var rm = new System.Resources.ResourceManager(typeof(Resources));

            foreach (var culture in CultureInfo.GetCultures(CultureTypes.AllCultures).Where(c => !c.Equals(CultureInfo.InvariantCulture)))
            {
                try
                {
                    if (rm.GetResourceSet(culture, true, false) != null && !supportedLanguages.Contains(culture))
                        supportedLanguages.Add(culture);
                }
                catch (CultureNotFoundException)
                {
                    // unneeded
                }
            }

            return supportedLanguages;
        }
        #endregion
    }
}
