/*
 * Draws every row of the list box itself: the image from ImageList at the row's left edge, then
 * the row's text moved right by the image width. The rows must be GListBoxItem objects. ImageIndex
 * picks the image and ToString gives the text.
 */
using System.Drawing;
using System.Windows.Forms;

namespace FACons_Torritix
{
    /// <summary>
    /// A list box whose rows show an image from ImageList and then their text.
    /// </summary>
    public class GListBox : ListBox
    {
        public ImageList ImageList { get; set; }

        public GListBox()
        {
            DrawMode = DrawMode.OwnerDrawFixed;
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            // When the list is empty, Index is -1, so only the background and the focus rectangle
            // are drawn.
            if (e.Index >= 0 && e.Index < Items.Count)
            {
                // Every item must be a GListBoxItem, because an item of any other type makes this
                // cast throw.
                GListBoxItem item = (GListBoxItem)Items[e.Index];
                int x = e.Bounds.Left;
                // An image index at or past the image count draws no image, and the text then
                // starts at the row's left edge.
                if (ImageList != null && item.ImageIndex < ImageList.Images.Count)
                {
                    ImageList.Draw(e.Graphics, x, e.Bounds.Top, item.ImageIndex);
                    x += ImageList.ImageSize.Width;
                }
                using (Brush brush = new SolidBrush(e.ForeColor))
                    e.Graphics.DrawString(item.ToString(), e.Font, brush, x, e.Bounds.Top);
            }
            e.DrawFocusRectangle();
        }

        public class GListBoxItem
        {
            private string text;
            public int ImageIndex;

            public GListBoxItem(string text, int imageIndex)
            {
                this.text = text;
                ImageIndex = imageIndex;
            }

            public override string ToString()
            {
                return text;
            }
        }
    }
}
