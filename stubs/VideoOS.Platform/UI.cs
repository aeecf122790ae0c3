// Stand-in for the host SDK (VideoOS.Platform.UI): the host's icons (blank placeholders) and help panel.
using System.Drawing;
using System.Windows.Forms;
using VideoOS.Platform.Admin;

namespace VideoOS.Platform.UI
{
    public static class Util
    {
        public const int ServerIconIx = 0;
        public const int FolderIconIx = 1;
        public const int PresetIconIx = 2;
        public const int CameraIconIx = 3;
        public const int MetadataIx = 4;

        private static ImageList _imageList;

        public static ImageList ImageList
        {
            get
            {
                if (_imageList == null)
                {
                    _imageList = new ImageList { ImageSize = new Size(16, 16) };
                    // Every index gets a blank 16x16 bitmap, whereas the SDK's list holds the
                    // host's icons.
                    for (int i = 0; i <= MetadataIx; i++)
                        _imageList.Images.Add(new Bitmap(16, 16));
                }
                return _imageList;
            }
        }
    }

    /// <summary>
    /// Shows an image, a title and a content control.
    /// </summary>
    public class HelpUserControl : ItemNodeUserControl
    {
        public HelpUserControl(Image image, string title, UserControl content)
        {
            content.Location = new Point(0, 40);
            Controls.Add(content);
            Controls.Add(new PictureBox { Image = image, Location = new Point(0, 0), Size = new Size(32, 32), SizeMode = PictureBoxSizeMode.Zoom });
            Controls.Add(new Label { Text = title, Location = new Point(40, 8), AutoSize = true, Font = new Font(Font, FontStyle.Bold) });
            Size = new Size(content.Width, content.Height + 40);
        }
    }
}
