using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using Microsoft.Xaml.Behaviors;

namespace ZALNERO.Atlas.MVVM.Behaviors {
  /// <summary>
  /// A behavior designed to set the DataContext of a View as well as wire-up common events
  /// for the closing, maximizing, and minimizing events of a view.
  /// </summary>
  public class AutoWireUpViewModelBehavior : Behavior<UIElement> {
    #region Protected - Overriders
    /// <summary>
    /// Lazy by default, so wiring waits until the application is idle.
    /// </summary>
    protected virtual bool IsLazy => true;
    protected override void OnAttached() {
      base.OnAttached();
      // Skipped when there is no running application, such as in a designer.
      if (Application.Current is null) {
        return;
      }
      //Due to a chicken and egg scenario, assigning the DataContext during DesignTime was causing issues with the call back towards the end with the state there not normally existing during DesignTime. So moving this to the execution of DoWireUp
      if (IsLazy) {
        // A zero-interval timer at ApplicationIdle priority runs DoWireUp once, after loading work
        // settles; the tick handler stops it.
        new DispatcherTimer(TimeSpan.Zero, DispatcherPriority.ApplicationIdle, OnDispatcherTimerTick, Application.Current.Dispatcher);
      } else {
        DoWireUp();
      }
    }
    #endregion
    private void OnDispatcherTimerTick(object dispatcherTimer, EventArgs eventArgs) {
      if (!(dispatcherTimer is DispatcherTimer timer)) {
        return;
      }
      timer.Stop();
      DoWireUp();
    }
    private void DoWireUp() {
      if (!(AssociatedObject is FrameworkElement view)) {
        return;
      }
      string name = view.GetType().Name;
      // Naming rule: a view called FooView resolves the view model registered as FooViewModel.
      string viewModelType = $"{name}Model";
      object viewModel = IoCBuilder.GetInstance(viewModelType);
      view.DataContext = viewModel;
      DialogService.AddMapping(viewModel, view);
      // Removes the mapping on unload so the dialog map does not keep closed views, and adds it
      // again when the view is loaded again.
      view.Unloaded += (s, a) => {
        DialogService.RemoveMapping(viewModel);
      };
      view.Loaded += (s, a) => {
        DialogService.RemoveMapping(viewModel);
        DialogService.AddMapping(viewModel, view);
      };
      Window window = view as Window;
      if (window is null) {
        return;
      }
      if (window.DataContext is ICloseable closeable) {
        closeable.RequestClose += delegate (object o, bool? e) {
          // DialogResult may only be set on a window shown modally, so it is guarded here.
          if (ComponentDispatcher.IsThreadModal) {
            window.DialogResult = e;
          }
          window.Close();
        };
      }
      if (view.DataContext is IMinimizable minimizable) {
        minimizable.RequestMinimize += delegate (object o, EventArgs e) {
          window.WindowState = WindowState.Minimized;
        };
      }
      if (view.DataContext is IMaximizable maximizable) {
        maximizable.RequestMaximize += delegate (object o, EventArgs e) {
          // Toggles between maximised and normal on each request.
          window.WindowState = window.WindowState != WindowState.Maximized ? WindowState.Maximized : WindowState.Normal;
        };
      }
    }
  }
}
