/*
 * Loads the images embedded in the assembly by their manifest resource names. Each property opens
 * the stream again on every access, so each access returns a new Icon or Bitmap that belongs to
 * the caller.
 */
using System.Drawing;
using System.IO;

namespace FACons_Torritix.Properties
{
    /// <summary>
    /// The images embedded in the assembly from the Resources folder.
    /// </summary>
    internal static class Resources
    {
        private static Stream Open(string name)
        {
            // Names are used exactly as given. An unknown name makes GetManifestResourceStream
            // return null, and the Icon and Bitmap constructors reject that.
            return typeof(Resources).Assembly.GetManifestResourceStream(name);
        }

        internal static Icon App { get { return new Icon(Open("App.ico")); } }
        internal static Bitmap guiBG { get { return new Bitmap(Open("guiBG.png")); } }
        internal static Bitmap Sphere { get { return new Bitmap(Open("Sphere.png")); } }
        internal static Bitmap configButtonimg { get { return new Bitmap(Open("configButtonimg.png")); } }
        internal static Bitmap configButtonimgOver { get { return new Bitmap(Open("configButtonimgOver.png")); } }
        internal static Bitmap baseButtonimg140 { get { return new Bitmap(Open("baseButtonimg140.png")); } }
        internal static Bitmap baseButtonimgOver140 { get { return new Bitmap(Open("baseButtonimgOver140.png")); } }
    }
}
