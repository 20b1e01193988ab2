/*
 * Holds a title and a view type, creating the WPF user control from that type on the first read of
 * View and reusing that instance afterwards.
 */
using System;
using System.Windows;
using ZALNERO.Atlas.Interface;

namespace ZALNERO.Atlas.Tools.Settings
{
    public class ContentItem : IContentItem
    {
        private readonly Type typeOfView;
        private System.Windows.Controls.UserControl view;
        public string Title { get; set; }

        public System.Windows.Controls.UserControl View
        {
            // The cast throws unless the type derives from UserControl.
            get { return view ?? (view = (System.Windows.Controls.UserControl)Activator.CreateInstance(typeOfView)); }
        }


        public ContentItem(Type typeOfView, string title)
        {
            this.typeOfView = typeOfView;
            Title = title;
        }
    }
}
