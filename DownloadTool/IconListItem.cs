/*
 * Displays one icon as a list row: a zoomed thumbnail beside a text label. The image comes from a
 * file or from raw bytes. Each constructor loads the image and may replace low-alpha pixels with
 * green or paint it onto a background colour. It then stores the result in the picture box and
 * records a byte-size estimate and the image dimensions. Selecting a row highlights it and clears
 * the selection of its sibling rows. A static flag shared by every instance stops the nested
 * setter calls from recursing.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.IO;

namespace DownloadTool
{
    public  class IconListItem : UserControl
    {
       
        public int IconHeight;
        public int IconWidth;
        public string IconFileName = "";
        public bool ChromaKeyTransparency = false;

        public byte[] RawImageDataLoadedFromBfsFile;
        public bool LoadedFromBfsFile = false;

        /// <summary>
        /// Estimated size in bytes: the length of the image saved as a 16-bit BMP, or the length of
        /// the raw bytes, plus a fixed 2500.
        /// </summary>
        public long IconSize ;
        bool _selected = false;
        int _id = 0;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public IconListItem()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Redraws bm into a 16-bit RGB565 bitmap and saves it as a BMP to a temporary file only to
        /// read the file length. The target size is taken from pic.Image, so pic must already hold
        /// an image. For a 32x32 icon the pixel data is 32*2*32 = 2048 bytes plus the BMP headers,
        /// and 2500 is then added.
        /// </summary>
        private void CalcIconSize(Bitmap bm)
        {
            using Bitmap bm1 = MainVar.NewRgb565Bitmap(pic.Image.Width, pic.Image.Height);
            using (System.Drawing.Graphics gphs = System.Drawing.Graphics.FromImage(bm1))
                gphs.DrawImage(bm, new System.Drawing.Rectangle(0, 0, bm1.Width, bm1.Height));
            string szTempFile = Path.GetTempFileName();
            bm1.Save(szTempFile, System.Drawing.Imaging.ImageFormat.Bmp);
            IconSize = new System.IO.FileInfo(szTempFile).Length;
            File.Delete(szTempFile);
            // The raw-bytes constructor adds the same amount, so estimates from both paths can be
            // compared.
            IconSize += 2500;
        }

        /// <summary>
        /// Any failure while loading is swallowed, which leaves a row with no image, zero size and
        /// an empty file name.
        /// </summary>
        public IconListItem(string fName, int id)
        {
            InitializeComponent();
            try
            {
                Id = id;
                pic.Load(fName);
                // Copied because pic.Image is replaced below; this copy stays the source for the
                // size estimate.
                using Bitmap loadedBitmap = new Bitmap(pic.Image);
                Bitmap bm = MainVar.NewRgb565Bitmap(pic.Image.Width, pic.Image.Height);
                using (System.Drawing.Graphics gphs = System.Drawing.Graphics.FromImage(bm))
                    gphs.DrawImage(loadedBitmap, new System.Drawing.Rectangle(0, 0, bm.Width, bm.Height));

                pic.Image = bm; // new image with conversion to rgb565 to calc size
                CalcIconSize(loadedBitmap);
                IconFileName = Path.GetFileName(fName);
                this.IconHeight = pic.Image.Height;
                this.IconWidth = pic.Image.Width;
            }
            catch { }
        }

        /// <summary>
        /// Pixels with alpha below the threshold become opaque pure green. With a threshold of 128,
        /// a pixel of alpha 100 turns green and one of alpha 200 keeps its colour. A threshold of 0
        /// changes nothing, and 256 turns every pixel green. Unlike the other file constructors,
        /// the shown image keeps its loaded pixel format.
        /// </summary>
        public IconListItem(string fName, int id, int AlphaChannelToChromaColorThreshold)
        {
            InitializeComponent();
            try
            {
                Id = id;
                pic.Load(fName);
                Bitmap bm = new  Bitmap(pic.Image);
                for (int h = 0; h < bm.Height; h++)
                {
                    for (int w = 0; w < bm.Width; w++)
                    {
                        if (bm.GetPixel(w, h).A < AlphaChannelToChromaColorThreshold)
                        {
                            bm.SetPixel(w, h, Color.FromArgb(0, 255, 0));
                        }
                    }
                }
                ChromaKeyTransparency = true;
                pic.Image = bm;
                CalcIconSize(bm);
                IconFileName = Path.GetFileName(fName);
                this.IconHeight = pic.Image.Height;
                this.IconWidth = pic.Image.Width;
            }
            catch { }
        }

        /// <summary>
        /// Fills a 16-bit bitmap with backColor and blends the image over it, so transparent or
        /// partly transparent pixels take on that colour.
        /// </summary>
        public IconListItem(string fName, int id, Color backColor)    // Add background color to specified color
        {
            InitializeComponent();
            try
            {
                Id = id;
                pic.Load(fName);
                Bitmap bm = new Bitmap(pic.Image);
                Bitmap newBitmap = MainVar.NewRgb565Bitmap(pic.Image.Width, pic.Image.Height);
                using (Graphics gr = Graphics.FromImage(newBitmap))
                {
                    gr.Clear(backColor);
                    gr.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
                    gr.DrawImage(bm, new Rectangle(0, 0, bm.Size.Width, bm.Size.Height));
                }
                pic.Image = newBitmap;
                CalcIconSize(newBitmap);
                IconFileName = Path.GetFileName(fName);
                this.IconHeight = pic.Image.Height;
                this.IconWidth = pic.Image.Width;
            }
            catch { }
        }

        /// <summary>
        /// The array is kept by reference, not copied, and the file name is stored as given,
        /// including any path. IconSize is the data length plus 2500, so 4000 bytes gives 6500.
        /// </summary>
        public IconListItem(byte[] RawImageData, string fName)
        {

            InitializeComponent();
            try
            {
                RawImageDataLoadedFromBfsFile = RawImageData;
                IconSize = RawImageData.Length;
                IconSize += 2500; // idarray
                // The image reads from its stream for as long as it lives, so the stream stays open.
                MemoryStream ms = new MemoryStream(RawImageDataLoadedFromBfsFile);
                pic.Image = Image.FromStream(ms, true);
                IconFileName = fName;
                this.IconHeight = pic.Image.Height;
                this.IconWidth = pic.Image.Width;
            }
            catch { }
        }

        public Image Image
        {
            get { return pic.Image; }
        }
        /// <summary>
        /// Setting either true or false repaints the row, then deselects every sibling and focuses
        /// this row. The static listUpdated flag makes the nested setter calls return right after
        /// repainting, so the loop runs only once. The cast in the foreach requires Parent to be
        /// set and to contain only IconListItem controls.
        /// </summary>
        public bool Selected
        {
            get { return _selected; }
            set
            {
                _selected = value;
                if (_selected) this.BackColor = Color.LightBlue;
                else this.BackColor = Color.Transparent;
                Invalidate();
                if (listUpdated) return;
                listUpdated = true;
                foreach (IconListItem il in this.Parent.Controls)
                {
                    if (il != this) il.Selected = false;
                    else il.Focus();
                }
                listUpdated = false;
            }
        }

        /// <summary>
        /// Rebuilds the label as Icon_&lt;id&gt; &lt;width&gt;x&lt;height&gt; &lt;name&gt;, for
        /// example Icon_3 48x48 a.bmp. The label changes only when Id is set, so it shows the size
        /// and name current at that moment.
        /// </summary>
        public int Id
        {
            get { return _id; }
            set
            {
                _id = value;
                txt.Text = "Icon_" + _id.ToString() + " " + IconWidth.ToString() + "x" + IconHeight.ToString()+" "+IconFileName ;
            }
        }
        /// <summary>
        /// Wired to both the label's Click and Enter events, so clicking the row or tabbing onto it
        /// selects it.
        /// </summary>
        private void txt_Enter(object sender, EventArgs e)
        {
            Selected = true;
        }

        /// <summary>
        /// Writes the shown image as a BMP in its current pixel format. Any failure, including
        /// having no image loaded, returns false instead of throwing.
        /// </summary>
        public bool SaveToFile(string fName)
        {
            try
            {
                pic.Image.Save(fName, System.Drawing.Imaging.ImageFormat.Bmp);
                return true;
            }
            catch { return false; }
            
        }


        
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.txt = new System.Windows.Forms.Label();
            this.pic = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pic)).BeginInit();
            this.SuspendLayout();
            // 
            // txt
            // 
            this.txt.BackColor = System.Drawing.Color.Transparent;
            this.txt.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txt.ForeColor = System.Drawing.Color.Black;
            this.txt.Location = new System.Drawing.Point(32, 0);
            this.txt.Name = "txt";
            this.txt.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
            this.txt.Size = new System.Drawing.Size(183, 32);
            this.txt.TabIndex = 1;
            this.txt.Text = "-";
            this.txt.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.txt.Click += new System.EventHandler(this.txt_Enter);
            this.txt.Enter += new System.EventHandler(this.txt_Enter);
            // 
            // pic
            // 
            this.pic.BackColor = System.Drawing.Color.Transparent;
            this.pic.Dock = System.Windows.Forms.DockStyle.Left;
            this.pic.Location = new System.Drawing.Point(0, 0);
            this.pic.Name = "pic";
            this.pic.Size = new System.Drawing.Size(32, 32);
            this.pic.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pic.TabIndex = 0;
            this.pic.TabStop = false;
            // 
            // IconListItem
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.Transparent;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.txt);
            this.Controls.Add(this.pic);
            this.Name = "IconListItem";
            this.Size = new System.Drawing.Size(215, 32);
            ((System.ComponentModel.ISupportInitialize)(this.pic)).EndInit();
            this.ResumeLayout(false);

        }
        private System.Windows.Forms.PictureBox pic;
        private System.Windows.Forms.Label txt;
        private static bool listUpdated;
        #endregion
    }

}
