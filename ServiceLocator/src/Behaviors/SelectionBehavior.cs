/*
 * Keeps a ListView's selection and an attached ObservableCollection<object> in step in both
 * directions. Setting Initialize subscribes to the list's SelectionChanged and to the current
 * collection's CollectionChanged. The collection handler is kept in a private attached property so
 * that OnSelectedItemsChanged can move it to each new collection. The list's Tag string acts as a
 * shared guard, and any other value in Tag is overwritten: "Updating" while code writes one side,
 * "NotUpdated" when the new collection came from the list itself, and "Updated" once a sync ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ZALNERO.Atlas.MVVM.Behaviors {
  public class SelectionBehavior {
    #region Dependency Properties
    //Bind its value to a collection or use the value as is
    public static readonly DependencyProperty SelectedItemsProperty = DependencyProperty.RegisterAttached("SelectedItems", typeof(ObservableCollection<object>), typeof(SelectionBehavior), new FrameworkPropertyMetadata(null, OnSelectedItemsChanged) { BindsTwoWayByDefault = true });
    /// <summary>
    /// Changing this from its default of false runs InitializeBehaviour, which acts only on
    /// ListView elements.
    /// </summary>
    public static readonly DependencyProperty InitializeProperty = DependencyProperty.RegisterAttached("Initialize", typeof(bool), typeof(SelectionBehavior), new FrameworkPropertyMetadata(false, InitializeBehaviour));
    // The list's handler of its collection's changes, moved to each collection assigned later.
    private static readonly DependencyProperty CollectionChangedHandlerProperty = DependencyProperty.RegisterAttached("CollectionChangedHandler", typeof(NotifyCollectionChangedEventHandler), typeof(SelectionBehavior), new PropertyMetadata(null));
    #endregion
    #region AttachedProperty Getter-Setter
    public static ObservableCollection<object> GetSelectedItems(DependencyObject d) {
      // With no collection set, a new empty collection is returned on each call and is not stored
      // on the element.
      return d.GetValue(SelectedItemsProperty) as ObservableCollection<object> ?? new ObservableCollection<object>();
    }
    public static void SetSelectedItems(DependencyObject d, ObservableCollection<object> value) {
      d.SetValue(SelectedItemsProperty, value);
      // SetValue runs OnSelectedItemsChanged only when the instance differs; UpdateSelectedItems
      // then pushes the collection into the list either way.
      UpdateSelectedItems(d, value);
    }
    private static void InitializeBehaviour(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      if (!(d is ListView _listView)) {
        return;
      }
      _listView.SelectionChanged += delegate (object sender, SelectionChangedEventArgs args) {
        if (_listView.Tag?.ToString() == "Updating") {
          return;
        }
        // A user selection is copied into a new collection. Marking "NotUpdated" first makes
        // OnSelectedItemsChanged skip writing that copy back, and UpdateSelectedItems then finds
        // the list already matching and sets "Updated".
        _listView.Tag = "NotUpdated";
        ReSetSelectedItems(_listView);
      };
      // Watches the collection present now; OnSelectedItemsChanged moves the handler to a
      // collection assigned later.
      NotifyCollectionChangedEventHandler collectionChanged = delegate (object a, NotifyCollectionChangedEventArgs k) {
        // Reads the current collection when the event fires rather than capturing one, so it stays
        // correct after the collection is replaced.
        UpdateSelectedItems(d, GetSelectedItems(d));
      };
      d.SetValue(CollectionChangedHandlerProperty, collectionChanged);
      GetSelectedItems(d).CollectionChanged += collectionChanged;
    }
    public static void SetInitialize(DependencyObject d, bool value) {
      bool initialized = (bool)d.GetValue(InitializeProperty);
      // Once the value is true, later calls are ignored, so this setter attaches the handlers only
      // once.
      if (!initialized)
        d.SetValue(InitializeProperty, value);
    }
    public static void UpdateSelectedItems(DependencyObject d, IList<object> value) {
      if (!(d is ListView _listView)) {
        return;
      }
      if (_listView.SelectedItems == null) {
        return;
      }
      // Writing the selection below raises SelectionChanged; the "Updating" mark makes that
      // handler, and any nested call here, return at once.
      if (_listView.Tag?.ToString() == "Updating") {
        return;
      }
      _listView.Tag = "Updating";
      if (_listView.SelectionMode == SelectionMode.Single) {
        // Single mode takes only the first item: [B] selects B, and an empty collection clears the
        // selection.
        if (!_listView.Items.Contains(value.FirstOrDefault())) {
          _listView.SelectedItem = null;
        }
        _listView.SelectedItem = value.Count != 0 ? value.FirstOrDefault() : null;
      } else {
        // Multiple mode applies only the differences: with {A, B} selected and the collection [B,
        // C], A is removed and C is added. ToList snapshots each difference before the selection
        // changes.
        foreach (object x in _listView.SelectedItems.Cast<object>().Except(value).ToList()) {
          _listView.SelectedItems.Remove(x);
        }

        foreach (object x in value.Except(_listView.SelectedItems.Cast<object>()).ToList()) {
          _ = _listView.SelectedItems.Add(x);
        }
      }
      _listView.Tag = "Updated";
    }
    private static void OnSelectedItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      if (!(d is ListView _listView)) {
        return;
      }
      // The stored handler exists only after Initialize has run; it is moved from the old
      // collection to the new one.
      if (d.GetValue(CollectionChangedHandlerProperty) is NotifyCollectionChangedEventHandler collectionChanged) {
        if (e.OldValue is ObservableCollection<object> oldItems) {
          oldItems.CollectionChanged -= collectionChanged;
        }
        if (e.NewValue is ObservableCollection<object> newItems) {
          newItems.CollectionChanged += collectionChanged;
        }
      }
      bool updating = _listView.Tag?.ToString() == "Updating";
      bool notUpdated = _listView.Tag?.ToString() == "NotUpdated";
      // Skipped while a sync is running, or when the collection was just copied from the list, so
      // there is nothing to push back.
      if (updating || notUpdated) {
        return;
      }
      _listView.Tag = "Updating";
      if (_listView.SelectionMode == SelectionMode.Single) {
        _listView.SelectedItem = GetSelectedItems(_listView).Count != 0 ? GetSelectedItems(_listView).FirstOrDefault() : null;
      } else {
        // Rebuilds the multiple selection from scratch; each Add raises SelectionChanged, which
        // returns early under the "Updating" mark.
        _listView.SelectedItems.Clear();

        foreach (object k in GetSelectedItems(_listView)) {
          _ = _listView.SelectedItems.Add(k);
        }
      }
      _listView.Tag = "Updated";
    }
    private static void ReSetSelectedItems(ListView listView) {
      if (listView == null) {
        return;
      }
      if (listView.Tag?.ToString() == "Updating") {
        return;
      }
      List<object> itemList = listView.SelectedItems.Cast<object>().ToList();
      // A fresh instance makes SetValue see a changed value and raise OnSelectedItemsChanged.
      SetSelectedItems(listView, new ObservableCollection<object>(itemList));
    }
    private static void MinimumOperationsSyncronize(IList<object> dPSelectedItems, IList listViewSelectedItems) {
      if (dPSelectedItems == null || listViewSelectedItems == null) {
        return;
      }
      if (listViewSelectedItems.Count == 0) {
        if (dPSelectedItems.Count == 0) {
          return;
        }
        dPSelectedItems.Clear();
        return;
      }
      if (dPSelectedItems.Count == 0) {
        foreach (object k in listViewSelectedItems) {
          dPSelectedItems.Add(k);
        }
        return;
      }

      List<object> toAdd = new List<object>(), toDelete = new List<object>();
      foreach (object k in listViewSelectedItems) {
        if (!dPSelectedItems.Contains(k)) {
          toAdd.Add(k);
        }
      }

      foreach (object k in dPSelectedItems) {
        if (!listViewSelectedItems.Contains(k)) {
          toDelete.Add(k);
        }
      }

      if (dPSelectedItems.Count == 1 && listViewSelectedItems.Count == 1
          && toAdd.Count == 1 && toDelete.Count == 1) {
        dPSelectedItems[0] = listViewSelectedItems[0];
        return;
      }
      foreach (object k in toDelete) {
        _ = dPSelectedItems.Remove(k);
      }
      foreach (object k in toAdd) {
        dPSelectedItems.Add(k);
      }
    }
    #endregion
  }
}
