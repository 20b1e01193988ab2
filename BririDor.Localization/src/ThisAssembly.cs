using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

/// <summary>
/// Defines assembly-level metadata attributes.
/// </summary>
[GeneratedCode("Nerdbank.GitVersioning.Tasks", "3.6.133.12845")]
[ExcludeFromCodeCoverage]
internal static class ThisAssembly
{
	/// <summary>
	/// The configuration (e.g. Debug, Release) reported by the most recent build.
	/// </summary>
	internal const string AssemblyConfiguration = "Release";

	/// <summary>
	/// The AssemblyFileVersion value as specified or derived from the project's settings.
	/// </summary>
	internal const string AssemblyFileVersion = "0.0.0.44642";

	/// <summary>
	/// The AssemblyInformationalVersion value as specified or derived from the project's settings.
	/// </summary>
	internal const string AssemblyInformationalVersion = "0.0.0+ae627f5031";

	/// <summary>
	/// The AssemblyTitle value as specified or derived from the project's settings.
	/// </summary>
	internal const string AssemblyTitle = AssemblyName;

	/// <summary>
	/// The AssemblyVersion value as specified or derived from the project's settings.
	/// </summary>
	internal const string AssemblyVersion = "0.0.0.0";

	/// <summary>
	/// The date of the commit as reported by the most recent build, or <see cref="DateTime.MinValue"/> if that information isn't available.
	/// </summary>
	internal static readonly DateTime GitCommitDate = new DateTime(638603466950000000L, DateTimeKind.Utc);

	/// <summary>
	/// The commit id of the most recent commit as reported by the most recent build, or an empty string if that information isn't available.
	/// </summary>
	internal const string GitCommitId = "ae627f503123d13ffe84e48a57aed15415a500b8";

	/// <summary>
	/// The value of the project's AssemblyName property.
	/// </summary>
	internal const string AssemblyName = "BririDor.Localization";

	/// <summary>
	/// The value of the project's RootNamespace property.
	/// </summary>
	internal const string RootNamespace = "BririDor.Localization";

	/// <summary>
	/// Indicates whether this build's version is considered a prerelease version or not.
	/// </summary>
	internal const bool IsPrerelease = false;

	/// <summary>
	/// Indicates whether this build's version is considered a public release version or not.
	/// </summary>
	internal const bool IsPublicRelease = false;
}
