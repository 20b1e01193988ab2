using System.Runtime.CompilerServices;

// The tests drive the processing through the internal file service interface.
[assembly: InternalsVisibleTo("ZALNERO.Atlas.Tests")]
