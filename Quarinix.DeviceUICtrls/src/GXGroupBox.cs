/*
 * Group box control that, once given a device, looks up one property through its data source and
 * shows that property's default text as its caption, refreshing the caption when the property
 * reports an update. SetDevice does the lookup and subscribes to the property's OnUpdated event.
 * OnPropertyChanged receives updates, drops those flagged as name changes, and queues the rest on
 * the UI thread, where PropertyChanged rewrites Text. Apart from the device binding, the control
 * can paint an optional bitmap over its frame, placed according to SizeMode. Most other
 * IGXComponent members do nothing, while ClearComponentData forwards to child components.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;
using System.Xml.Serialization;
using System.Xml.Schema;
using Quarinix.Device.Editor;
using Quarinix.Device;
using Quarinix.DeviceUICtrls.Properties;

namespace Quarinix.DeviceUICtrls
{
    /// <summary>
    /// Group box that shows the text of a device property.
    /// </summary>
    [
    Serializable,
    ToolboxBitmap(typeof(GroupBox)),
    GXToolboxItem(GXToolBoxCategory.GXContainers, typeof(GroupBox), typeof(GXGroupBox), "GroupBoxTxt", "GeneralTxt", 0),
    Designer(typeof(GXContainerDesigner)),
    GXDataIOSourceAttribute(true,
        GXDataIOSourceType.Text, null,
        GXDataIOSourceType.GXRead | GXDataIOSourceType.GXWrite | GXDataIOSourceType.GXValue | GXDataIOSourceType.GXMaximum | GXDataIOSourceType.GXMinimum | GXDataIOSourceType.GXStep, 2),
    ToolboxItem(false),
    ]    
    public class GXGroupBox : GroupBox, IGXComponent
    {
        /// <summary>
        /// Placement of m_Image. OnPaint reads it, and in AutoSize mode both the SizeMode and Image
        /// setters use it to resize the control.
        /// </summary>
        private PictureBoxSizeMode m_SizeMode;
        private Bitmap m_Image;
        /// <summary>
        /// Set by SetDevice. m_Property stays null when the lookup finds no GXProperty with the
        /// combined ID.
        /// </summary>
        private GXDevice m_Device;
        private GXProperty m_Property;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public GXGroupBox()
        {
            // The data source is bound to this control first, because SetDevice later reads its
            // TargetID and Action.
            this.DataIOSource = new GXDataIOSource(this);
            // User painting with double buffering lets OnPaint draw the image over the frame
            // without flicker. ResizeRedraw repaints the whole control on resize, which centered
            // and stretched images need because their placement depends on the size.
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.DoubleBuffer, true);
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.ResizeRedraw, true);
        }

        [DefaultValue(PictureBoxSizeMode.Normal), Category("Behavior"), Description("Controls how the picture box will handle image placement and control sizing.")]
        public PictureBoxSizeMode SizeMode
        {
            get
            {
                return m_SizeMode;
            }
            set
            {
                m_SizeMode = value;
                // Switching to AutoSize with an image already set sizes the control to the image
                // at once; other modes leave the size alone.
                if (m_Image != null &&
                    m_SizeMode == PictureBoxSizeMode.AutoSize)
                {
                    this.Width = m_Image.Width;
                    this.Height = m_Image.Height;
                }
                this.Invalidate();
            }
        }

        [Category("Appearance"), DefaultValue((string)null), Description("The image displayed in the PictureBox.")]
        public Image Image
        {
            get
            {
                return m_Image;
            }
            set
            {
                // The value must be a Bitmap or null; any other Image type makes this cast throw
                // InvalidCastException.
                m_Image = (Bitmap)value;
                if (m_Image != null)
                {
                    // MakeTransparent alters the stored bitmap itself, which is the same object
                    // the caller passed in, so the caller's image changes too.
                    m_Image.MakeTransparent();
                }
                if (m_Image != null &&
                    m_SizeMode == PictureBoxSizeMode.AutoSize)
                {
                    this.Width = m_Image.Width;
                    this.Height = m_Image.Height;
                }
                this.Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // The base draws the group box frame and caption first, so the image is painted on top
            // of them.
            base.OnPaint(e);
            if (m_Image != null)
            {
                if (m_SizeMode == PictureBoxSizeMode.CenterImage)
                {
                    // The free space is split evenly to center the image: a 200x100 control with a
                    // 50x40 image gives an origin of (75, 30). A larger image gives negative
                    // offsets and is clipped equally on both sides.
                    Point freeSpace = new Point(this.Width - m_Image.Width, this.Height - m_Image.Height);
                    e.Graphics.DrawImage(m_Image, new Rectangle(freeSpace.X / 2, freeSpace.Y / 2, m_Image.Width, m_Image.Height),
                       0, 0, m_Image.Width, m_Image.Height, GraphicsUnit.Pixel);
                }
                else if (m_SizeMode == PictureBoxSizeMode.StretchImage)
                {
                    e.Graphics.DrawImage(m_Image, this.ClientRectangle,
                       0, 0, m_Image.Width, m_Image.Height, GraphicsUnit.Pixel);
                }
                else
                {
                    // Normal, AutoSize and any other mode draw the image at its natural size from
                    // the top-left corner.
                    e.Graphics.DrawImage(m_Image, new Rectangle(0, 0, m_Image.Width, m_Image.Height),
                       0, 0, m_Image.Width, m_Image.Height, GraphicsUnit.Pixel);
                }
            }
        }

        #region IGXComponent Members

        /// <summary>
        /// Validate device.
        /// </summary>
        /// <param name="tasks"></param>
        public void Validate(GXTaskCollection tasks)
        {
        }

        /// <summary>
        /// Called before the device is loaded.
        /// </summary>
        /// <param name="device">Selected device.</param>
        public void BeforeLoad(object device)
        {
        }

        /// <summary>
        /// Called when the data loading is complete.
        /// </summary>
        /// <param name="device">Selected device.</param>
        public void AfterLoad(object device)
        {
        }

        /// <summary>
        /// Check if custom editor is modified even values are not change.
        /// </summary>
        /// <returns>true if custom editor is modified.</returns>
        public bool IsDirty()
        {
            // No editor state is kept, so the control never reports itself as dirty.
            return false;
        }

        /// <summary>
        /// Content serialization makes the designer save the data source's own properties rather
        /// than replacing the object.
        /// </summary>
        [Editor(typeof(UITextTypeEditor), typeof(UITypeEditor))]
        [Description("The data source of the control."),
        Category("Data"), Browsable(true),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public GXDataIOSource DataIOSource
        {
            get;
            set;
        }

        /// <summary>
        /// Start or stop listening of Read/Write/Get/Put events.
        /// </summary>
        /// <param name="listen"></param>
        public void StartListenEvents(bool listen)
        {
        }

        /// <summary>
        /// Use this function to clear component data, message archive or something else.
        /// </summary>
        public void ClearComponentData()
        {
            // Only direct child controls are visited here.
            foreach (Control it in this.Controls)
            {
                if (it is IGXComponent)
                {
                    ((IGXComponent)it).ClearComponentData();
                }
            }
        }

        /// <summary>
        /// Set active device.
        /// </summary>
        /// <param name="dev"></param>
        public void SetDevice(object dev)
        {
            try
            {
                // A dev that is not a GXDevice makes this cast throw, and the catch below then
                // disables the control.
                m_Device = (GXDevice)dev;
                // The property is located by combining the device's ID with the TargetID stored in
                // the data source. The as-cast leaves m_Property null if the item found is not a
                // GXProperty.
                m_Property = m_Device.FindItemByID(
                    m_Device.ID + this.DataIOSource.TargetID) as GXProperty;
                // Updates are subscribed to only for the six targets also listed in the class's
                // data-source attribute. For any other Action the caption is set once below and
                // never refreshed.
                if (m_Property != null &&
                    (this.DataIOSource.Action == (int)GXProperty.AvailableTargets.Read ||
                    this.DataIOSource.Action == (int)GXProperty.AvailableTargets.Write ||
                    this.DataIOSource.Action == (int)GXProperty.AvailableTargets.Value ||
                    this.DataIOSource.Action == (int)GXProperty.AvailableTargets.Maximum ||
                    this.DataIOSource.Action == (int)GXProperty.AvailableTargets.Minimum ||
                    this.DataIOSource.Action == (int)GXProperty.AvailableTargets.Step))
                {
                    m_Property.OnUpdated += new ItemUpdatedEventHandler(OnPropertyChanged);
                }
                if (this.DataIOSource != null)
                {
                    // -1 is passed as the status for the initial caption, where PropertyChanged
                    // later passes the status of each update.
                    this.Text = DataIOSource.GetDefaultText(-1);
                }
                else
                {
                    this.Text = string.Empty;
                }
            }
            catch (Exception ex)
            {
                // Any failure in the lookup or subscription disables the control. The error is
                // reported through m_Device only when that field is set.
                this.Enabled = false;
                if (m_Device != null)
                {
                    m_Device.NotifyError(dev, ex);
                }
            }
        }

        void PropertyChanged(object sender, EventArgs e)
        {
            GXPropertyEventArgs arg = e as GXPropertyEventArgs;
            // Reached only through BeginInvoke in OnPropertyChanged, so Text is set on the
            // control's own thread.
            this.Text = this.DataIOSource.GetDefaultText((int)arg.Status);
        }
        
        void OnPropertyChanged(object sender, EventArgs e)
        {
            GXPropertyEventArgs prop = e as GXPropertyEventArgs;
            //Skip text changed from this class.
            if ((prop.Status & PropertyStates.Name) != 0)
            {
                return;
            }
            // BeginInvoke needs a window handle, so updates that arrive before the handle exists
            // are dropped.
            if (this.IsHandleCreated)
            {
                // BeginInvoke queues PropertyChanged on the UI thread and returns at once, so the
                // thread raising OnUpdated does not wait for the caption change.
                BeginInvoke(new ItemUpdatedEventHandler(PropertyChanged), new object[] { sender, e });
            }
        }
        #endregion
    }
}
