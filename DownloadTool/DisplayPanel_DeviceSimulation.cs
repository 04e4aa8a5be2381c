/*
 * Shows the simulated device screen inside a WinForms control and forwards mouse input to it. On
 * Load the control hands ReadyToFlush to native code as its callback and starts a 10 ms timer;
 * each tick runs LV_Process and, once a frame has been built, swaps it into BackgroundImage and
 * disposes the one it replaces. ReadyToFlush copies the native 16-bit frame into a byte buffer and
 * turns it into a Bitmap scaled by MainVar.ScreenScale. The buffer, ready flag, bitmap and
 * callback are static, so every instance shares them.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DownloadTool
{
    public class DisplayPanel_DeviceSimulation : UserControl
    {
        /// <summary>
        /// Cleared while ReadyToFlush builds a frame and set once the bitmap is assigned; after the
        /// first frame it stays true and the tick relies on the reference check instead.
        /// </summary>
        private static bool frameBuffer_ready = false;
        /// <summary>
        /// Two bytes per pixel, sized once at type load; a 320×480 device needs 307,200 bytes.
        /// </summary>
        private static Byte[] frameBuffer = new Byte[MainVar.DevWidth * MainVar.DevHeight * 2];
        /// <summary>
        /// Static reference that keeps the callback delegate from being collected while native code
        /// holds its pointer.
        /// </summary>
        private static DeviceSimulation.FPtr keepaliveFlushCallback = null;

        private System.Windows.Forms.Timer updateTimer;
        private System.ComponentModel.IContainer components = null;

        public DisplayPanel_DeviceSimulation()
        {
            // In the designer no components or native calls are set up, so updateTimer stays null;
            // Load and Tick check design mode as well.
            if (Program.IsInDesignMode())
                return;
            InitializeComponent();
            this.MinimumSize = new Size(MainVar.DevWidth, MainVar.DevHeight);
        }

        /// <summary>
        /// The int argument is ignored; the flag is dropped before the buffer is refilled and
        /// raised only after the new bitmap is stored.
        /// </summary>
        public static void ReadyToFlush(int value)
        {
            frameBuffer_ready = false;
            DeviceSimulation.LV_Flush(frameBuffer);
            backgroundImage = CreateBitmapFromBytes(frameBuffer, MainVar.DevWidth, MainVar.DevHeight);
            frameBuffer_ready = true;

        }

        private static Bitmap backgroundImage = null;

        /// <summary>
        /// Locks the bitmap, copies the raw bytes from Scan0, and falls back to another conversion
        /// if locking fails.
        /// </summary>
        private static Bitmap CreateBitmapFromBytes(byte[] pixelValues, int width, int height)
        {
           

            Bitmap bitmap = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format16bppRgb565);


            System.Drawing.Imaging.BitmapData bmpData = null;
            try
            {
                // 锁定位图内存
                Rectangle rect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
                bmpData = bitmap.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadWrite, bitmap.PixelFormat);
                IntPtr ptr = bmpData.Scan0;
                System.Runtime.InteropServices.Marshal.Copy(pixelValues, 0, ptr, pixelValues.Length);
            }
            catch
            {
                // libgdiplus (Mono) cannot lock an RGB565 bitmap.
                bitmap.Dispose();
                // bmpData is reset so the finally block does not unlock a bitmap that was just
                // disposed.
                bitmap = DisplayPanel.FrameToBitmap(pixelValues);
                bmpData = null;
            }
            finally
            {
                if (bmpData != null)
                    bitmap.UnlockBits(bmpData);
                // For example, a scale of 1.5 turns 320×480 into 480×720, truncated by the int
                // casts; the unscaled bitmap is disposed once the copy exists.
                if (MainVar.ScreenScale != 1.0f)
                {
                    Size size = new Size((int)(bitmap.Width * MainVar.ScreenScale), (int)(bitmap.Height * MainVar.ScreenScale));
                    Bitmap unscaled = bitmap;
                    bitmap = new Bitmap(unscaled, size);
                    unscaled.Dispose();
                    using Graphics g = Graphics.FromImage(bitmap);
                }

            }

            return bitmap;
        }

        private void DisplayPanel_DeviceSimulation_Load(object sender, EventArgs e)
        {
            if (Program.IsInDesignMode())
                return;
            this.DoubleBuffered = true;
            // Stored in the static field before being passed, so the delegate outlives this call.
            keepaliveFlushCallback = new DeviceSimulation.FPtr(ReadyToFlush);
            DeviceSimulation.LV_Init(keepaliveFlushCallback);
            // The timer starts only after init, so LV_Process never runs before it.
            updateTimer.Enabled = true;

        }

        private void updateTimer_Tick(object sender, EventArgs e)
        {
            if (Program.IsInDesignMode())
                return;
            DeviceSimulation.LV_Process();
            // The new image is assigned before the old one is disposed, so the control never
            // points at a disposed image.
            if (frameBuffer_ready && this.BackgroundImage != backgroundImage)
            {
                Image shown = this.BackgroundImage;
                this.BackgroundImage = backgroundImage;
                if (shown != null) shown.Dispose();
            }
        }

        private void DisplayPanel_DeviceSimulation_MouseDown(object sender, MouseEventArgs e)
        {
            // Dividing maps control pixels to device pixels; with a factor of 2 a click at (100,
            // 60) becomes (50, 30).
            DeviceSimulation.LV_SendMouseEvent((int)(e.X / MainVar.GetScalingFactor()), (int)(e.Y / MainVar.GetScalingFactor()), 1);
        }

        private void DisplayPanel_DeviceSimulation_MouseUp(object sender, MouseEventArgs e)
        {
            DeviceSimulation.LV_SendMouseEvent((int)(e.X / MainVar.GetScalingFactor()), (int)(e.Y / MainVar.GetScalingFactor()), 0);
        }


        private void DisplayPanel_DeviceSimulation_MouseMove(object sender, MouseEventArgs e)
        {
            // Moves with no button held are not sent; drags go as presses at the new position.
            if (e.Button == MouseButtons.Left)
            {
                DeviceSimulation.LV_SendMouseEvent((int)(e.X / MainVar.GetScalingFactor()), (int)(e.Y / MainVar.GetScalingFactor()), 1);
            }
        }

        /// <summary>
        /// The container owns the timer, so disposing it stops the ticks; the static buffer and
        /// bitmap stay.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if ((disposing) && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets the 10 ms tick and a 320×480 default size; the constructor then sets MinimumSize to
        /// the device size.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            updateTimer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // updateTimer
            // 
            updateTimer.Interval = 10;
            updateTimer.Tick += updateTimer_Tick;
            // 
            // DisplayPanel_DeviceSimulation
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "DisplayPanel_DeviceSimulation";
            this.Size = new System.Drawing.Size(320, 480);
            this.Load += new System.EventHandler(this.DisplayPanel_DeviceSimulation_Load);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DisplayPanel_DeviceSimulation_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.DisplayPanel_DeviceSimulation_MouseMove);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.DisplayPanel_DeviceSimulation_MouseUp);
            this.ResumeLayout(false);

        }



    }
}
