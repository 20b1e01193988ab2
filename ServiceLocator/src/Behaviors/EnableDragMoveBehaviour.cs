/*
 * Lets a window be moved by dragging: once it has loaded, a left mouse press on it starts
 * DragMove. On any element that is not a Window it does nothing.
 */
using System.Windows;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace ZALNERO.Atlas.MVVM.Behaviors {
  public class EnableDragMoveBehaviour : Behavior<UIElement> {
    protected override void OnAttached() {
      base.OnAttached();
      if (!(AssociatedObject is Window view)) {
        return;
      }
      view.Loaded += (sender, args) => {
        view.MouseLeftButtonDown += (o, e) => {
          if (e.ButtonState == MouseButtonState.Pressed) {
            view.DragMove();
          }
        };
      };
    }
  }
}
