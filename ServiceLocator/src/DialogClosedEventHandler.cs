/*
 * Event signature that carries a nullable dialog result; ICloseable's RequestClose uses it.
 */
using System.Windows;

namespace ZALNERO.Atlas.MVVM {
  public delegate void DialogClosedEventHandler(object sender, bool? dialogResult);
}
