/*
 * Builds the navigation tree for the GDT settings area once, when the model is constructed. A root
 * node holds three child nodes: general settings, instruments with GDT labels, and events. Each
 * child carries exactly one content item, which pairs a view type with its localized title. The
 * finished tree is published through the inherited NavigationRoot property.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ZALNERO.Atlas.Interface;
using ZALNERO.Atlas.Tools;
using ZALNERO.Atlas.Tools.Settings;
using ZALNERO.Atlas.GDT.View;
using System;
using GDT.Localization;

namespace ZALNERO.Atlas.GDT.Model
{
    /// <summary>
    /// GDT settings Navigation Model
    /// </summary>
    class GdtNavigationModel :NavigationModel
    {
        /// <summary>
        /// The id goes to the base NavigationModel, and then the tree is built.
        /// </summary>
        public GdtNavigationModel(Guid id):base(id)
        {
            InitializeNavigation();
        }
        private void InitializeNavigation()
        {
            // The root has an empty content list and reuses the same header as the general node.
            var root = new ViewNavigatorTreeNode(null)
            {
                Name = Resources.GdtNavigationModel_InfoHeader_GDTsettings,
                ContentItems = new ObservableCollection<IContentItem>(),
                IsEnabled = true
            };

            // Passing root to the constructor sets the parent, but the child is not linked until
            // it is added to root.SubItems below.
            var general = new ViewNavigatorTreeNode(root)
            {
                Name = Resources.GdtNavigationModel_InfoHeader_GDTsettings,
                ContentItems =
                    new ObservableCollection<IContentItem>(new List<IContentItem>()
                    {
                        new ContentItem(typeof(GDTSettingsView), Resources.GdtNavigationModel_InfoHeader_GeneralGdtSettings),
                    }),
                IsEnabled=true
            };

            var instruments = new ViewNavigatorTreeNode(root)
            {
                Name = Resources.GdtNavigationModel_InfoHeader_Instruments,
                ContentItems =
                    new ObservableCollection<IContentItem>(new List<IContentItem>()
                        {
                            new ContentItem(typeof(InstrumentSettingsView), Resources.GdtNavigationModel_InfoHeader_InstrumentsAndGdtLabels),
                        }),
                IsEnabled=true
            };

            var events = new ViewNavigatorTreeNode(root)
            {
                Name = Resources.GdtNavigationModel_InfoHeaderAccessText_Logs,
                ContentItems =
                    new ObservableCollection<IContentItem>(new List<IContentItem>()
                        {
                            new ContentItem(typeof(HistoryView), Resources.GdtNavigationModel_InfoHeader_GDTEvents)
                        }),
                IsEnabled=true
            };

            // The order in which the nodes are added here is the order of the children under the
            // root.
            root.SubItems.Add(general);
            root.SubItems.Add(instruments);
            root.SubItems.Add(events);

            // NavigationRoot is set only after all three children are attached, so the tree is
            // complete once it is published.
            NavigationRoot = root;

        }

    }

}
