/*
 * Loads an image file and previews it as an RGB565 icon, either flattened onto a chosen background
 * color or with chroma-key transparency cut by an alpha threshold. Load fills the texts, opens
 * OriginalBitmap and sets the option and zoom combos, whose SelectedIndexChanged handlers build
 * the first preview and size picBox. Every preview path starts again from OriginalBitmap and hands
 * its result to ShowPreview, which owns and disposes what picBox shows. Zoom is shared by the
 * mouse wheel and the zoom combo; the wheel only moves the combo, and the combo handler resizes
 * and recenters.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using DownloadTool.Controls;


namespace DownloadTool.Forms
{
	public partial class ImageImportF : Form
	{
		/// <summary>
		/// Values double as item indices of cmbbxImageImportOption, so their order must match the
		/// designer's Items list.
		/// </summary>
		public enum eImageImportOption { Convert_to_RGB_565_Remove_Transparency, Convert_to_RGB_565_ChromaKey_Transparency };

		string ImageFileName;
		Bitmap OriginalBitmap;
		public Color BackgroundColor = Color.White;
		public Color PreviewBackgroundColor = Color.Transparent;
		/// <summary>
		/// Kept in 1..5; the zoom combo index is always Zoom - 1.
		/// </summary>
		float Zoom = 1;

		public ImageImportF(string fname)
		{
			InitializeComponent();
			ImageFileName = fname;

			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			// Manual start position is needed for this Location to be honored; it centers the form
			// on the primary screen.
			this.Location = new Point(Screen.PrimaryScreen.Bounds.Width / 2 - this.Width / 2, Screen.PrimaryScreen.Bounds.Height / 2 - this.Height / 2);
		}

		/// <summary>
		/// Size 0 removes and disposes the background. Otherwise it builds a 2size-square tile with
		/// two filled diagonal squares and two empty ones through which BackColor shows, e.g. size
		/// 10 gives a 20×20 tile filled at (0,0) and (10,10).
		/// </summary>
		void setCheckerBackGround(PictureBoxWithInterpolationMode pb, int size, Color col)
		{
			if (size == 0)
			{
				if (pb.BackgroundImage != null)
				{
					pb.BackgroundImage.Dispose();
					pb.BackgroundImage = null;
				}
			}
			else
			{
				var tileImage = new Bitmap(size * 2, size * 2);
				using (var brush = new SolidBrush(col))
				{
					using (var tileGfx = Graphics.FromImage(tileImage))
					{
						tileGfx.FillRectangle(brush, 0, 0, size, size);
						tileGfx.FillRectangle(brush, size, size, size, size);
					}
				}
				pb.BackgroundImage = tileImage;
				pb.BackgroundImageLayout = ImageLayout.Tile;
			}
		}

		private void ImageImportF_Load(object sender, EventArgs e)
		{
			//Localise interface
			rtbInfo.Text = Properties.Resources.txtImportimageInfoLine0 + "\n\n" +
						Properties.Resources.txtImportimageInfoLine1 + "\n\n" +
						Properties.Resources.txtImportimageInfoLine2;

			 this.Text = Properties.Resources.fImageImportFormText;

			 btnSelectBackColor.Text = Properties.Resources.btChangeIconBackColor;
			 btSelectPreviewBackColor.Text = Properties.Resources.btChangePreviewBackColor;
			 lblResultIconPreview.Text = Properties.Resources.lblResultIconPreview;

			// Round-trips the default color through RGB565 so the preview uses a color that format
			// can hold.
			BackgroundColor = MainVar.RGB565_to_Color(MainVar.Color_to_RGB565(BackgroundColor));
			OriginalBitmap = new Bitmap(ImageFileName);
			picBox.Height = OriginalBitmap.Height;
			picBox.Width = OriginalBitmap.Width;

			btOK.Text = Properties.Resources.fImageImportFormBtnOK;
			btCancel.Text = Properties.Resources.fImageImportFormBtnSkip;
			btAbort.Text = Properties.Resources.fImageImportFormBtnAbort;

			//Update position
			picBox.Left = panelForPicBox.Width / 2 - OriginalBitmap.Width / 2;
			picBox.Top = panelForPicBox.Height / 2 - OriginalBitmap.Height / 2;

			panelForPicBox.MouseWheel += panelForPicBox_MouseWheel;

			cmbbxImageImportOption.Items[(int)eImageImportOption.Convert_to_RGB_565_Remove_Transparency]
							=  Properties.Resources.cbImageImportOptionRemoveTransparency;
			cmbbxImageImportOption.Items[(int)eImageImportOption.Convert_to_RGB_565_ChromaKey_Transparency]
							=  Properties.Resources.cbImageImportOptionChromaKeyTransparency;
			// Index starts at -1, so this assignment fires SelectedIndexChanged and builds the
			// first preview; OriginalBitmap must already be loaded.
			cmbbxImageImportOption.SelectedIndex = (int)eImageImportOption.Convert_to_RGB_565_Remove_Transparency;

			 gbAlphaLevelThreshold.Text = Properties.Resources.gbAlphaChannelThreshold;

			// Also fires the zoom handler, which sizes and centers picBox for Zoom 1.
			cmbbxZoom.SelectedIndex = (int)Zoom - 1;
		}

		/// <summary>
		/// One step per wheel event whatever the delta size; setting the same index again raises no
		/// event.
		/// </summary>
		void panelForPicBox_MouseWheel(object sender, MouseEventArgs e)
		{
			if (e.Delta > 0)
			{
				if (Zoom < 5)
					Zoom++;
			}
			else if (e.Delta < 0)
			{
				if (Zoom > 1)
					Zoom--;
			}

			cmbbxZoom.SelectedIndex = (int)Zoom - 1;
		}

		/// <summary>
		/// Pixels with alpha below the threshold become opaque green (0,255,0), the image is drawn
		/// into an RGB565 bitmap and copied back, then exact green pixels turn transparent. With
		/// threshold 150, an alpha-100 pixel ends transparent; an opaque pure-green pixel in the
		/// source is cut out too.
		/// </summary>
		private void trackBarAlphaLevelThreshold_ValueChanged(object sender, EventArgs e)
		{
			lblAlphaLevelThreshold.Text = trackBarAlphaLevelThreshold.Value.ToString();

			//Process alpha channel
			using var masked = new Bitmap(OriginalBitmap);

			//Create ChromaKey mask
			for (int h = 0; h < masked.Height; h++)
			{
				for (int v = 0; v < masked.Width; v++)
				{
					//Replace pixels below the alpha threshold with the ChromaKey color
					if (masked.GetPixel(v, h).A < trackBarAlphaLevelThreshold.Value)
					{
						masked.SetPixel(v, h, Color.FromArgb(255, 0, 255, 0));
					}
				}
			}

			using var converted = MainVar.NewRgb565Bitmap(masked.Width, masked.Height);

			using (Graphics gr = Graphics.FromImage(converted)) {
				gr.DrawImage(masked, new Rectangle(0, 0, converted.Width, converted.Height));
			}

			//Restore transparency
			//Convert to 8888 and process it
			var restored = new Bitmap(converted);

			for (int h = 0; h < restored.Height; h++)
			{
				for (int v = 0; v < restored.Width; v++)
				{
					Color c = restored.GetPixel(v, h);

					if (c == Color.FromArgb(0, 255, 0))
					{
						//ChromaKey Mask is removed
						restored.SetPixel(v, h, Color.Transparent);
					}
				}
			}

			// Not disposed here because ShowPreview takes ownership.
			ShowPreview(restored);
		}

		/// <summary>Shows the preview and disposes the one it replaces.</summary>
		private void ShowPreview(Image preview)
		{
			// The new image is assigned before the old one is disposed, so picBox never holds a
			// disposed image.
			Image shown = picBox.Image;
			picBox.Image = preview;
			if (shown != null) shown.Dispose();
		}

		/// <summary>
		/// SourceOver blends partly transparent pixels into the cleared background, e.g.
		/// half-transparent red over white gives pink. The caller owns the returned bitmap.
		/// </summary>
		public Bitmap RemoveTransparency(Bitmap src)
		{
			var output = MainVar.NewRgb565Bitmap(src.Size.Width, src.Size.Height);
			using var g = Graphics.FromImage(output);
			g.Clear(BackgroundColor); //Use the background color as the color for the transparent pixels
			g.CompositingMode = CompositingMode.SourceOver;

			g.DrawImage(src, new Rectangle(0, 0, src.Size.Width, src.Size.Height));

			return output;
		}

        void UpdatePreviewBackground()
        {
			if (PreviewBackgroundColor == Color.Transparent)
			{
				// Checker squares grow with Zoom, e.g. Zoom 3 gives 30-pixel squares.
				setCheckerBackGround(picBox, 10 * (int)Zoom, Color.Gray);
				picBox.BackColor = Color.LightGray;
			}
			else
			{
				setCheckerBackGround(picBox, 0, Color.Gray);
				picBox.BackColor = PreviewBackgroundColor;
			}
		}

        private void cmbbxImageImportOption_SelectedIndexChanged(object sender, EventArgs e)
        {
			if (cmbbxImageImportOption.SelectedIndex == (int)eImageImportOption.Convert_to_RGB_565_Remove_Transparency)
			{
				//Remove Transparency
				gbAlphaLevelThreshold.Enabled = false;
				gbAlphaLevelThreshold.Visible = false;

				btnSelectBackColor.Enabled = true;
				btnSelectBackColor.Visible = true;

				btSelectPreviewBackColor.Enabled = false;
				btSelectPreviewBackColor.Visible = false;

				ShowPreview(RemoveTransparency(OriginalBitmap));
			}
			else if (cmbbxImageImportOption.SelectedIndex == (int)eImageImportOption.Convert_to_RGB_565_ChromaKey_Transparency)
			{
				//Change alpha channel
				btnSelectBackColor.Enabled = false;
				btnSelectBackColor.Visible = false;

				gbAlphaLevelThreshold.Enabled = true;
				gbAlphaLevelThreshold.Visible = true;

				btSelectPreviewBackColor.Enabled = true;
				btSelectPreviewBackColor.Visible = true;

				// Called directly because the trackbar value has not changed, so its event would
				// not fire.
				trackBarAlphaLevelThreshold_ValueChanged(this, EventArgs.Empty);

				/* Background for preview */
				UpdatePreviewBackground();
			}
		}

		private void btnSelectBackColor_Click(object sender, EventArgs e)
		{
			if (colorDialog1.ShowDialog() == DialogResult.Cancel) return;

			//Use RGB565 Value to simulate the original color
			BackgroundColor = MainVar.RGB565_to_Color(MainVar.Color_to_RGB565(colorDialog1.Color));

			// Only the remove-transparency preview uses BackgroundColor, so the chroma-key preview
			// is left as is.
			if (cmbbxImageImportOption.SelectedIndex
			== (int)eImageImportOption.Convert_to_RGB_565_Remove_Transparency)
			{
				ShowPreview(RemoveTransparency(OriginalBitmap));
			}
		}

        private void cmbbxZoom_SelectedIndexChanged(object sender, EventArgs e)
        {
			Zoom = cmbbxZoom.SelectedIndex + 1;

			// Example: a 32×32 image at x3 becomes 96×96, centered at Left = 290 - 48 = 242 in the
			// 580-wide panel.
			picBox.Width = Convert.ToInt32(OriginalBitmap.Width * Zoom);
			picBox.Height = Convert.ToInt32(OriginalBitmap.Height * Zoom);

			picBox.Left = panelForPicBox.Width / 2 - picBox.Width / 2;
			picBox.Top = panelForPicBox.Height / 2 - picBox.Height / 2;

			//Redraw
			if (cmbbxImageImportOption.SelectedIndex == (int)eImageImportOption.Convert_to_RGB_565_ChromaKey_Transparency)
			{
				// The checker is rebuilt because its square size depends on Zoom; a solid preview
				// color needs no redraw.
				if (PreviewBackgroundColor == Color.Transparent)
					UpdatePreviewBackground();
			}
        }

        private void btSelectPreviewBackColor_Click(object sender, EventArgs e)
        {
			var r = alphaColorDialog1.ShowDialog();

			// Transparent is taken whatever the dialog returned; any other color only on OK.
			if (alphaColorDialog1.Color == Color.Transparent)
			{
				PreviewBackgroundColor = alphaColorDialog1.Color;
				UpdatePreviewBackground();
			}
			else if (r == DialogResult.OK)
			{
				PreviewBackgroundColor = alphaColorDialog1.Color;
				UpdatePreviewBackground();
			}
		}
	}
}
