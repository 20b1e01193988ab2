namespace ZALNERO.Atlas.Interface
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Windows.Controls;

    /// <summary>
    /// A page of a settings node: its title and the view that shows it.
    /// </summary>
    public interface IContentItem
    {
        string Title { get; set; }

        UserControl View { get; }
    }

    /// <summary>
    /// A node of a settings navigation tree.
    /// </summary>
    public interface IViewNavigatorTreeItem
    {
        Guid Id { get; set; }

        string Name { get; set; }

        bool IsSelected { get; set; }

        bool IsExpanded { get; set; }

        bool IsEnabled { get; set; }

        bool IsConnectionRequired { get; set; }

        bool IsUserRequired { get; set; }

        ObservableCollection<IContentItem> ContentItems { get; set; }

        IViewNavigatorTreeItem Parent { get; }

        ObservableCollection<IViewNavigatorTreeItem> SubItems { get; }
    }

    /// <summary>
    /// The tree of a settings navigation; PropertyChanged tells that the root was replaced.
    /// </summary>
    public interface INavigationModel : INotifyPropertyChanged
    {
        Guid Id { get; }

        IViewNavigatorTreeItem NavigationRoot { get; set; }
    }

    /// <summary>
    /// The node of a settings navigation that is shown now.
    /// </summary>
    public interface INavigationLogic
    {
        Guid Id { get; }

        IViewNavigatorTreeItem CurrentNavigationItem { get; set; }

        event EventHandler CurrentNavigationItemChanged;
    }

    /// <summary>
    /// The settings navigations of the program, by id.
    /// </summary>
    public interface INavigationManager
    {
        INavigationLogic GetNavigationLogic(Guid guid);

        INavigationModel GetNavigationModel(Guid guid);

        void AddNavigation(INavigationLogic navigationLogic, INavigationModel navigationModel);

        bool RemoveNavigation(Guid guid);
    }
}
