/*
 * A view model raises RequestMinimize; the wire-up behavior then minimizes its window.
 */
using System;

namespace ZALNERO.Atlas.MVVM {
  public interface IMinimizable {
    event EventHandler RequestMinimize;
  }
}
