using System.Drawing;

namespace ZALNERO.Atlas.UI.Properties
{
    /// <summary>
    /// The images this part ships, embedded in the assembly.
    /// </summary>
    internal static class Images
    {
        /// <summary>The picture shown for a patient without one: a light figure on gray.</summary>
        internal static Bitmap avatar_image_light_on_gray_96x96 =>
            new Bitmap(typeof(Images).Assembly.GetManifestResourceStream("ZALNERO.Atlas.UI.Resources.avatar_image_light_on_gray_96x96.png"));
    }
}
