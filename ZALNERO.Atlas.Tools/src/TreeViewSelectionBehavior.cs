/*
 * Provides an attached property that forwards a TreeView's selection changes and double-clicks to
 * an ICommand, passing the tree's SelectedValue. Setting the command on a tree hooks both events,
 * and clearing it unhooks them. Any other target type throws.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
#pragma warning disable CA2211 // Campos não constantes só podem ser visíveis

namespace ZALNERO.Atlas.Tools
{
    public class TreeViewSelectionBehavior : DependencyObject
    {
        public static DependencyProperty SelectionChangedProperty =
            DependencyProperty.RegisterAttached("SelectionChanged", typeof(ICommand), typeof(TreeViewSelectionBehavior),
                new UIPropertyMetadata(SelectedItemChanged));

        public static void SetSelectionChanged(DependencyObject target, ICommand value)
        {
            target.SetValue(SelectionChangedProperty, value);
        }

        public static void SelectedItemChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            var treeViewItem = target as TreeView;
            if (treeViewItem == null)
            {
                throw new System.InvalidOperationException(
                    "This behavior can be attached to Selector item only.");
            }


            // Hooks only on a change from null to non-null and unhooks only on the reverse, so
            // replacing one command with another keeps a single subscription.
            if (e.NewValue != null && e.OldValue == null)
            {
                treeViewItem.SelectedItemChanged += SelectionChanged;
                treeViewItem.MouseDoubleClick += ElementOnMouseDoubleClick;
            }
            else if (e.NewValue == null && e.OldValue != null)
            {
                treeViewItem.SelectedItemChanged -= SelectionChanged;
                treeViewItem.MouseDoubleClick -= ElementOnMouseDoubleClick;
            }
        }

        private static void ElementOnMouseDoubleClick(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            // A double-click runs the command again for the current selection even when the
            // selection did not change.
            SelectionChanged(sender, null);
        }

        /// <summary>
        /// The command is read back from the sender on each event, so the most recently set command
        /// is the one executed.
        /// </summary>
        public static void SelectionChanged(object sender,
            RoutedPropertyChangedEventArgs<object> routedPropertyChangedEventArgs)
        {
            ((ICommand)((UIElement)sender).GetValue(SelectionChangedProperty)).Execute(((TreeView)sender).SelectedValue);
        }
    }
}
