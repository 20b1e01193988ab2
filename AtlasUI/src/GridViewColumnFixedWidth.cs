/*
 * Keeps a list view column at a width of FixedWidth. The Width property is coerced to FixedWidth,
 * and every change to FixedWidth runs that coercion again, so writes to Width from elsewhere are
 * replaced by FixedWidth.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZALNERO.Atlas.UI
{
    public class GridViewColumnFixedWidth : GridViewColumn
    {
        public static readonly DependencyProperty FixedWidthProperty = DependencyProperty.Register("FixedWidth", typeof(double), typeof(GridViewColumnFixedWidth), new FrameworkPropertyMetadata(double.NaN, OnFixedWidthChanged));

        static GridViewColumnFixedWidth()
        {
            GridViewColumn.WidthProperty.OverrideMetadata(typeof(GridViewColumnFixedWidth), new FrameworkPropertyMetadata(null, OnCoerceWidth));
        }

        public double FixedWidth
        {
            get { return (double)GetValue(FixedWidthProperty); }
            set { SetValue(FixedWidthProperty, value); }
        }

        private static object OnCoerceWidth(DependencyObject o, object baseValue)
        {
            if (o is GridViewColumnFixedWidth c)
                return c.FixedWidth;
            return 0D;
        }

        private static void OnFixedWidthChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (o is GridViewColumnFixedWidth c)
                c.CoerceValue(WidthProperty);
        }
    }
}
