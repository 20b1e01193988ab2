/*
 * A view model raises RequestMaximize; the wire-up behavior toggles its window between maximized
 * and normal.
 */
using System;

namespace ZALNERO.Atlas.MVVM {
  public interface IMaximizable {
    event EventHandler RequestMaximize;
  }
}
