/*
 * Supplies property-grid editing support. Most of the classes are drop-down editors: each builds a
 * ListBox, shows it with IWindowsFormsEditorService.DropDownControl, closes it as soon as the
 * selection changes, and returns either the chosen index or text, or the original value when
 * nothing is picked or something fails. A modal editor opens AlphaColorDialog and paints a colour
 * swatch, and a ColorConverter subclass hides the named-colour list. EnumDisplayNameAttribute and
 * EnumTypeConverter together map enum members to display strings and back. Each drop-down editor
 * keeps the editor service in a field because its selection handler, not EditValue, has to close
 * the drop-down.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Globalization;
using System.ComponentModel.Design;
using System.Reflection;
using System.Drawing.Drawing2D;

namespace DownloadTool
{
    /// <summary>
    /// Drop-down editor that lists every item in MainForm.IList.Items, draws each row as a
    /// thumbnail plus a caption, and stores the picked row's index as a UInt16.
    /// </summary>
    public class IconComboEditor : UITypeEditor
    {
        /// <summary>
        /// Set at the start of each EditValue call and read by bx_SelectedIndexChanged, so the
        /// handler closes the drop-down of the most recent edit.
        /// </summary>
        private IWindowsFormsEditorService edSvc = null;

        //Indicates whether the UITypeEditor provides a form-based (modal) dialog, 
        //drop down dialog, or no UI outside of the properties window.
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // DropDown makes the property grid show an arrow button and host the control returned
            // by EditValue in a drop-down.
            return UITypeEditorEditStyle.DropDown;
        }

        //Displays the UI for value selection.
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Any exception in the block, such as unparseable text in value or a list item that is
            // not an IconListItem, is swallowed and the property keeps its value.
            try
            {

                //Uses the IWindowsFormsEditorService to display a 
                //drop-down UI in the Properties window.
                edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
                // If the provider offers no editor service, nothing is shown and the value is
                // returned unchanged.
                if (edSvc != null)
                {
                    ListBox bx = new ListBox();
                    // Closing on every selection change means a single click commits the choice,
                    // with no separate confirm step.
                    bx.SelectedIndexChanged += new EventHandler(bx_SelectedIndexChanged);
                    // OwnerDrawFixed gives every row the same ItemHeight, and ListBox_DrawItem
                    // paints all of the row's content.
                    bx.DrawMode = DrawMode.OwnerDrawFixed;
                    bx.DrawItem += new DrawItemEventHandler(ListBox_DrawItem);

                    bx.ItemHeight = 30;
                    // Room for seven 30-pixel rows plus a 4-pixel border allowance: 7 * 30 + 4 =
                    // 214 pixels, and longer lists scroll.
                    bx.Height = (bx.ItemHeight * 7) + 4;

                    // The current value is read through its text, so a boxed UInt16 such as 3
                    // becomes the int 3 and is used to preselect that row.
                    int Org_value = int.Parse(value.ToString());
                    // The foreach casts each item to IconListItem, so an item of another type
                    // throws and the catch returns the original value.
                    foreach (IconListItem img in MainForm.IList.Items)
                    {
                        bx.Items.Add(img);
                    }

                    // Preselect only when the index exists; a value of 5 with three icons leaves
                    // the list with nothing selected.
                    if (bx.Items.Count > Org_value)
                        bx.SelectedIndex = Org_value;

                    // DropDownControl blocks until the drop-down closes, through the selection
                    // handler or by the user clicking away.
                    edSvc.DropDownControl(bx);
                    // With no selection the original value is kept; otherwise the row index is
                    // returned boxed as a UInt16, so picking the third row yields 2.
                    return bx.SelectedItem == null ? value : (UInt16)bx.SelectedIndex;
                }
                else
                    return value;
            }
            catch
            {
                return value;
            }

        }

        /// <summary>
        /// Ends the blocking DropDownControl call in EditValue, which then reads the selection.
        /// </summary>
        private void bx_SelectedIndexChanged(object sender, EventArgs e)
        {
            edSvc.CloseDropDown();
        }

        /// <summary>
        /// Paints one row: the highlight or background, a thumbnail 24 pixels wide, and a caption
        /// with the index, size and file name.
        /// </summary>
        private void ListBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            //ListBox items are now owner drawn, so we provide for the drawing
            //of each item here. 
            e.DrawBackground();    //We leave the drawing of the background to the system.
            if (e.Index >= 0)     //Check if there is any item in the ListBox.
            {
                Graphics g = e.Graphics;
                // Selected rows are filled LightBlue over the system background and others use the
                // item's back colour; both brushes are disposed after drawing.
                System.Drawing.Brush brush = (e.State & DrawItemState.Selected) == DrawItemState.Selected ?
                    new SolidBrush(Color.LightBlue) : new SolidBrush(e.BackColor);
                System.Drawing.Brush fbrush = new SolidBrush(e.ForeColor);

                g.FillRectangle(brush, e.Bounds);

                ListBox lb = sender as ListBox;

                // Items that are not IconListItem get only the background and the focus rectangle.
                IconListItem image_struct = lb.Items[e.Index] as IconListItem;
                if (image_struct != null)
                {
                    // The width-to-height ratio keeps the thumbnail's proportions: a 48x32 image
                    // has a ratio of 1.5 and is drawn 24 wide and 24 / 1.5 = 16 high.
                    double image_ratio = ((double)image_struct.Image.Width / (double)image_struct.Image.Height);
                    e.Graphics.DrawImage(image_struct.Image, e.Bounds.X + 2, e.Bounds.Location.Y + 2,  24,(int)(24/image_ratio) );
                    // The caption starts 48 pixels in, clear of the 2-pixel offset and the
                    // 24-pixel thumbnail, and reads for example "Icon 3 32x32 name.ico".
                    e.Graphics.DrawString("Icon " + e.Index.ToString() + " " + image_struct.IconWidth.ToString() + "x" + image_struct.IconHeight.ToString() + " " + image_struct.IconFileName, e.Font, fbrush, e.Bounds.X + 48, e.Bounds.Location.Y + 6, StringFormat.GenericDefault);
                }
                brush.Dispose();
                fbrush.Dispose();
            }
            // Drawn last so the focus outline sits on top of the filled row.
            e.DrawFocusRectangle();
        }
    }


    /// <summary>
    /// Drop-down editor offering seven fixed size strings and storing the picked entry's text.
    /// </summary>
    public class FontEditor : UITypeEditor
    {
        private IWindowsFormsEditorService edSvc = null;

        //Indicates whether the UITypeEditor provides a form-based (modal) dialog, 
        //drop down dialog, or no UI outside of the properties window.
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // Shows the arrow button in the property grid.
            return UITypeEditorEditStyle.DropDown;
        }

        //Displays the UI for value selection.
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {

            //Uses the IWindowsFormsEditorService to display a 
            //drop-down UI in the Properties window.
            edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            // Without the editor service the value is returned unchanged; unlike the other
            // drop-down editors this method has no try/catch around the call.
            if (edSvc != null)
            {
                ListBox bx = new ListBox();
                // A click on any entry closes the drop-down at once and commits that entry.
                bx.SelectedIndexChanged += new EventHandler(bx_SelectedIndexChanged);

                bx.ItemHeight = 14;
                // Sized for the seven entries at 14 pixels each plus 2: 7 * 14 + 2 = 100 pixels.
                bx.Height = (bx.ItemHeight * 7) + 2;
                
                // No entry is preselected, so the list opens with nothing selected whatever the
                // current value is.
                bx.Items.Add("8");
                bx.Items.Add("10");
                bx.Items.Add("13");
                bx.Items.Add("16");
                bx.Items.Add("20");
                bx.Items.Add("24");
                bx.Items.Add("32");

                edSvc.DropDownControl(bx);
                // ListBox.Text is the selected entry's text, so the result is a string such as
                // "16", not a number or an index.
                return bx.SelectedItem == null ? value : bx.Text;
            }
            else
                return value;
        }

        private void bx_SelectedIndexChanged(object sender, EventArgs e)
        {
            edSvc.CloseDropDown();
        }
    }


    /// <summary>
    /// Drop-down editor that lists the 100 text slots of the edited ViewText's parent DisplayPanel
    /// and stores the picked slot's zero-based index.
    /// </summary>
    public class FixedTextComboEditor : UITypeEditor
    {
        private IWindowsFormsEditorService edSvc = null;

        //Indicates whether the UITypeEditor provides a form-based (modal) dialog, 
        //drop down dialog, or no UI outside of the properties window.
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        //Displays the UI for value selection.
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            try
            {

                //Uses the IWindowsFormsEditorService to display a 
                //drop-down UI in the Properties window.
                edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
                
                // No editor service means no UI, and the value is kept.
                if (edSvc != null)
                {
                    ListBox bx = new ListBox();
                    bx.SelectedIndexChanged += new EventHandler(bx_SelectedIndexChanged);

                    // The current value's text is parsed as the index to preselect; non-numeric
                    // text throws and the catch keeps the value.
                    int Org_value = int.Parse(value.ToString());

                    // context.Instance is the object whose property is being edited. If it is not
                    // a ViewText, or its Parent is not a DisplayPanel, the following member access
                    // throws and the catch returns the value.
                    ViewText txt_info = context.Instance as ViewText;
                    DisplayPanel panel_info = txt_info.Parent as DisplayPanel;

                    // Null or empty slots are added as "" so that every slot keeps a row and the
                    // row index matches the slot: Text_1 is row 0 and Text_100 is row 99.
                    // ListBox.Items.Add also rejects null.
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_1) ? "" : panel_info.Text_1);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_2) ? "" : panel_info.Text_2);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_3) ? "" : panel_info.Text_3);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_4) ? "" : panel_info.Text_4);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_5) ? "" : panel_info.Text_5);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_6) ? "" : panel_info.Text_6);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_7) ? "" : panel_info.Text_7);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_8) ? "" : panel_info.Text_8);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_9) ? "" : panel_info.Text_9);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_10) ? "" : panel_info.Text_10);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_11) ? "" : panel_info.Text_11);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_12) ? "" : panel_info.Text_12);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_13) ? "" : panel_info.Text_13);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_14) ? "" : panel_info.Text_14);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_15) ? "" : panel_info.Text_15);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_16) ? "" : panel_info.Text_16);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_17) ? "" : panel_info.Text_17);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_18) ? "" : panel_info.Text_18);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_19) ? "" : panel_info.Text_19);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_20) ? "" : panel_info.Text_20);

                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_21) ? "" : panel_info.Text_21);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_22) ? "" : panel_info.Text_22);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_23) ? "" : panel_info.Text_23);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_24) ? "" : panel_info.Text_24);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_25) ? "" : panel_info.Text_25);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_26) ? "" : panel_info.Text_26);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_27) ? "" : panel_info.Text_27);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_28) ? "" : panel_info.Text_28);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_29) ? "" : panel_info.Text_29);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_30) ? "" : panel_info.Text_30);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_31) ? "" : panel_info.Text_31);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_32) ? "" : panel_info.Text_32);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_33) ? "" : panel_info.Text_33);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_34) ? "" : panel_info.Text_34);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_35) ? "" : panel_info.Text_35);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_36) ? "" : panel_info.Text_36);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_37) ? "" : panel_info.Text_37);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_38) ? "" : panel_info.Text_38);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_39) ? "" : panel_info.Text_39);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_40) ? "" : panel_info.Text_40);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_41) ? "" : panel_info.Text_41);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_42) ? "" : panel_info.Text_42);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_43) ? "" : panel_info.Text_43);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_44) ? "" : panel_info.Text_44);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_45) ? "" : panel_info.Text_45);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_46) ? "" : panel_info.Text_46);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_47) ? "" : panel_info.Text_47);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_48) ? "" : panel_info.Text_48);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_49) ? "" : panel_info.Text_49);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_50) ? "" : panel_info.Text_50);

                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_51) ? "" : panel_info.Text_51);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_52) ? "" : panel_info.Text_52);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_53) ? "" : panel_info.Text_53);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_54) ? "" : panel_info.Text_54);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_55) ? "" : panel_info.Text_55);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_56) ? "" : panel_info.Text_56);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_57) ? "" : panel_info.Text_57);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_58) ? "" : panel_info.Text_58);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_59) ? "" : panel_info.Text_59);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_60) ? "" : panel_info.Text_60);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_61) ? "" : panel_info.Text_61);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_62) ? "" : panel_info.Text_62);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_63) ? "" : panel_info.Text_63);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_64) ? "" : panel_info.Text_64);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_65) ? "" : panel_info.Text_65);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_66) ? "" : panel_info.Text_66);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_67) ? "" : panel_info.Text_67);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_68) ? "" : panel_info.Text_68);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_69) ? "" : panel_info.Text_69);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_70) ? "" : panel_info.Text_70);

                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_71) ? "" : panel_info.Text_71);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_72) ? "" : panel_info.Text_72);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_73) ? "" : panel_info.Text_73);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_74) ? "" : panel_info.Text_74);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_75) ? "" : panel_info.Text_75);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_76) ? "" : panel_info.Text_76);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_77) ? "" : panel_info.Text_77);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_78) ? "" : panel_info.Text_78);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_79) ? "" : panel_info.Text_79);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_80) ? "" : panel_info.Text_80);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_81) ? "" : panel_info.Text_81);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_82) ? "" : panel_info.Text_82);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_83) ? "" : panel_info.Text_83);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_84) ? "" : panel_info.Text_84);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_85) ? "" : panel_info.Text_85);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_86) ? "" : panel_info.Text_86);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_87) ? "" : panel_info.Text_87);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_88) ? "" : panel_info.Text_88);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_89) ? "" : panel_info.Text_89);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_90) ? "" : panel_info.Text_90);

                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_91) ? "" : panel_info.Text_91);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_92) ? "" : panel_info.Text_92);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_93) ? "" : panel_info.Text_93);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_94) ? "" : panel_info.Text_94);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_95) ? "" : panel_info.Text_95);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_96) ? "" : panel_info.Text_96);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_97) ? "" : panel_info.Text_97);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_98) ? "" : panel_info.Text_98);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_99) ? "" : panel_info.Text_99);
                    bx.Items.Add(string.IsNullOrEmpty(panel_info.Text_100) ? "" : panel_info.Text_100);
                
                    // A fixed 250-pixel height, so the list of 100 rows scrolls.
                    bx.Height = 250;
                    // Any value from 0 to 99 preselects its row; larger values leave nothing
                    // selected.
                    if (bx.Items.Count > Org_value)
                        bx.SelectedIndex = Org_value;

                    edSvc.DropDownControl(bx);
                    // Returns the row index as a UInt16, so choosing the Text_5 slot yields 4.
                    return bx.SelectedItem == null ? value : (UInt16)bx.SelectedIndex;
                }//if (edSvc != null)
                else
                    return value;
            }
            catch
            {
                return value;
            }

        }

        private void bx_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Closes the drop-down on the first selection change so EditValue can return.
            edSvc.CloseDropDown();
        }
    }

    #region //MyTypeConverterStdWinColorDlg
    /// <summary>
    /// A ColorConverter whose only change is to report no standard values, so the property grid
    /// offers no drop-down list of named colours for the property.
    /// </summary>
    class MyTypeConverterStdWinColorDlg : ColorConverter
    {
        public override bool GetStandardValuesSupported(System.ComponentModel.ITypeDescriptorContext context)
        {
            return false; //return true; <<<--- Default behaviour
        }//getStandardValuesSupported
    }
    #endregion //MyTypeConverterStdWinColorDlg
    #region //MyColorEditorStdWinColorDlgWithTransparencyButton
    public class MyColorEditorStdWinColorDlgWithTransparencyButton : UITypeEditor
    {
        /// <summary>
        /// Modal makes the property grid show an ellipsis button that calls EditValue.
        /// </summary>
        public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
        {
            return System.Drawing.Design.UITypeEditorEditStyle.Modal;
        }

        /// <summary>
        /// Opens AlphaColorDialog and returns its colour when the dialog is confirmed or when the
        /// dialog's colour is Transparent; otherwise it returns the old value.
        /// </summary>
        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // GetType is called on value, so it must be non-null; non-Color values are returned
            // without opening the dialog.
            if (value.GetType() != typeof(Color))
            {
                return value;
            }

            AlphaColorDialog DlgBox = new AlphaColorDialog();

            // ShowDialog blocks until the dialog closes, and its result is checked only after the
            // Transparent test.
            DialogResult DlgRet = DlgBox.ShowDialog();

            //transparent
            if (DlgBox.Color == System.Drawing.Color.Transparent)
            {
                // Transparent is returned even when the dialog result is not OK, because this
                // check comes before the OK test.
                return DlgBox.Color;
            }

            if (DlgRet == DialogResult.OK)
            {
                // A confirmed dialog returns its chosen colour.
                return DlgBox.Color;

            }

            // Cancel or any other result leaves the property unchanged.
            return value;
        }//EditValue

        /// <summary>
        /// Tells the property grid to call PaintValue and draw a swatch beside the value.
        /// </summary>
        public override bool GetPaintValueSupported(System.ComponentModel.ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// Fills the swatch rectangle with the property's colour; e.Value must be a Color or the
        /// cast throws.
        /// </summary>
        public override void PaintValue(PaintValueEventArgs e)
        {
            System.Drawing.Graphics gg = e.Graphics;
            Rectangle rect = e.Bounds;

            Color color = (Color)e.Value;
            using System.Drawing.Brush brush = new SolidBrush(color);
            // The using declaration disposes the brush when the method returns.
            gg.FillRectangle(brush, rect.X, rect.Y, rect.Width, rect.Height); //now display the color

        }
    }
    #endregion



    /// <summary>
    /// Drop-down editor that lists MainVar.UserVarCnt entries and stores the picked row's index as
    /// a Utils.eUserVarId.
    /// </summary>
    public class UserVarIDEditor : UITypeEditor
    {
        private IWindowsFormsEditorService edSvc = null;

        //Indicates whether the UITypeEditor provides a form-based (modal) dialog, 
        //drop down dialog, or no UI outside of the properties window.
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        //Displays the UI for value selection.
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            try
            {

                //Uses the IWindowsFormsEditorService to display a 
                //drop-down UI in the Properties window.
                edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

                // Without the editor service the value is returned unchanged.
                if (edSvc != null)
                {
                    ListBox bx = new ListBox();
                    // Selecting any row closes the drop-down at once.
                    bx.SelectedIndexChanged += new EventHandler(bx_SelectedIndexChanged);


                    // An unboxing cast: a value boxed as another type throws InvalidCastException,
                    // and the catch keeps the value.
                    int Org_value = (int)value;

                    // One row per user variable, so row i stands for enum value i when the result
                    // is cast below.
                    for (int i = 0; i < MainVar.UserVarCnt; i++)
                    {
                        // Every index except the last gets a generated label; the last row is
                        // always the fixed screen-number entry.
                        if (i != MainVar.UserVarCnt-1)
                        {
                            // Index i gives "User_Var_(i+1)_HR(i)", for example i = 0 gives
                            // "User_Var_1_HR0".
                            string name = "User_Var_" + (i + 1).ToString() + "_HR" + i.ToString();
                            string note = "";
                            
                            //Set note
                            if (MainVar.UVNotesDisplayOnly[i] != null)
                                if (MainVar.UVNotesDisplayOnly[i] != "")
                                   note  = "   " + MainVar.UVNotesDisplayOnly[i];

                            // A non-empty note is appended after three spaces, e.g.
                            // "User_Var_1_HR0   Speed"; null or empty notes add nothing.
                            bx.Items.Add(name +note);
                        }
                        else
                        {
                            // The final row, index UserVarCnt - 1, is labelled
                            // "Screen_number_HR99" and carries no note.
                            bx.Items.Add("Screen_number_HR99");
                        }

                    }

                    //Set the selected index
                    if (bx.Items.Count > Org_value)
                        bx.SelectedIndex = Org_value;

                    // A fixed 300-pixel height; longer lists scroll.
                    bx.Height = 300;
                    edSvc.DropDownControl(bx);
                    // The row index is cast directly to Utils.eUserVarId, so list order must match
                    // the enum's numbering from 0.
                    return bx.SelectedItem == null ? value : (Utils.eUserVarId)bx.SelectedIndex;
                }//if (edSvc != null)
                else
                    return value;
            }
            catch
            {
                return value;
            }

        }

        /// <summary>
        /// Ends DropDownControl on the first selection change.
        /// </summary>
        private void bx_SelectedIndexChanged(object sender, EventArgs e)
        {
            edSvc.CloseDropDown();
        }
    }


    #region// EnumDisplayNameAttribute
    /// <summary>
    /// Attaches a display string to an enum member; EnumTypeConverter.GetDisplayName reads it, and
    /// at most one can be placed on each field.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class EnumDisplayNameAttribute : Attribute

    {
        public EnumDisplayNameAttribute(string displayName)
        {
            DisplayName = displayName;
        }

        public string DisplayName { get; set; }
    }
    #endregion //EnumDisplayNameAttribute

    #region //EnumTypeConverter
    /// <summary>
    /// EnumConverter that shows EnumDisplayNameAttribute text (or the member name when there is
    /// none) and converts those strings back into enum values.
    /// </summary>
    public class EnumTypeConverter : System.ComponentModel.EnumConverter
    {
        /// <summary>
        /// Holds a deferred LINQ query, so each ConvertFrom call re-enumerates the enum values and
        /// calls GetDisplayName again.
        /// </summary>
        private IEnumerable<EnumMapper> _mappings;

        public EnumTypeConverter(Type enumType) : base(enumType)
        {
            // Pairs every value from Enum.GetValues with its display name; ConvertFrom searches
            // these pairs by their Description to find the Enum value.
            _mappings = System.Enum.GetValues(enumType).Cast<object>().Select(enumValue => new EnumMapper(enumValue, GetDisplayName(enumValue)));
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
           // Only an enum value being converted to string gets its display name; every other case
           // returns value itself unchanged instead of calling the base conversion.
           if(destinationType == typeof(string) && value != null)
           {
               var type = value.GetType();
               if(type.IsEnum)
                   return GetDisplayName(value);
           }
           return value;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if(value is string)
            {
                // The match ignores case under the given culture, and the first match wins, so
                // when two members share a display name the one that comes first from
                // Enum.GetValues is returned.
                var match = _mappings.FirstOrDefault(mapping => string.Compare(mapping.Description, (string)value, true, culture) == 0);
                if(match != null)
                    return match.Enum;
            }
            // Strings with no matching display name, and non-strings, fall back to EnumConverter,
            // which accepts member names.
            return base.ConvertFrom(context, culture, value);
        }

        /// <summary>
        /// Resolves a value to its attribute text, then to its member name, and finally to an
        /// "Unknown type" string.
        /// </summary>
        private string GetDisplayName(object enumValue)
        {
            try
            {
                // GetField looks up the field named by the value's text. A value that is not a
                // single defined member, such as the number 7 or a flags combination "A, B", has
                // no such field, so the call throws and the catch returns "Unknown type 7".
                var attribute = (EnumType.GetField(enumValue.ToString()).GetCustomAttributes(typeof(EnumDisplayNameAttribute), false).FirstOrDefault()) as EnumDisplayNameAttribute;
                if(attribute != null)
                    return attribute.DisplayName;
                // Members without the attribute show their plain member name.
                return System.Enum.GetName(EnumType, enumValue);
            }
            catch
            {
                return string.Format("Unknown type {0}", enumValue);
            }
        }

        /// <summary>
        /// Turns the base list of enum values into their display strings, so the grid's drop-down
        /// shows display names and a picked name goes back through ConvertFrom to become an enum
        /// value.
        /// </summary>
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            var baseCollection = base.GetStandardValues(context);

            var result = new List<string>();
            foreach(var item in baseCollection)
                result.Add(GetDisplayName(item));

            return new StandardValuesCollection(result);
        }

    }
    #endregion //EnumTypeConverter

}
