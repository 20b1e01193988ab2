/*
 * Chooses the editor of one PropertyValue row of ObjectMetaDataUserControl from the kind of its
 * value: the picture (a File), a date, the gender, or else text. The templates are the control's
 * resources.
 */
using System.Windows;
using System.Windows.Controls;
using File = ZALNERO.Atlas.Adapter.DataService.File;

namespace ZALNERO.Atlas.UI
{
    public class PropertyValueTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (!(item is PropertyValue propertyValue) || !(container is FrameworkElement element))
            {
                return null;
            }

            var key = "TextValueTemplate";
            if (propertyValue.PropertyType == typeof(File))
            {
                key = "ImageValueTemplate";
            }
            else
            {
                switch (UITools.GetFieldType(propertyValue.Name, propertyValue.BaseObjectType))
                {
                    case ColumnDataTypes.DataTypeDateTime:
                        key = "DateValueTemplate";
                        break;
                    case ColumnDataTypes.DataTypeGender:
                        key = "GenderValueTemplate";
                        break;
                }
            }

            return element.FindResource(key) as DataTemplate;
        }
    }
}
