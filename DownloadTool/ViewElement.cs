/*
 * Base control for every widget on a display panel. It stores a widget kind and an LVGL handle,
 * converts between screen pixels and display units through the zoom factor, and forwards position
 * and size changes to LVGL. Subclasses override UpdateLVGLObject, UpdateReadOnly, CopyFrom and
 * WriteToStream. LoadMode lets them set many properties without marking data changed and then
 * refreshes the preview once. Selecting an element draws a red border, deselects the other widgets
 * unless the panel allows multi-select, and shows the element in the owning device's property
 * grid.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Reflection;
using System.ComponentModel.Design;
using System.Resources;
using System.Reflection.Emit;
using System.IO;
using Utils;

namespace DownloadTool
{
    [Serializable, TypeConverter(typeof(ElementPropertiesConverter))]
    public class ViewElement : UserControl
    {
        /// <summary>
        /// The handle passed to every LVGL call for this element; it starts at 0.
        /// </summary>
        public Int32 widjetID=0;
        protected static readonly Size _initialSize = new Size(36, 36);

        private WidgetType _wtype = WidgetType.None;
        private Boolean _loadMode = false;
        private Boolean _selected = false;
        protected Boolean _verticalMode = false;

        public ViewElement() : base()
        {
            // InitializeComponent names the control "ViewElement", which is the name the wType
            // setter looks for to rename it.
            InitializeComponent();
            base.DoubleBuffered = true;
            BackColor = System.Drawing.Color.Transparent;
            base.MinimumSize = new Size(4, 4);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ViewElement
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "ViewElement";
            this.Size = new System.Drawing.Size(95, 50);
            this.ResumeLayout(false);

        }

        public WidgetType wType
        {
            get { return _wtype; }
            // Renames only while the default name is still set and the kind is not None. For
            // example, Button gives "Button_".
            set { _wtype = value; if (Name == "ViewElement" && (int)value >= 0) Name = _wtype.ToString() + "_"; }
        }

        public Boolean LoadMode
        {
            get { return _loadMode; }
            set {
                // Only a switch from true to false on an element with a parent refreshes LVGL.
                // Here the parent is taken to be a DisplayPanel, and the refresh also requires
                // that panel to be Active.
                if (_loadMode && !value && Parent != null)
                {
                    _loadMode = value;
                    if ((Parent as DisplayPanel).Active) UpdateLVGLObject();
                }
                else _loadMode = value;
            }
        }

        public Boolean Selected
        {
            get { return _selected; }
            set {
                DisplayPanel dp = Parent as DisplayPanel;
                // In single-select mode, selecting this element first deselects every other
                // selected widget and returns focus to the panel.
                if (value && dp != null && !dp.MultiSelect)
                {
                    foreach (ViewElement el in dp.Widgets)
                        if (el != null && el.Selected)
                        {
                            el.Selected = false;
                            dp.Focus();
                        }
                }
                _selected = value;
                if (_selected && dp != null && dp.Parent != null)
                {
                    Device3 dev = dp.Parent as Device3;
                    if (dev != null && dev.propertyGrid != null)
                    {
                        // Clearing the grid first makes it rebuild for this element, so it picks
                        // up attributes changed by SetReadOnly and SetBrowsable.
                        dev.propertyGrid.SelectedObject = null;
                        dev.propertyGrid.SelectedObject = this;
                    }
                    if (dev != null) dev.SelectedElement = this;
                    this.Focus();
                    BringToFront();
                }
                // Repaints so OnPaint switches between the red and the dashed border.
                Invalidate();
            }
        }

        protected void SetReadOnly(String propName, Boolean value)
        {
            // Skipped in the forms designer. The attribute belongs to the type's property
            // descriptor rather than this instance, and its private field is set by reflection.
            if (Program.IsInDesignMode()) return; 
            PropertyDescriptor desriptor = TypeDescriptor.GetProperties(this.GetType())[propName];
            ReadOnlyAttribute attrib = desriptor.Attributes[typeof(ReadOnlyAttribute)] as ReadOnlyAttribute;
            if (attrib != null)
            {
                FieldInfo isreadonly = MainVar.AttributeField(attrib, "isReadOnly");
                if (isreadonly != null)
                    isreadonly.SetValue(attrib, value);
            }
        }


        protected void SetBrowsable(String propName, Boolean value)
        {
            if (Program.IsInDesignMode()) return;
            PropertyDescriptor desriptor = TypeDescriptor.GetProperties(this.GetType())[propName];
            BrowsableAttribute attrib = desriptor.Attributes[typeof(BrowsableAttribute)] as BrowsableAttribute;
            if (attrib != null)
            {
                FieldInfo browsable = MainVar.AttributeField(attrib, "browsable");
                if (browsable != null)
                    browsable.SetValue(attrib, value);
            }
            // Unlike SetReadOnly, this also marks the data changed unless load mode is on.
            if (!_loadMode) MainVar.SetChanged(true);
        }

        protected virtual void UpdateReadOnly()
        {
        }

        /// <summary>
        /// Assigning any value re-applies the subclass's attribute state and marks the data changed
        /// outside load mode.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        public Boolean DoRefresh { set { UpdateReadOnly(); if (!_loadMode) MainVar.SetChanged(true); } }

        /// <summary>
        /// Pixels per display unit. For example, Zoom 2 with ScreenScale 1 gives 2, so a Location.X
        /// of 100 reads as PositionX 50, and setting PositionX to 30 places the control at 60 px.
        /// </summary>
        double zoom { get { return MainVar.Zoom * MainVar.ScreenScale; } }

        [Category("Element"), ReadOnly(false), LDisplayName("pPositionX"), LDescription("pPositionXDescr")]
        public Int16 PositionX
        {
            get { return (Int16)(Location.X / zoom); }
            set
            {
                // A position that MainVar.isElementWillVisible rejects snaps to 0 on that axis;
                // without a parent, the value is taken as given. LVGL receives the unscaled values
                // read back from Location.
                if (Parent == null || MainVar.isElementWillVisible(Parent, (int)(value * zoom), this.Location.Y, Width, Height)) Location = new Point((int)(value * zoom), Location.Y);
                else { Location = new Point(0, this.Location.Y); }
                if (!_loadMode) MainVar.SetChanged(true);
                if (Parent != null) LVGL.ChangeObjectPosition(widjetID, PositionX, PositionY);
            }
        }

        [Category("Element"), ReadOnly(false), LDisplayName("pPositionY"), LDescription("pPositionYDescr")]
        public Int16 PositionY
        {
            get { return (Int16)(Location.Y / zoom); }
            set
            {
                if (Parent == null || MainVar.isElementWillVisible(Parent, Location.X, (int)(value * zoom), Width, Height)) Location = new Point(Location.X, (int)(value * zoom));
                else { Location = new Point(Location.X, 0); }
                if (!_loadMode) MainVar.SetChanged(true);
                if (Parent != null) LVGL.ChangeObjectPosition(widjetID, PositionX, PositionY);
            }
        }

        [Category("Element"), ReadOnly(false), Browsable(true), LDisplayName("pWidth"), LDescription("pDescrWidth")]
        public new Int32 Width
        {
            // Hides Control.Width: callers work in display units while base.Width holds pixels.
            // Both directions truncate; for example, zoom 1.5 and Width = 101 store 151 px, which
            // reads back as 100.
            get { return (int)(base.Width / zoom); }
            set
            {
                if (Parent != null && !_loadMode) MainVar.SetChanged(true);
                base.Width = (int)(value * zoom);
                // In load mode the size is not sent; ending load mode sends it through
                // UpdateLVGLObject.
                if (Parent != null && !LoadMode) LVGL.ChangeObjectSize(widjetID, Width, Height);
            }
        }

        [Category("Element"), ReadOnly(false), Browsable(true), LDisplayName("pHeight"), LDescription("pDescrHeight")]
        public new Int32 Height
        {
            get { return (int)(base.Height / zoom); }
            set
            {
                if (Parent != null && !_loadMode) MainVar.SetChanged(true);
                base.Height = (int)(value * zoom);
                // Same scaling and load-mode rule as Width.
                if (Parent != null && !LoadMode) LVGL.ChangeObjectSize(widjetID, Width, Height);
            }
        }

        [Category("Element"), LDisplayName("pUserVarID"), LDescription("pUserVarID2"), Editor(typeof(UserVarIDEditor), typeof(UITypeEditor)), TypeConverter(typeof(UserVarIDConverter))]
        public virtual eUserVarId UserVariableID
        {
            get;
            set;
        }

        public event EventHandler ElementClicked;
        //event interface routine so it can be inherited
        protected virtual void OnElementClicked(EventArgs e)
        {
            // Copying the delegate first keeps the null check and the call on the same set of
            // handlers.
            EventHandler handler = ElementClicked;
            if (handler != null) handler(this, e);
        }
        public event EventHandler ElementDoubleClicked;
        //event interface routine so it can be inherited
        protected virtual void OnElementDoubleClicked(EventArgs e)
        {
            EventHandler handler = ElementDoubleClicked;
            if (handler != null) handler(this, e);
        }

        protected override void OnClick(EventArgs e)
        {
            // The base Click event is raised first, then ElementClicked.
            base.OnClick(e);
            OnElementClicked(e);
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            base.OnDoubleClick(e);
            OnElementDoubleClicked(e);
        }

        public virtual void UpdateLVGLObject()
        {
        }

        public virtual void CopyFrom(ViewElement fromEl, Boolean withName = false)
        {
        }
        protected override void OnPaint(PaintEventArgs pe)
        {
            Graphics g = pe.Graphics;
            Rectangle rc = ClientRectangle;
            // Subtracting 1 from width and height keeps the border's right and bottom edges inside
            // the client area. A selected element gets a solid red border; otherwise it gets a
            // dashed gray one.
            if (_selected)
            {
                using Pen p = new Pen(Color.Red, 1);
                g.DrawRectangle(p, rc.X, rc.Y, rc.Width - 1, rc.Height - 1);
            }
            else
            {
                using Pen p = new Pen(Color.Gray, 1);
                p.DashStyle = DashStyle.Dash;
                g.DrawRectangle(p, rc.X, rc.Y, rc.Width - 1, rc.Height - 1);
            }
        }

        public virtual Boolean WriteToStream(StreamWriter f)
        {
            // The base version writes nothing and reports false; ViewButton overrides it.
            return false;
        }

        public override string ToString()
        {
            // Anything that displays the element through ToString shows its Name.
            return Name;
        }
    }
}
