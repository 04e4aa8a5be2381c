namespace DownloadTool
{
    partial class FwUpdateFoundDeviceListF
    {
        /// <summary> 
        /// Обязательная переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором форм Windows

        /// <summary> 
        /// Требуемый метод для поддержки конструктора — не изменяйте 
        /// содержимое этого метода с помощью редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FwUpdateFoundDeviceListF));
            this.fdGrid = new System.Windows.Forms.DataGridView();
            this.fadr = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.finfo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.fdGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // fdGrid
            // 
            this.fdGrid.AllowUserToAddRows = false;
            this.fdGrid.AllowUserToDeleteRows = false;
            this.fdGrid.AllowUserToResizeRows = false;
            this.fdGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.fdGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.fadr,
            this.finfo});
            this.fdGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.fdGrid.Location = new System.Drawing.Point(0, 0);
            this.fdGrid.Name = "fdGrid";
            this.fdGrid.ReadOnly = true;
            this.fdGrid.RowHeadersVisible = false;
            this.fdGrid.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.fdGrid.Size = new System.Drawing.Size(254, 278);
            this.fdGrid.TabIndex = 0;
            // 
            // fadr
            // 
            this.fadr.HeaderText = "Address";
            this.fadr.Name = "fadr";
            this.fadr.ReadOnly = true;
            // 
            // finfo
            // 
            this.finfo.HeaderText = "Device SW/HW/FS";
            this.finfo.Name = "finfo";
            this.finfo.ReadOnly = true;
            this.finfo.Width = 150;
            // 
            // FwUpdateFoundDeviceListF
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(254, 278);
            this.Controls.Add(this.fdGrid);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FwUpdateFoundDeviceListF";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Found devices";
            this.Load += new System.EventHandler(this.FwUpdateFoundDeviceListF_Load);
            ((System.ComponentModel.ISupportInitialize)(this.fdGrid)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.DataGridView fdGrid;
        private System.Windows.Forms.DataGridViewTextBoxColumn fadr;
        private System.Windows.Forms.DataGridViewTextBoxColumn finfo;
    }
}
