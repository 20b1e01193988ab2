namespace SELDAVEX.Common.UI.Converters
{
    internal class Placeholder
    {
    }
}
