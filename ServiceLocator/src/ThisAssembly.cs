/// <summary>
/// Holds build metadata as compile-time constants: the assembly's name, root namespace, version
/// strings, build configuration and release flags, plus a commit identifier and a UTC commit
/// timestamp stored as ticks.
/// </summary>
internal static class ThisAssembly {
  internal const string AssemblyConfiguration = "Release";
  internal const string AssemblyFileVersion = "2.5.0.11";
  internal const string AssemblyInformationalVersion = "2.5.0.11+ae627f5031";
  internal const string AssemblyName = "ServiceLocator";
  internal const string AssemblyVersion = "2.5.0.0";
  internal const string GitCommitId = "ae627f503123d13ffe84e48a57aed15415a500b8";
  internal static readonly global::System.DateTime GitCommitDate = new global::System.DateTime(638603466950000000, global::System.DateTimeKind.Utc);
  internal const bool IsPrerelease = false;
  internal const bool IsPublicRelease = true;
  internal const string RootNamespace = "ZALNERO.Atlas.MVVM";
}
