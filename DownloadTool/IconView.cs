/*
 * Wraps a single docked PictureBox that shows one image from an ImageList, and re-raises its
 * clicks and double-clicks as IconClicked and IconDoubleClicked with the IconView as sender.
 * Setting either ImList or ImageIndex redraws through SetPicture, so the two can be set in either
 * order.
 */
using System;
using System.Drawing;
using System.Windows.Forms;


namespace DownloadTool
{
    public partial class IconView : UserControl
    {
        public event EventHandler IconClicked;
        protected virtual void OnIconClicked(EventArgs e)
        {
            if (IconClicked != null)
                this.IconClicked.Invoke(this, e);
        }
        public event EventHandler IconDoubleClicked;
        protected virtual void OnIconDoubleClicked(EventArgs e)
        {
            if (IconDoubleClicked != null)
                this.IconDoubleClicked.Invoke(this, e);
        }

        ImageList _imList = null;
        public ImageList ImList
        {
            get { return _imList; }
            set { _imList = value; SetPicture(); }
        }

        int imageIndex = -1;
        
        public int ImageIndex
        {
            get { return imageIndex; }
            set { imageIndex = value;SetPicture(); }
        }

        /// <summary>
        /// An ImageIndex of -1 clears the picture. A null list or an out-of-range index makes the
        /// lookup throw, and the catch also clears it; for example, index 3 on a two-image list
        /// shows nothing.
        /// </summary>
        private void SetPicture()
        {
            try
            {
                if (imageIndex == -1)
                    pic.Image = null;
                else
                    pic.Image = _imList.Images[imageIndex];
                pic.Invalidate();
            }
            catch
            {
                pic.Image = null;
            }
        }

        public IconView()
        {
            InitializeComponent();
        }

        private void pic_Click(object sender, EventArgs e)
        {
            this.OnIconClicked(e);
        }

        private void pic_DoubleClick(object sender, EventArgs e)
        {
            this.OnIconDoubleClicked(e);
        }
    }
}
