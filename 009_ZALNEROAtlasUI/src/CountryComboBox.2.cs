using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ZALNERO.Atlas.Tools;
using TextBox = System.Windows.Controls.TextBox;

namespace ZALNERO.Atlas.UI
{
    public class CountryComboBox : ComboBox, IDisposable
	{
		public static readonly RoutedEvent CountryChangedEvent =
			EventManager.RegisterRoutedEvent("CountryChanged", RoutingStrategy.Bubble,
				typeof(RoutedEventHandler), typeof(CountryComboBox));
		TextBox _textBox;

		/// <summary>
		/// Generate a RegionInfo depending on the Culture.
		/// </summary>
		IEnumerable<RegionInfo> Countries
		{
			// Each access calls GetCountries again, and the text handler enumerates it on every
			// text change.
			get { return HelperMethods.GetCountries(); }
		}

		/// <summary>
		/// CallBack when the Country Selected is changed 
		/// </summary>
		public event RoutedEventHandler CountryChanged
		{
			add { AddHandler(CountryChangedEvent, value); }
			remove { RemoveHandler(CountryChangedEvent, value); }
		}

		/// <summary>
		/// FindResource throws if no ComboBox style is in scope when the control is constructed.
		/// </summary>
		public CountryComboBox()
		{
			// this code fill some data for the ItemsSource
			ItemsSource = Countries;

			// make sure the combobox is in editable mode (has to be)
			IsEditable = true;

			// make sure we can do FindMatchInComboBox to get TextSearch working (is default)
			IsTextSearchEnabled = true;

			// make sure we search against the displaypath attribute of all items
			this.SetValue(TextSearch.TextPathProperty, "DisplayName");

			// make sure we show the attribute in the editable display textbox (is default)
			DisplayMemberPath = "DisplayName";

			//auto selection to first item
			Loaded += OnLoaded;
			
			// this code is to generate the Country Combo Box in the same style as the UI template of the combobox.
			Style = new Style(typeof(CountryComboBox)) { BasedOn = (Style)FindResource(typeof(ComboBox)) };
		}

		public void Dispose()
		{
			// Only the text box found at load time was subscribed, so it is the only one detached
			// here.
			if (_textBox != null)
				_textBox.TextChanged -= TextBoxBaseOnTextChanged;
			this.Loaded -= OnLoaded;
		}

		void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
		{
			var comboBox = sender as ComboBox;
			// The editable text box exists only after the template is applied, hence the lookup on
			// Loaded. If none is found, typed text is never validated.
			_textBox = FindVisualChild<TextBox>(comboBox);
			if (_textBox != null)
				_textBox.TextChanged += TextBoxBaseOnTextChanged;
		}

		void TextBoxBaseOnTextChanged(object sender, TextChangedEventArgs textChangedEventArgs)
		{
			// Only null or a text exactly equal, case included, to a country DisplayName is
			// accepted. Anything else is cleared, including a partly typed name.
			if (Text == null || Countries.Any(c => c.DisplayName == Text))
			{
				var routedEventArgs = new RoutedEventArgs(CountryChangedEvent, this);
				RaiseEvent(routedEventArgs);
			}
			else
				Text = null;
		}

		/// <summary>
		/// Depth-first search that returns the first match in visual-tree order, or null when the
		/// subtree has none.
		/// </summary>
		private static TChildItem FindVisualChild<TChildItem>(DependencyObject obj) where TChildItem : DependencyObject
		{
			
			for (var i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
			{
				var child = VisualTreeHelper.GetChild(obj, i);
				if (child != null && child is TChildItem item)
					return item;
				
				var childItem = FindVisualChild<TChildItem>(child);
				if (childItem != null) return childItem;
			}

			return null;
		}

	}
}
