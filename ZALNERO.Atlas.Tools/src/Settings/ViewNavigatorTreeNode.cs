/*
 * A node of the settings tree that holds its parent link, its children, its page content and the
 * flags that decide selection, expansion and availability. Selection, expansion and enabled state
 * are dependency properties, so bound views see their changes; the other members are plain
 * properties without change notification.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using ZALNERO.Atlas.Interface;

namespace ZALNERO.Atlas.Tools.Settings
{
    public class ViewNavigatorTreeNode : DependencyObject, IViewNavigatorTreeItem
    {
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(ViewNavigatorTreeNode),
                new PropertyMetadata(false));

        public static readonly DependencyProperty IsExpandedProperty =
            DependencyProperty.Register("IsExpanded", typeof(bool), typeof(ViewNavigatorTreeNode),
                new PropertyMetadata(false));

        /// <summary>
        /// Defaults to true, so a node stays enabled until the enabled-state update turns it off
        /// because of connection or login needs.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty =
               DependencyProperty.Register("IsEnabled", typeof(bool), typeof(ViewNavigatorTreeNode),
                    new PropertyMetadata(true));

        public Guid Id { get; set; }

        public string Name { get; set; }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }

        public bool IsEnabled
        {
            get { return (bool)GetValue(IsEnabledProperty); }
            set { SetValue(IsEnabledProperty, value); }
        }
        public bool IsConnectionRequired { get; set; }

        public bool IsUserRequired { get; set; }

        public DrawingBrush Icon { get; set; }

        public ObservableCollection<IContentItem> ContentItems { get; set; }

        /// <summary>
        /// Set only by the constructor. A root node gets null, and breadcrumb building stops at the
        /// node whose Parent is null.
        /// </summary>
        public IViewNavigatorTreeItem Parent { get; private set; }

        public ObservableCollection<IViewNavigatorTreeItem> SubItems { get; private set; }

        /// <summary>
        /// The constructor does not add the node to its parent's SubItems, so the caller has to add
        /// it to keep both links in step.
        /// </summary>
        public ViewNavigatorTreeNode(IViewNavigatorTreeItem parent)
        {
            IsEnabled = true;
            Parent = parent;
            SubItems = new ObservableCollection<IViewNavigatorTreeItem>();
        }
    }
}
