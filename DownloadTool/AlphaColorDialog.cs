/*
 * A colour dialog that also offers Transparent: the colour editor of the property grid and the
 * image import form take exactly Color.Transparent from its Transparent button.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DownloadTool
{
    /// <summary>
    /// Modal picker whose result is the Color property. The caller can set Color before ShowDialog
    /// to preselect a colour and reads it back after OK.
    /// </summary>
    public class AlphaColorDialog : Form
    {
        private readonly Panel _preview = new Panel { Dock = DockStyle.Top, Height = 40, BorderStyle = BorderStyle.FixedSingle };
        private Color _color = Color.Black;

        public AlphaColorDialog()
        {
            Text = "Color";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            ClientSize = new Size(300, 80);
            var pick = new Button { Text = "Color...", Location = new Point(4, 48), Width = 70 };
            // A click here sets Color in the Click handler below, and its DialogResult of OK
            // closes the dialog, so one click returns Color.Transparent.
            var transparent = new Button { Text = "Transparent", Location = new Point(78, 48), Width = 80, DialogResult = DialogResult.OK };
            var ok = new Button { Text = "OK", Location = new Point(162, 48), Width = 64, DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", Location = new Point(230, 48), Width = 64, DialogResult = DialogResult.Cancel };
            pick.Click += (s, e) =>
            {
                // The system dialog starts from the current colour, with White standing in when
                // the current value is Transparent.
                using (var dlg = new ColorDialog { Color = _color == Color.Transparent ? Color.White : _color, FullOpen = true })
                    if (dlg.ShowDialog(this) == DialogResult.OK) Color = dlg.Color;
            };
            transparent.Click += (s, e) => Color = Color.Transparent;
            Controls.AddRange(new Control[] { _preview, pick, transparent, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public Color Color
        {
            get { return _color; }
            // The preview shows Transparent as the plain control background.
            set { _color = value; _preview.BackColor = value == Color.Transparent ? SystemColors.Control : value; }
        }
    }
}
