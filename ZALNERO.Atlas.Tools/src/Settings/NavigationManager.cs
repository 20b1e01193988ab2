/*
 * Keeps navigation logic and model objects in two Guid-keyed dictionaries, and turns a tree of
 * navigator items into a matching tree of settings menu items. AddNavigation files each object
 * under its own Id, so one Guid finds both halves of a pair only when the logic and the model
 * share that Id. SettingsMenuItem copies state from its source item and builds its children
 * recursively, and each child points back to the item that created it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using BririDor;
using ZALNERO.Atlas.Interface;

namespace ZALNERO.Atlas.Tools.Settings
{
    public class NavigationManager : INavigationManager
    {
        private readonly IDictionary<Guid, INavigationLogic> navigationLogics;
        private readonly IDictionary<Guid, INavigationModel> navigationModels;


        public IEnumerable<INavigationLogic> NavigationLogics
        {
            get { return navigationLogics.Select(x => x.Value).AsEnumerable(); }
        }

        public IEnumerable<INavigationModel> NavigationModels
        {
            get { return navigationModels.Select(x => x.Value).AsEnumerable(); }
        }

        public INavigationLogic GetNavigationLogic(Guid guid)
        {
            return HelperMethods.GetValueOrDefault(navigationLogics, guid);
        }

        public INavigationModel GetNavigationModel(Guid guid)
        {
            return HelperMethods.GetValueOrDefault(navigationModels, guid);
        }

        public void AddNavigation(INavigationLogic navigationLogic, INavigationModel navigationModel)
        {
            // Dictionary.Add throws on a duplicate Id; if the model's Add throws, the logic added
            // on the line above stays registered.
            navigationLogics.Add(navigationLogic.Id, navigationLogic);
            navigationModels.Add(navigationModel.Id, navigationModel);
        }

        public bool RemoveNavigation(Guid guid)
        {
            // The && short-circuits: if no logic has this Guid, the model is left in place and
            // false is returned, so true means both entries were removed.
            return navigationLogics.Remove(guid) && navigationModels.Remove(guid);
        }


        public NavigationManager()
        {
            navigationLogics = new System.Collections.Generic.Dictionary<Guid, INavigationLogic>();
            navigationModels = new System.Collections.Generic.Dictionary<Guid, INavigationModel>();
        }
    }

    public static class KnownNavigation
    {
        public static Guid AtlasAdministration = new Guid("{B6965F2F-09DD-4E95-846D-A47B9B0B3991}");
        public static Guid Gdt = new Guid("{95103343-0A35-4C2E-956C-8AC8756AC8D1}");
        public static Guid Modules = new Guid("{4DB1FA94-0DC7-4C25-8854-73C125BBD107}");
    }

    public class SettingsMenuItem : SELDAVEX.Common.UI.Controls.MainMenuItem
    {
        public IViewNavigatorTreeItem BaseItem { get; private set; }
        public Guid Id { get; set; }
        public bool IsConnectionRequired { get; set; }
        public bool IsUserRequired { get; set; }
        public ObservableCollection<IContentItem> ContentItems { get; set; }
        public SettingsMenuItem ParentNode { get; set; }
        public ObservableCollection<SettingsMenuItem> SubItems { get; private set; }

        public SettingsMenuItem(IViewNavigatorTreeItem baseItem, SettingsMenuItem parent)
        {
            BaseItem = baseItem;

            // With a null source item only BaseItem is set, so SubItems, ContentItems and
            // ParentNode stay null for such an item.
            if (baseItem == null) return;

            Header = baseItem.Name;
            Id = baseItem.Id;
            IsSelected = baseItem.IsSelected;
            IsExpanded = baseItem.IsExpanded;
            IsEnabled = baseItem.IsEnabled;
            // A disabled source item is collapsed out of the layout, not just greyed out.
            Visibility = baseItem.IsEnabled ? Visibility.Visible : Visibility.Collapsed;
            IsConnectionRequired = baseItem.IsConnectionRequired;
            IsUserRequired = baseItem.IsUserRequired;
            ContentItems = baseItem.ContentItems;
            ParentNode = parent;
            SubItems = new ObservableCollection<SettingsMenuItem>();
            HorizontalContentAlignment = HorizontalAlignment.Stretch;
            VerticalContentAlignment = VerticalAlignment.Stretch;

            var items = baseItem.SubItems;
            // A null child list counts as empty, so leaf items need no sub-item collection.
            foreach (var navigatorTreeItem in items ?? Enumerable.Empty<IViewNavigatorTreeItem>())
            {
                var item = new SettingsMenuItem(navigatorTreeItem, this);
                // Each child goes into SubItems for code that walks the tree and into Items so the
                // menu control displays it.
                SubItems.Add(item);
                Items.Add(item);
            }
        }
    }
}
