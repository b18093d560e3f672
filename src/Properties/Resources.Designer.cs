namespace Pelvodor.Properties
{
    using System.Drawing;

    /// <summary>
    /// Images of the plug-in, embedded from the Resources folder.
    /// </summary>
    internal class Resources
    {
        /// <summary>
        /// Icon of the ribbon button; a blank 32x32 placeholder image.
        /// </summary>
        internal static Bitmap PelvodorICS_32
        {
            get
            {
                return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("Pelvodor.Resources.PelvodorICS_32.png"));
            }
        }
    }
}
