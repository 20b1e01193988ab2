/*
 * A view model raises RequestClose to close its window, passing the dialog result.
 */
namespace ZALNERO.Atlas.MVVM {
  public interface ICloseable {
    event DialogClosedEventHandler RequestClose;
  }
}
