using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ZALNERO.Atlas.Tools;

namespace ZALNERO.Atlas.UI
{
/// <summary>
    /// A class that extends the ComboBox control and adds additional functionality (suggestion list for country).
    /// </summary>
    public class CountryComboBox : ComboBox, IDisposable
    {
        /// <summary>
        /// Identifies the CountryChanged routed event.
        /// </summary>
        public static readonly RoutedEvent CountryChangedEvent =
            EventManager.RegisterRoutedEvent("CountryChanged", RoutingStrategy.Bubble, typeof (RoutedEventHandler),
                typeof (CountryComboBox));

        private IEnumerable<RegionInfo> Countries
        {
            get { return HelperMethods.GetCountries(); }
        }

        public CountryComboBox()
        {
            ItemsSource = Countries;
            IsEditable = true;
            IsTextSearchEnabled = true;
            SetValue(TextSearch.TextPathProperty, "DisplayName");
            DisplayMemberPath = "DisplayName";
            Loaded += OnLoaded;

            Style = new Style(typeof(CountryComboBox)) {BasedOn = (Style)FindResource(typeof(ComboBox)) };
        }
        
        /// <summary>
        /// Disposes the event handlers on the text box changed and loaded event on the combo box.
        /// </summary>
        public void Dispose()
        {
            if (textBox != null)
            {
                textBox.TextChanged -= TextBoxBaseOnTextChanged;
            }
            Loaded -= OnLoaded;
        }
        /// <summary>
        /// Occurs when the country text changes.
        /// </summary>
        public event RoutedEventHandler CountryChanged
        {
            add { AddHandler(CountryChangedEvent, value); }
            remove { RemoveHandler(CountryChangedEvent, value); }
        }

        private TextBox textBox;

        /// <summary>
        /// Adds the event handler to the textBoxbase (if found), Autocompleting the ComboBox, after the combobox is being loaded.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="routedEventArgs">The routed events occurred.</param>
        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            var target = sender as ComboBox;

            textBox = FindVisualChild<TextBox>(target); // find required TextBox inside target ComboBox.

            if (textBox != null)
            {
                textBox.TextChanged += TextBoxBaseOnTextChanged;
            }
        }
        /// <summary>
        /// Resets the property value of Text if the text does not match a country.
        /// Otherwise raises CountryChanged event on the autocompleted combobox.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="textChangedEventArgs">The text changed event args occurred.</param>
        private void TextBoxBaseOnTextChanged(object sender, TextChangedEventArgs textChangedEventArgs)
        {
            if (Text != null && 
                !Countries.Any(c => c.DisplayName == Text))
            {
                Text = null;
                return;
            }
            var routedEventArgs = new RoutedEventArgs(CountryChangedEvent, this);

            // Raise the event, which will bubble up through the element tree.
            RaiseEvent(routedEventArgs);
        }

        /// <summary>
        /// Finds the visual child.
        /// </summary>
        /// <typeparam name="TChildItem"></typeparam>
        /// <param name="obj">Dependency object.</param>
        /// <returns>Return type of TextBox.</returns>
        private static TChildItem FindVisualChild<TChildItem>(DependencyObject obj)
            where TChildItem : DependencyObject
        {
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                var child = VisualTreeHelper.GetChild(obj, i);

                if (child is TChildItem item)
                    return item;

                var childOfChild = FindVisualChild<TChildItem>(child);

                if (childOfChild != null)
                    return childOfChild;
            }

            return null;
        }
    }
}
