/*
 * Declares an empty static class with no members to call.
 */
namespace ZALNERO.Atlas.Tools
{
    public static class Tools
    {
    }
}
