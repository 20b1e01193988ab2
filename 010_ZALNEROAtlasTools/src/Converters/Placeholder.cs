namespace ZALNERO.Atlas.Tools.Converters
{
    internal class Placeholder
    {
    }
}
