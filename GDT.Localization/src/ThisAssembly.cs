#pragma warning disable
/// <summary>
/// Constants are fixed at build time from the Git state and shown as compiled, so editing them by
/// hand changes nothing lasting. GitCommitDate is built from a tick count in UTC rather than a
/// string, so it needs no culture-dependent parsing. AssemblyTitle is tied to AssemblyName, so
/// changing the name changes both. IsPublicRelease and IsPrerelease are independent flags; a build
/// can be neither public nor prerelease, as here.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Nerdbank.GitVersioning.Tasks", "3.6.133.12845")]
[global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute()]
internal static class ThisAssembly {
    /// <summary>
    /// A string with the full version number. Typically in the form MAJOR.MINOR.BUILD.REV
    /// </summary>
    internal const string AssemblyInformationalVersion = "0.0.0+ae627f5031";
    /// <summary>
    /// Whether this is a public release.
    /// </summary>
    internal const bool IsPublicRelease = false;
    /// <summary>
    /// A Version object that is friendly for inputting into .NET version and assembly version fields.
    /// Typically of the form MAJOR.MINOR.BUILD.0
    /// </summary>
    internal const string AssemblyVersion = "0.0.0.0";
    /// <summary>
    /// A string similar to <see cref="AssemblyVersion"/> except has an additional VERSION.REVISION component for uniqueness.
    /// </summary>
    internal const string AssemblyFileVersion = "0.0.0.44642";
    /// <summary>
    /// The friendly assembly name
    /// </summary>
    internal const string AssemblyName = "GDT.Localization";
    /// <summary>
    /// The assembly title.
    /// </summary>
    internal const string AssemblyTitle = AssemblyName;
    /// <summary>
    /// The friendly name of the project.
    /// </summary>
    internal const string RootNamespace = "GDT.Localization";
    /// <summary>
    /// The configuration (e.g. Debug or Release).
    /// </summary>
    internal const string AssemblyConfiguration = "Release";
    /// <summary>
    /// The full SHA1 Git commit ID from which this assembly was built.
    /// </summary>
    internal const string GitCommitId = "ae627f503123d13ffe84e48a57aed15415a500b8";
    /// <summary>
    /// The UTC date of the Git commit from which this assembly was built.
    /// </summary>
    internal static readonly System.DateTime GitCommitDate = new System.DateTime(638603466950000000L, System.DateTimeKind.Utc);
    /// <summary>
    /// Whether this is a prerelease.
    /// </summary>
    internal const bool IsPrerelease = false;
}
