namespace DownloadTool.Controls
{
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.ComponentModel;
    using System.Windows.Forms;

    public class PictureBoxWithInterpolationMode : PictureBox {
        private System.ComponentModel.IContainer components = null;

        public InterpolationMode InterpolationMode {
            get;
            set;
        }

        public PixelOffsetMode PixelOffsetMode {
            get;
            set;
        }

        public PictureBoxWithInterpolationMode() {

            InitializeComponent();
        }

        protected override void OnPaint(PaintEventArgs paintEventArgs)
        {
            paintEventArgs.Graphics.InterpolationMode = InterpolationMode;
            paintEventArgs.Graphics.PixelOffsetMode = PixelOffsetMode;
            base.OnPaint(paintEventArgs);
        }

        // Clean up any resources being used.
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
        }
        #endregion
    }
}
