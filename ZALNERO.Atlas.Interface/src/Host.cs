namespace ZALNERO.Atlas.Interface
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    /// <summary>
    /// Which current object a context limits its query to.
    /// </summary>
    public enum DynamicContext
    {
        None,
        Patient,
        Examiner
    }

    /// <summary>
    /// A named query context: the type it queries, an extra search text (Where), its order
    /// (property and "Ascending" or "Descending") and the current object it is limited to.
    /// </summary>
    public interface IContext
    {
        Guid Id { get; }

        string Name { get; }

        Type QueryObjectType { get; }

        IContext Parent { get; }

        IEnumerable<Tuple<string, string>> OrderBy { get; }

        string Where { get; }

        DynamicContext DynamicContext { get; }
    }

    public class Context : IContext
    {
        public Context(Guid id, string name, Type queryObjectType, IContext parent, IEnumerable<Tuple<string, string>> orderBy, string where, DynamicContext dynamicContext)
        {
            Id = id;
            Name = name;
            QueryObjectType = queryObjectType;
            Parent = parent;
            OrderBy = orderBy;
            Where = where;
            DynamicContext = dynamicContext;
        }

        public Guid Id { get; }

        public string Name { get; }

        public Type QueryObjectType { get; }

        public IContext Parent { get; }

        public IEnumerable<Tuple<string, string>> OrderBy { get; }

        public string Where { get; }

        public DynamicContext DynamicContext { get; }
    }

    /// <summary>
    /// The program that hosts a module: the current query context of each type.
    /// </summary>
    public interface IHost
    {
        ObservableCollection<Tuple<Type, IContext>> CurrentContext { get; }

        event EventHandler<ObservableCollection<Tuple<Type, IContext>>> CurrentContextChanged;
    }

    /// <summary>
    /// Records the user's actions, such as switching a list's view.
    /// </summary>
    public interface IAnalyzer
    {
        void Record(object sender, string action, string name);
    }

    /// <summary>
    /// A button of a tool bar.
    /// </summary>
    public interface IButtonToolBarItem
    {
        Guid Id { get; set; }

        string ItemName { get; set; }
    }

    public interface IButtonToolBarItemList
    {
        Guid Id { get; set; }

        IList<IButtonToolBarItem> Items { get; }

        IButtonToolBarItem FindItem(string itemName);
    }
}
