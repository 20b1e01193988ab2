/*
 * Wraps one Unity container, created in Service's static constructor, behind static methods that
 * register and resolve types. The assembly scan registers views as FrameworkElement and view
 * models as object, each under its simple type name, which is the name the wire-up behavior
 * resolves. RegisterType(Type) and RegisterInstance(Type) use the full type name instead.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using Unity;
using Unity.Lifetime;

namespace ZALNERO.Atlas.MVVM {
  public static class IoCBuilder {
    #region Public - Methods
    /// <summary>
    /// Refreshed only by RegisterInstance, RegisterInterface and RegisterExternalInstance; the scan
    /// and the RegisterType methods leave it unchanged.
    /// </summary>
    public static int RegistrationCount = 0;
    public static void CollectViewAndViewModelMappings() {
      try {
        // GetCallingAssembly scans the assembly of the method that calls this one, so it must be
        // called from the assembly that holds the views.
        Type[] types = Assembly.GetCallingAssembly().GetTypes();
        foreach (Type type in types) {
          // Case-insensitive suffix match: MainView registers as a FrameworkElement named
          // MainView, and MainViewModel as an object named MainViewModel.
          if (type.Name.EndsWith("View", StringComparison.InvariantCultureIgnoreCase)) {
            Service.IoC.RegisterType(typeof(FrameworkElement), type, type.Name);
          }
          if (type.Name.EndsWith("ViewModel", StringComparison.InvariantCultureIgnoreCase)) {
            Service.IoC.RegisterType(typeof(object), type, type.Name);
          }
        }
      } catch (Exception ex) {
        // Any exception ends the scan but keeps the registrations made before it; with no debugger
        // attached, nothing is reported.
        if (System.Diagnostics.Debugger.IsAttached) {
          if (ex is ReflectionTypeLoadException typeLoadException) {
            var loaderExceptions = typeLoadException.LoaderExceptions;
          }
          System.Diagnostics.Debugger.Break();
        }
      }

    }
    public static void RegisterType(Type t) {
      Service.IoC.RegisterType(typeof(object), t, t.FullName);
    }
    public static void RegisterType<T>() {
      Service.IoC.RegisterType<T>();
    }
    public static void RegisterInstance(Type t) {
      // One instance per container, created on the first resolve and reused afterwards.
      Service.IoC.RegisterType(typeof(object), t, t.FullName, new ContainerControlledLifetimeManager());
      RegistrationCount = Service.IoC.Registrations.Count();
    }
    public static void RegisterInterface<TInterface, TImplementation>()
        where TImplementation : TInterface {
      Service.IoC.RegisterType<TInterface, TImplementation>();
      RegistrationCount = Service.IoC.Registrations.Count();
    }
    public static void RegisterInstance<TInterface>(TInterface instance) {
      Service.IoC.RegisterInstance(instance, new ContainerControlledLifetimeManager());
      RegistrationCount = Service.IoC.Registrations.Count();
    }
    public static void RegisterExternalInstance<TInterface>(object instance) {
      // The cast throws InvalidCastException when the instance is not a TInterface; the container
      // does not dispose it.
      Service.IoC.RegisterInstance((TInterface)instance, new ExternallyControlledLifetimeManager());
      RegistrationCount = Service.IoC.Registrations.Count();
    }
    public static T GetInstance<T>() {
      return Service.IoC.Resolve<T>();
    }
    public static T GetInstance<T>(string className) {
      return Service.IoC.Resolve<T>(className);
    }
    public static object GetInstance(string className) {
      return Service.IoC.Resolve<object>(className);
    }

    #endregion
  }
  internal static class Service {
    #region Public - Readonly properties
    public static readonly IUnityContainer IoC;
    #endregion

    #region Static - Constructors
    static Service() {
      IoC = new UnityContainer();
      // Registering the container in itself lets types that ask for IUnityContainer receive this
      // same container.
      IoC.RegisterInstance(IoC, new ContainerControlledLifetimeManager());
    }
    #endregion
  }
}
