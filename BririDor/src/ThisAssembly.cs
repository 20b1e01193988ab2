/*
 * Serves fixed build facts as internal constants, so code in the same assembly reads them
 * directly, with no reflection and no state to set up.
 */
using System;

static class ThisAssembly
{
  internal const string AssemblyConfiguration = "Release";
  internal const string AssemblyFileVersion = "0.0.0.44642";
  internal const string AssemblyInformationalVersion = "0.0.0+ae627f5031";
  internal const string AssemblyName = "BririDor";
  internal const string AssemblyVersion = "0.0.0.0";
  internal const string GitCommitId = "ae627f503123d13ffe84e48a57aed15415a500b8";
  /// <summary>
  /// DateTime cannot be const, so this is static readonly; the number counts 100-nanosecond ticks
  /// from the start of year one, marked as UTC.
  /// </summary>
  internal static readonly System.DateTime GitCommitDate = new System.DateTime(638603466950000000L, System.DateTimeKind.Utc);
  internal const bool IsPrerelease = false;
  internal const bool IsPublicRelease = false;
  internal const string RootNamespace = "SELDAVEX.Common.UI";
}
