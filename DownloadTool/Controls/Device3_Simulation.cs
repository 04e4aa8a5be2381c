/*
 * Draws a fixed-size device frame with rounded corners around a 320 by 480 display panel,
 * switchable between a light and a dark look. The corner region comes from the GDI
 * CreateRoundRectRgn call and is rebuilt whenever Radius or the control's size changes.
 */
namespace DownloadTool.Controls {
    using System;
    using System.Drawing;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Runtime.InteropServices;

    public class Device3_Simulation : System.Windows.Forms.UserControl {
        #region 成員變數定義
        private DisplayPanel_DeviceSimulation displayPanel_DeviceSimulation1;
        #endregion

        #region 外部GDI函數
        [DllImport("gdi32.dll")]
        private static extern IntPtr CreateRoundRectRgn(int nLeftRect, int nTopRect, int nRightRect, int nBottomRect, int nWidthEllipse, int nHeightEllipse);
        #endregion

        private int radius = 36;
        private System.ComponentModel.IContainer components = null;

        public Device3_Simulation() {
            InitializeComponent();
        }

        #region 設定背景顏色，以及螢幕模擬区邊框
        /// <summary>
        /// 1 selects white with a 3D panel border; any other value selects black with no border.
        /// Both controls are repainted right away.
        /// </summary>
        public void SetTheme(int theme) {
            switch (theme) {
                // Light Theme
                case 1:
                    this.BackColor = Color.White;
                    displayPanel_DeviceSimulation1.BorderStyle = BorderStyle.Fixed3D;
                    this.Refresh();
                    displayPanel_DeviceSimulation1.Refresh();
                    break;

                // Dark Theme
                default:
                    this.BackColor = Color.Black;
                    displayPanel_DeviceSimulation1.BorderStyle = BorderStyle.None;
                    this.Refresh();
                    displayPanel_DeviceSimulation1.Refresh();
                    break;
            }
        }
        #endregion
        #region 設定圓角的角度r值

        [Browsable(false)]
        [DefaultValue(36)]
        public int Radius {
            get {
                return radius;
            }
            set {
                radius = value;
                RecreateRegion();
            }
        }
        #endregion
        #region 設定圓角

        /// <summary>
        /// The region covers the whole client rectangle, so the clipped shape follows the current
        /// size.
        /// </summary>
        private void RecreateRegion() {
            // Get the full control rectangle
            Rectangle rect = this.ClientRectangle;

            // Create a region from this rectngle (gdi32 is absent under Mono: the corners stay square)
            try {
                // The radius serves as both ellipse width and height, so the corners are circular
                // arcs, 36 pixels across by default.
                this.Region = Region.FromHrgn(
                    Device3_Simulation.CreateRoundRectRgn(
                        rect.Left, rect.Top, rect.Right, rect.Bottom, Radius, radius));
            } catch (TypeLoadException) { }

            // Cause display update
            this.Invalidate();
        }
        #endregion
        #region 尺寸變更時重建圓角區域，設計模式下略過

        protected override void OnSizeChanged(EventArgs e) {
            // In design mode this returns before calling the base method, so neither the
            // SizeChanged event nor the region rebuild happens there.
            if (Program.IsInDesignMode()) return;

            base.OnSizeChanged(e);
            RecreateRegion();
        }
        #endregion

        #region Clean up any resources being used.
        // Clean up any resources being used.
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region 必須先設定Transparent螢幕模擬区才會透明，必須Transparent Color

        /// <summary>
        /// Equal minimum, maximum and current sizes pin the control at 512 by 654; the panel's
        /// transparent background lets this control's colour show through it.
        /// </summary>
        private void InitializeComponent() {
            this.displayPanel_DeviceSimulation1 = new DownloadTool.DisplayPanel_DeviceSimulation();
            this.SuspendLayout();
            // 
            // displayPanel_DeviceSimulation1
            // 
            this.displayPanel_DeviceSimulation1.BackColor = System.Drawing.Color.Transparent;
            this.displayPanel_DeviceSimulation1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.displayPanel_DeviceSimulation1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.displayPanel_DeviceSimulation1.Location = new System.Drawing.Point(96, 87);
            this.displayPanel_DeviceSimulation1.Margin = new System.Windows.Forms.Padding(4);
            this.displayPanel_DeviceSimulation1.Name = "displayPanel_DeviceSimulation1";
            this.displayPanel_DeviceSimulation1.Size = new System.Drawing.Size(320, 480);
            this.displayPanel_DeviceSimulation1.TabIndex = 0;
            // 
            // Device3_Simulation
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.Controls.Add(this.displayPanel_DeviceSimulation1);
            this.ForeColor = System.Drawing.Color.Transparent;
            this.MaximumSize = new System.Drawing.Size(512, 654);
            this.MinimumSize = new System.Drawing.Size(512, 654);
            this.Name = "Device3_Simulation";
            this.Size = new System.Drawing.Size(512, 654);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
