/*
 * Keeps a static map from view models to the elements that show them, and uses it to find a window
 * to own a dialog, falling back to the main window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace ZALNERO.Atlas.MVVM {
  public static class DialogService {
    private static IDictionary<object, FrameworkElement> ViewModelToViewMapping;
    static DialogService() {
      ViewModelToViewMapping = new Dictionary<object, FrameworkElement>();
    }
    public static void AddMapping(object viewmodel, FrameworkElement view) {
      // Dictionary.Add throws ArgumentException for a view model that is already mapped, which is
      // why the Loaded handler removes the mapping before adding it.
      ViewModelToViewMapping.Add(viewmodel, view);
    }
    public static bool RemoveMapping(object viewmodel) {
      return ViewModelToViewMapping.Remove(viewmodel);
    }
    public static Window GetOwner(object viewmodel) {
      ViewModelToViewMapping.TryGetValue(viewmodel, out FrameworkElement frameworkElement);
      if (frameworkElement is null) {
        return !(Application.Current is null) ? Application.Current.MainWindow : null;
      }
      return frameworkElement as Window ?? Window.GetWindow(frameworkElement);
    }
    public static Window GetOwner(string viewmodel) {
      // Matches the first key whose ToString ends with the text. With the default ToString, which
      // gives the full type name, "ShellViewModel" matches "App.ShellViewModel".
      object key = ViewModelToViewMapping.Keys.FirstOrDefault(k => k.ToString().EndsWith(viewmodel));
      FrameworkElement frameworkElement = null;
      if (key != null) {
        ViewModelToViewMapping.TryGetValue(key, out frameworkElement);
      }
      if (frameworkElement is null) {
        return Application.Current.MainWindow;
      }
      return frameworkElement as Window ?? Window.GetWindow(frameworkElement);
    }
    public static Dictionary<object, FrameworkElement> ViewModelToViewMap() {
      // Returns the live dictionary rather than a copy, so changes made by callers alter the map.
      return (Dictionary<object, FrameworkElement>)ViewModelToViewMapping;
    }
  }
}
