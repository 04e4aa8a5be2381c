/*
 * Editors of block parameters in the property grid: the Lua script of the script block in a
 * form with OK / Cancel (ScriptEditorF, also opened by a double-click on the block), and a flags
 * enum as a list of check boxes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace DownloadTool
{
    public class ScriptEditorF : Form
    {
        /// <summary>
        /// AcceptsReturn and AcceptsTab keep Enter and Tab inside the script, so they do not move
        /// focus or press a button.
        /// </summary>
        private readonly TextBox edScript = new TextBox
        {
            Name = "edScript", Multiline = true, AcceptsReturn = true, AcceptsTab = true, WordWrap = false,
            ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill, Font = new Font(FontFamily.GenericMonospace, 10f)
        };

        public ScriptEditorF()
        {
            Text = Properties.Resources.pScript;
            ClientSize = new Size(640, 480);
            StartPosition = FormStartPosition.CenterParent;
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            // With right-to-left flow, the first control added, Cancel, is rightmost, and OK sits
            // to its left.
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            Controls.Add(edScript);
            Controls.Add(buttons);
            // Escape acts as Cancel. Each button's DialogResult closes the form with that result.
            CancelButton = cancel;
        }

        /// <summary>The script; lines end with "\n" as the block keeps them.</summary>
        public string Value
        {
            // The text box holds "\r\n" line ends; they go back to "\n" here.
            get { return edScript.Text.Replace("\r\n", "\n"); }
            // Any "\r" is removed first, so mixed line ends cannot double up: "a\r\nb\n" shows as
            // two lines and reads back as "a\nb\n".
            set { edScript.Text = (value ?? "").Replace("\r", "").Replace("\n", "\r\n"); }
        }
    }

    public class ScriptEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            using (var form = new ScriptEditorF { Value = value as string })
                return form.ShowDialog() == DialogResult.OK ? form.Value : value;
        }
    }

    public class FlagEnumUIEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var edSvc = provider == null ? null : (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            // Without the editor service, or for a null or non-enum value, the value comes back
            // unchanged.
            if (edSvc == null || value == null || !value.GetType().IsEnum) return value;
            Type type = value.GetType();
            long current = Convert.ToInt64(value);
            var list = new CheckedListBox { CheckOnClick = true, BorderStyle = BorderStyle.None };
            // Zero-valued members are left out, since no bit test could ever show them as checked.
            var flags = Enum.GetValues(type).Cast<object>().Where(f => Convert.ToInt64(f) != 0).ToList();
            foreach (object f in flags)
                list.Items.Add(f, (current & Convert.ToInt64(f)) != 0);
            // Each item takes one row plus 4 units of margin, capped at 300.
            list.Height = Math.Min(300, flags.Count * list.ItemHeight + 4);
            // Returns once the drop-down closes.
            edSvc.DropDownControl(list);
            // The result ORs the checked members together; with none checked it is 0. Bits of the
            // old value that belong to no listed member are dropped.
            long result = list.CheckedItems.Cast<object>().Aggregate(0L, (acc, f) => acc | Convert.ToInt64(f));
            return Enum.ToObject(type, result);
        }
    }
}
