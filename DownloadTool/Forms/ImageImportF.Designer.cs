namespace DownloadTool.Forms
{
	partial class ImageImportF
	{
		/// <summary>
		/// Variable nécessaire au concepteur.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Nettoyage des ressources utilisées.
		/// </summary>
		/// <param name="disposing">true si les ressources managées doivent être supprimées ; sinon, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Code généré par le Concepteur Windows Form

		/// <summary>
		/// Méthode requise pour la prise en charge du concepteur - ne modifiez pas
		/// le contenu de cette méthode avec l'éditeur de code.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImageImportF));
			this.btCancel = new System.Windows.Forms.Button();
			this.btOK = new System.Windows.Forms.Button();
			this.btAbort = new System.Windows.Forms.Button();
			this.cmbbxImageImportOption = new System.Windows.Forms.ComboBox();
			this.trackBarAlphaLevelThreshold = new System.Windows.Forms.TrackBar();
			this.panelForPicBox = new System.Windows.Forms.Panel();
			this.lblResultIconPreview = new System.Windows.Forms.Label();
			this.btSelectPreviewBackColor = new System.Windows.Forms.Button();
			this.cmbbxZoom = new System.Windows.Forms.ComboBox();
			this.picBox = new DownloadTool.Controls.PictureBoxWithInterpolationMode();
			this.lblAlphaLevelThreshold = new System.Windows.Forms.Label();
			this.btnSelectBackColor = new System.Windows.Forms.Button();
			this.colorDialog1 = new System.Windows.Forms.ColorDialog();
			this.rtbInfo = new System.Windows.Forms.RichTextBox();
			this.alphaColorDialog1 = new AlphaColorDialog();
			this.gbAlphaLevelThreshold = new System.Windows.Forms.GroupBox();
			((System.ComponentModel.ISupportInitialize)(this.trackBarAlphaLevelThreshold)).BeginInit();
			this.panelForPicBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.picBox)).BeginInit();
			this.gbAlphaLevelThreshold.SuspendLayout();
			this.SuspendLayout();
			// 
			// btCancel
			// 
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.Location = new System.Drawing.Point(225, 596);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(160, 32);
			this.btCancel.TabIndex = 0;
			this.btCancel.Text = "Skip icon import";
			this.btCancel.UseVisualStyleBackColor = true;
			// 
			// btOK
			// 
			this.btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btOK.Location = new System.Drawing.Point(12, 596);
			this.btOK.Name = "btOK";
			this.btOK.Size = new System.Drawing.Size(160, 32);
			this.btOK.TabIndex = 1;
			this.btOK.Text = "Import icon";
			this.btOK.UseVisualStyleBackColor = true;
			// 
			// btAbort
			// 
			this.btAbort.DialogResult = System.Windows.Forms.DialogResult.Abort;
			this.btAbort.Location = new System.Drawing.Point(432, 596);
			this.btAbort.Name = "btAbort";
			this.btAbort.Size = new System.Drawing.Size(160, 32);
			this.btAbort.TabIndex = 2;
			this.btAbort.Text = "Abort import";
			this.btAbort.UseVisualStyleBackColor = true;
			// 
			// cmbbxImageImportOption
			// 
			this.cmbbxImageImportOption.ForeColor = System.Drawing.SystemColors.WindowText;
			this.cmbbxImageImportOption.FormattingEnabled = true;
			this.cmbbxImageImportOption.Items.AddRange(new object[] {
            "Remove transparency",
            "Convert to chroma key transparency"});
			this.cmbbxImageImportOption.Location = new System.Drawing.Point(12, 132);
			this.cmbbxImageImportOption.Name = "cmbbxImageImportOption";
			this.cmbbxImageImportOption.Size = new System.Drawing.Size(580, 21);
			this.cmbbxImageImportOption.TabIndex = 5;
			this.cmbbxImageImportOption.SelectedIndexChanged += new System.EventHandler(this.cmbbxImageImportOption_SelectedIndexChanged);
			// 
			// trackBarAlphaLevelThreshold
			// 
			this.trackBarAlphaLevelThreshold.LargeChange = 25;
			this.trackBarAlphaLevelThreshold.Location = new System.Drawing.Point(6, 17);
			this.trackBarAlphaLevelThreshold.Maximum = 255;
			this.trackBarAlphaLevelThreshold.Minimum = 1;
			this.trackBarAlphaLevelThreshold.Name = "trackBarAlphaLevelThreshold";
			this.trackBarAlphaLevelThreshold.Size = new System.Drawing.Size(526, 45);
			this.trackBarAlphaLevelThreshold.TabIndex = 6;
			this.trackBarAlphaLevelThreshold.TickFrequency = 24;
			this.trackBarAlphaLevelThreshold.Value = 150;
			this.trackBarAlphaLevelThreshold.ValueChanged += new System.EventHandler(this.trackBarAlphaLevelThreshold_ValueChanged);
			// 
			// panelForPicBox
			// 
			this.panelForPicBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panelForPicBox.Controls.Add(this.lblResultIconPreview);
			this.panelForPicBox.Controls.Add(this.btSelectPreviewBackColor);
			this.panelForPicBox.Controls.Add(this.cmbbxZoom);
			this.panelForPicBox.Controls.Add(this.picBox);
			this.panelForPicBox.Location = new System.Drawing.Point(12, 174);
			this.panelForPicBox.Name = "panelForPicBox";
			this.panelForPicBox.Size = new System.Drawing.Size(580, 320);
			this.panelForPicBox.TabIndex = 7;
			// 
			// lblResultIconPreview
			// 
			this.lblResultIconPreview.AutoSize = true;
			this.lblResultIconPreview.Location = new System.Drawing.Point(5, 5);
			this.lblResultIconPreview.Name = "lblResultIconPreview";
			this.lblResultIconPreview.Size = new System.Drawing.Size(114, 13);
			this.lblResultIconPreview.TabIndex = 14;
			this.lblResultIconPreview.Text = "Resulting icon preview";
			// 
			// btSelectPreviewBackColor
			// 
			this.btSelectPreviewBackColor.Enabled = false;
			this.btSelectPreviewBackColor.Location = new System.Drawing.Point(463, 258);
			this.btSelectPreviewBackColor.Name = "btSelectPreviewBackColor";
			this.btSelectPreviewBackColor.Size = new System.Drawing.Size(112, 57);
			this.btSelectPreviewBackColor.TabIndex = 12;
			this.btSelectPreviewBackColor.Text = "Change transparent pixels preview color";
			this.btSelectPreviewBackColor.UseVisualStyleBackColor = true;
			this.btSelectPreviewBackColor.Visible = false;
			this.btSelectPreviewBackColor.Click += new System.EventHandler(this.btSelectPreviewBackColor_Click);
			// 
			// cmbbxZoom
			// 
			this.cmbbxZoom.FormattingEnabled = true;
			this.cmbbxZoom.Items.AddRange(new object[] {
            "x1",
            "x2",
            "x3",
            "x4",
            "x5"});
			this.cmbbxZoom.Location = new System.Drawing.Point(463, 5);
			this.cmbbxZoom.Name = "cmbbxZoom";
			this.cmbbxZoom.Size = new System.Drawing.Size(112, 21);
			this.cmbbxZoom.TabIndex = 11;
			this.cmbbxZoom.SelectedIndexChanged += new System.EventHandler(this.cmbbxZoom_SelectedIndexChanged);
			// 
			// picBox
			// 
			this.picBox.BackColor = System.Drawing.Color.LightGray;
			this.picBox.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
			this.picBox.Location = new System.Drawing.Point(172, 30);
			this.picBox.Name = "picBox";
			this.picBox.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Half;
			this.picBox.Size = new System.Drawing.Size(246, 257);
			this.picBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.picBox.TabIndex = 0;
			this.picBox.TabStop = false;
			// 
			// lblAlphaLevelThreshold
			// 
			this.lblAlphaLevelThreshold.AutoSize = true;
			this.lblAlphaLevelThreshold.Location = new System.Drawing.Point(538, 35);
			this.lblAlphaLevelThreshold.Name = "lblAlphaLevelThreshold";
			this.lblAlphaLevelThreshold.Size = new System.Drawing.Size(25, 13);
			this.lblAlphaLevelThreshold.TabIndex = 8;
			this.lblAlphaLevelThreshold.Text = "128";
			// 
			// btnSelectBackColor
			// 
			this.btnSelectBackColor.Location = new System.Drawing.Point(225, 520);
			this.btnSelectBackColor.Name = "btnSelectBackColor";
			this.btnSelectBackColor.Size = new System.Drawing.Size(160, 42);
			this.btnSelectBackColor.TabIndex = 9;
			this.btnSelectBackColor.Text = "Select icon background color";
			this.btnSelectBackColor.UseVisualStyleBackColor = true;
			this.btnSelectBackColor.Click += new System.EventHandler(this.btnSelectBackColor_Click);
			// 
			// rtbInfo
			// 
			this.rtbInfo.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.rtbInfo.Location = new System.Drawing.Point(12, 12);
			this.rtbInfo.Name = "rtbInfo";
			this.rtbInfo.ReadOnly = true;
			this.rtbInfo.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
			this.rtbInfo.Size = new System.Drawing.Size(580, 114);
			this.rtbInfo.TabIndex = 12;
			this.rtbInfo.Text = resources.GetString("rtbInfo.Text");
			// 
			// alphaColorDialog1
			// 
			this.alphaColorDialog1.Color = System.Drawing.Color.Black;
			// 
			// gbAlphaLevelThreshold
			// 
			this.gbAlphaLevelThreshold.Controls.Add(this.lblAlphaLevelThreshold);
			this.gbAlphaLevelThreshold.Controls.Add(this.trackBarAlphaLevelThreshold);
			this.gbAlphaLevelThreshold.Location = new System.Drawing.Point(12, 500);
			this.gbAlphaLevelThreshold.Name = "gbAlphaLevelThreshold";
			this.gbAlphaLevelThreshold.Size = new System.Drawing.Size(580, 74);
			this.gbAlphaLevelThreshold.TabIndex = 13;
			this.gbAlphaLevelThreshold.TabStop = false;
			this.gbAlphaLevelThreshold.Text = "Alpha channel threshold";
			// 
			// ImageImportF
			// 
			this.AcceptButton = this.btOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(604, 641);
			this.Controls.Add(this.gbAlphaLevelThreshold);
			this.Controls.Add(this.rtbInfo);
			this.Controls.Add(this.btnSelectBackColor);
			this.Controls.Add(this.panelForPicBox);
			this.Controls.Add(this.cmbbxImageImportOption);
			this.Controls.Add(this.btAbort);
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.btCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ImageImportF";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Text = "ImageImportF";
			this.Load += new System.EventHandler(this.ImageImportF_Load);
			((System.ComponentModel.ISupportInitialize)(this.trackBarAlphaLevelThreshold)).EndInit();
			this.panelForPicBox.ResumeLayout(false);
			this.panelForPicBox.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.picBox)).EndInit();
			this.gbAlphaLevelThreshold.ResumeLayout(false);
			this.gbAlphaLevelThreshold.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.Button btCancel;
		private System.Windows.Forms.Button btOK;
		private System.Windows.Forms.Button btAbort;
		private AlphaColorDialog alphaColorDialog1;
		public System.Windows.Forms.ComboBox cmbbxImageImportOption;
		private System.Windows.Forms.Panel panelForPicBox;
		public System.Windows.Forms.TrackBar trackBarAlphaLevelThreshold;
		private System.Windows.Forms.Label lblAlphaLevelThreshold;
		Controls.PictureBoxWithInterpolationMode picBox;
		private System.Windows.Forms.Button btnSelectBackColor;
		private System.Windows.Forms.ColorDialog colorDialog1;
		private System.Windows.Forms.ComboBox cmbbxZoom;
		private System.Windows.Forms.RichTextBox rtbInfo;
		private System.Windows.Forms.GroupBox gbAlphaLevelThreshold;
		private System.Windows.Forms.Button btSelectPreviewBackColor;
		private System.Windows.Forms.Label lblResultIconPreview;
	}
}
