using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace FACons_Torritix
{
    /// <summary>
    /// A borderless form that shows a 32-bit ARGB bitmap as its background, at the bitmap's size.
    /// Managed code only: Mono has no user32/gdi32 layered windows.
    /// </summary>
    public class PerPixelAlphaForm : Form
    {
        public PerPixelAlphaForm()
        {
            FormBorderStyle = FormBorderStyle.None;
        }

        public void SetBitmap(Bitmap bitmap, byte opacity)
        {
            if (bitmap.PixelFormat != PixelFormat.Format32bppArgb)
                throw new ApplicationException("The bitmap must be 32 bits per pixel with an alpha channel.");
            BackgroundImage = bitmap;
            Size = bitmap.Size;
            Opacity = opacity / 255.0;
        }
    }
}
