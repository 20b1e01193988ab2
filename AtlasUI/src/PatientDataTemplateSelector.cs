/*
 * Chooses how a patient item is shown: a BitmapImage gets ImageTemplate and a string gets
 * StringTemplate from a shared resource dictionary. Anything else gets null, which leaves the
 * default presentation.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace ZALNERO.Atlas.UI
{
    public class PatientDataTemplateSelector : DataTemplateSelector
    {
        private static readonly ResourceDictionary dataTemplateResourceDictionary = new ResourceDictionary();

        public PatientDataTemplateSelector()
        {
            // The dictionary is static, so each new selector points the same shared instance at
            // the same source again.
            dataTemplateResourceDictionary.Source = new Uri("/AtlasUI;component/DataTemplates.xaml", UriKind.RelativeOrAbsolute);
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is BitmapImage)
            {
                return dataTemplateResourceDictionary["ImageTemplate"] as DataTemplate;
            }
            if (item is string)
            {
                return dataTemplateResourceDictionary["StringTemplate"] as DataTemplate;
            }
            return null;
        }
    }
}
