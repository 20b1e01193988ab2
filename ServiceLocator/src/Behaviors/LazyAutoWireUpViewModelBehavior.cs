/*
 * Keeps IsLazy true, so wire-up runs on an application-idle dispatcher tick.
 */
namespace ZALNERO.Atlas.MVVM.Behaviors {
  public class LazyAutoWireUpViewModelBehavior : AutoWireUpViewModelBehavior {
    protected override bool IsLazy => true;
  }
}
